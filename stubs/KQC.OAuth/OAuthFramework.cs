// Stand-in for KQC.OAuth.OAuthFramework of the KQC.OAuth sign-in library (third-party, not available).
// The real library signs the user in at Google or Microsoft in a browser and hands back the tokens.
// No sign-in service can be reached from here, so every sign-in this stand-in starts finishes as failed
// (IsError, no tokens), unless it was cancelled first.
using System;
using KQC.OAuth.Enums;
using KQC.OAuth.Events;

namespace KQC.OAuth
{
    public class OAuthFramework
    {
        public delegate void OAuthCompletedEventHandler(object sender, OAuthCompletedEventArgs e);

        public event OAuthCompletedEventHandler OnOAuthCompleted;

        private bool cancelled;

        public void StartOAuth(OAuthType type)
        {
            cancelled = false;
            Complete(new OAuthCompletedEventArgs(true, null));
        }

        public void CancelOAuth()
        {
            cancelled = true;
        }

        private void Complete(OAuthCompletedEventArgs e)
        {
            if (cancelled)
                return;
            OAuthCompletedEventHandler handler = OnOAuthCompleted;
            if (handler != null)
                handler(this, e);
        }
    }
}
