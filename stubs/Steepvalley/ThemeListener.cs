// Stand-in for Steepvalley's ThemeListener (third-party, not available): follows the system's
// display settings and repaints the form it was given (with its themed controls) when they change.
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Steepvalley.Windows.Forms.ThemedControls
{
    public class ThemeListener
    {
        private readonly Control owner;

        public ThemeListener(Control owner)
        {
            this.owner = owner;
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
            owner.Disposed += OnOwnerDisposed;
        }

        private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            if (owner.IsDisposed || !owner.IsHandleCreated)
                return;
            owner.BeginInvoke(new MethodInvoker(delegate { owner.Invalidate(true); }));
        }

        private void OnOwnerDisposed(object sender, EventArgs e)
        {
            SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
        }
    }
}
