// Stand-in for the theme settings of Steepvalley's XPTaskPanel (third-party, not available).
using System;
using System.Drawing;

namespace Steepvalley.Windows.Forms.ThemedControls
{
    public class XPTaskPanelThemeFormat
    {
        private readonly Action changed;
        private Color topColor = Color.Empty;
        private Color bottomColor = Color.Empty;

        public XPTaskPanelThemeFormat(Action changed)
        {
            this.changed = changed;
        }

        public Color TopColor
        {
            get { return topColor; }
            set { topColor = value; changed(); }
        }

        public Color BottomColor
        {
            get { return bottomColor; }
            set { bottomColor = value; changed(); }
        }
    }
}
