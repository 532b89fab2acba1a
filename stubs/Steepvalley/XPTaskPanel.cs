// Stand-in for Steepvalley.Windows.Forms.ThemedControls.XPTaskPanel (third-party XP task panel, not available):
// a scrolling panel that holds the XPTaskBoxes and paints its background as a vertical gradient.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Steepvalley.Windows.Forms.ThemedControls
{
    public class XPTaskPanel : Panel
    {
        private readonly XPTaskPanelThemeFormat themeFormat;

        public XPTaskPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            themeFormat = new XPTaskPanelThemeFormat(Invalidate);
        }

        /// <summary>Colours of the panel's background gradient.</summary>
        public XPTaskPanelThemeFormat ThemeFormat
        {
            get { return themeFormat; }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (themeFormat.TopColor.IsEmpty || themeFormat.BottomColor.IsEmpty || Width <= 0 || Height <= 0)
            {
                base.OnPaintBackground(e);
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle,
                themeFormat.TopColor, themeFormat.BottomColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
    }
}
