// Stand-in for the theme settings of Steepvalley's XPTaskBox (third-party, not available):
// colours, fonts and chevron images of the box's header and body.
using System;
using System.Drawing;

namespace Steepvalley.Windows.Forms.ThemedControls
{
    public class XPTaskBoxThemeFormat
    {
        private readonly Action changed;
        private Color bodyColor = SystemColors.Control;
        private Font bodyFont;
        private Color bodyTextColor = SystemColors.ControlText;
        private Color borderColor = SystemColors.ControlDark;
        private Bitmap chevronDown;
        private Bitmap chevronDownHighlight;
        private Bitmap chevronUp;
        private Bitmap chevronUpHighlight;
        private Font headerFont;
        private Color headerTextColor = SystemColors.ControlText;
        private Color headerTextHighlightColor = SystemColors.HotTrack;
        private Color leftHeaderColor = SystemColors.ControlLightLight;
        private Color rightHeaderColor = SystemColors.Control;

        public XPTaskBoxThemeFormat(Action changed)
        {
            this.changed = changed;
        }

        public Color BodyColor { get { return bodyColor; } set { bodyColor = value; changed(); } }
        public Font BodyFont { get { return bodyFont; } set { bodyFont = value; changed(); } }
        public Color BodyTextColor { get { return bodyTextColor; } set { bodyTextColor = value; changed(); } }
        public Color BorderColor { get { return borderColor; } set { borderColor = value; changed(); } }
        public Bitmap ChevronDown { get { return chevronDown; } set { chevronDown = value; changed(); } }
        public Bitmap ChevronDownHighlight { get { return chevronDownHighlight; } set { chevronDownHighlight = value; changed(); } }
        public Bitmap ChevronUp { get { return chevronUp; } set { chevronUp = value; changed(); } }
        public Bitmap ChevronUpHighlight { get { return chevronUpHighlight; } set { chevronUpHighlight = value; changed(); } }
        public Font HeaderFont { get { return headerFont; } set { headerFont = value; changed(); } }
        public Color HeaderTextColor { get { return headerTextColor; } set { headerTextColor = value; changed(); } }
        public Color HeaderTextHighlightColor { get { return headerTextHighlightColor; } set { headerTextHighlightColor = value; changed(); } }
        public Color LeftHeaderColor { get { return leftHeaderColor; } set { leftHeaderColor = value; changed(); } }
        public Color RightHeaderColor { get { return rightHeaderColor; } set { rightHeaderColor = value; changed(); } }
    }
}
