// Stand-in for Steepvalley.Windows.Forms.ThemedControls.XPTaskBox (third-party XP task box, not available):
// a collapsible panel with a header. Clicking the header (or calling Collapse/Expand) folds the body away
// or shows it again and raises Collapsed/Expanded.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Steepvalley.Windows.Forms.ThemedControls
{
    public class XPTaskBox : Panel
    {
        public delegate void CollapsedHandler(object sender, EventArgs e);
        public delegate void ExpandedHandler(object sender, EventArgs e);

        public event CollapsedHandler Collapsed;
        public event ExpandedHandler Expanded;

        // The header band lies below a gap that separates the box from the one above it;
        // a collapsed box keeps just the gap and the header.
        private const int HeaderTop = 12;
        private const int HeaderHeight = 25;
        private const int CollapsedHeight = HeaderTop + HeaderHeight + 3;

        private readonly XPTaskBoxThemeFormat themeFormat;
        private string headerText = "";
        private bool isExpanded = true;
        private int expandedHeight;
        private bool changingOwnHeight;
        private bool headerHot;

        public XPTaskBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            themeFormat = new XPTaskBoxThemeFormat(OnThemeFormatChanged);
        }

        /// <summary>Colours, fonts and chevrons of the box.</summary>
        public XPTaskBoxThemeFormat ThemeFormat
        {
            get { return themeFormat; }
        }

        public string HeaderText
        {
            get { return headerText; }
            set { headerText = value ?? ""; Invalidate(); }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
        }

        public void Collapse()
        {
            if (!isExpanded)
                return;
            expandedHeight = Height;
            isExpanded = false;
            SetOwnHeight(CollapsedHeight);
            Invalidate();
            if (Collapsed != null)
                Collapsed(this, EventArgs.Empty);
        }

        public void Expand()
        {
            if (isExpanded)
                return;
            isExpanded = true;
            SetOwnHeight(expandedHeight);
            Invalidate();
            if (Expanded != null)
                Expanded(this, EventArgs.Empty);
        }

        private void SetOwnHeight(int height)
        {
            changingOwnHeight = true;
            try
            {
                Height = height;
            }
            finally
            {
                changingOwnHeight = false;
            }
        }

        // While the box is collapsed a height given from outside is kept for the next Expand.
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (!isExpanded && !changingOwnHeight && (specified & BoundsSpecified.Height) != 0)
            {
                expandedHeight = height;
                height = CollapsedHeight;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private void OnThemeFormatChanged()
        {
            if (themeFormat != null)
                ForeColor = themeFormat.BodyTextColor;
            Invalidate();
        }

        private Rectangle HeaderRectangle
        {
            get { return new Rectangle(0, HeaderTop, Math.Max(1, Width - 1), HeaderHeight); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle header = HeaderRectangle;

            if (isExpanded && Height > header.Bottom)
            {
                Rectangle body = new Rectangle(0, header.Bottom, Width - 1, Height - header.Bottom - 1);
                using (SolidBrush bodyBrush = new SolidBrush(themeFormat.BodyColor))
                    g.FillRectangle(bodyBrush, body);
                using (Pen borderPen = new Pen(themeFormat.BorderColor))
                    g.DrawRectangle(borderPen, body);
            }

            using (LinearGradientBrush headerBrush = new LinearGradientBrush(header,
                themeFormat.LeftHeaderColor, themeFormat.RightHeaderColor, LinearGradientMode.Horizontal))
                g.FillRectangle(headerBrush, header);

            Color textColor = !Enabled ? SystemColors.GrayText
                : headerHot ? themeFormat.HeaderTextHighlightColor : themeFormat.HeaderTextColor;
            Font font = themeFormat.HeaderFont ?? Font;
            Rectangle textRect = new Rectangle(header.X + 8, header.Y, header.Width - 8 - HeaderHeight, header.Height);
            TextRenderer.DrawText(g, headerText, font, textRect, textColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);

            Rectangle chevron = new Rectangle(header.Right - HeaderHeight + 3, header.Y + 3, HeaderHeight - 6, HeaderHeight - 6);
            Bitmap image = isExpanded
                ? (headerHot ? themeFormat.ChevronUpHighlight : themeFormat.ChevronUp)
                : (headerHot ? themeFormat.ChevronDownHighlight : themeFormat.ChevronDown);
            if (image != null)
                g.DrawImage(image, chevron);
            else
                DrawChevron(g, chevron, textColor);

            base.OnPaint(e);
        }

        // Two stacked arrows: pointing up while expanded (click folds), down while collapsed.
        private void DrawChevron(Graphics g, Rectangle r, Color color)
        {
            int cx = r.X + r.Width / 2;
            int tip = isExpanded ? -2 : 2;
            using (Pen pen = new Pen(color, 2))
            {
                foreach (int cy in new int[] { r.Y + r.Height / 2 - 3, r.Y + r.Height / 2 + 2 })
                {
                    g.DrawLines(pen, new Point[] {
                        new Point(cx - 4, cy - tip), new Point(cx, cy + tip), new Point(cx + 4, cy - tip) });
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool hot = HeaderRectangle.Contains(e.Location);
            if (hot != headerHot)
            {
                headerHot = hot;
                Cursor = hot ? Cursors.Hand : Cursors.Default;
                Invalidate(HeaderRectangle);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (headerHot)
            {
                headerHot = false;
                Cursor = Cursors.Default;
                Invalidate(HeaderRectangle);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left || !HeaderRectangle.Contains(e.Location))
                return;
            if (isExpanded)
                Collapse();
            else
                Expand();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Invalidate();
        }
    }
}
