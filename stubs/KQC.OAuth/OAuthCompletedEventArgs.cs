// Stand-in for KQC.OAuth.Events.OAuthCompletedEventArgs of the KQC.OAuth sign-in library (third-party, not available):
// the outcome of a sign-in: an error, or the tokens.
using System;

namespace KQC.OAuth.Events
{
    public class OAuthCompletedEventArgs : EventArgs
    {
        public OAuthCompletedEventArgs(bool isError, OAuthTokens tokens)
        {
            IsError = isError;
            OAuthTokens = tokens;
        }

        public bool IsError { get; private set; }
        public OAuthTokens OAuthTokens { get; private set; }
    }
}
