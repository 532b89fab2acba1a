// Stand-in for TaskbarNotifier (third-party pop-up window, not available; its caller, DetectNewSoftware,
// uses it from its own namespace without an import, so it stands here in that namespace).
// A borderless window that rises from the bottom right of the screen, shows a title and a message,
// stays a while and sinks away again. Its close image and message area can be clicked.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MelneBex.PELTERIA.CommunicationManager
{
    public class TaskbarNotifier : Form
    {
        private enum State { Hidden, Appearing, Visible, Disappearing }

        public event EventHandler CloseClick;
        public event EventHandler ContentClick;

        public Rectangle TitleRectangle { get; set; }
        public Rectangle ContentRectangle { get; set; }
        public bool CloseClickable { get; set; }
        public bool TitleClickable { get; set; }
        public bool ContentClickable { get; set; }
        public bool EnableSelectionRectangle { get; set; }
        public bool KeepVisibleOnMousOver { get; set; }
        public bool ReShowOnMouseOver { get; set; }

        private const int TimerStep = 10;
        private readonly Timer timer = new Timer();
        private State state = State.Hidden;
        private string titleText = "";
        private string contentText = "";
        private int timeToShow, timeToStay, timeToHide;
        private int stayedFor;
        private int shownHeight;
        private bool mouseOver;
        private Point mouse = new Point(-1, -1);
        private Image background;
        private Color backgroundKey;
        private Image closeImage;
        private Color closeKey;
        private Point closePosition;

        public TaskbarNotifier()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(180, 116);
            BackColor = SystemColors.Info;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            timer.Interval = TimerStep;
            timer.Tick += OnTimer;
        }

        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            background = image;
            backgroundKey = transparencyColor;
            if (image != null)
                Size = image.Size;
            Invalidate();
        }

        public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
        {
            closeImage = image;
            closeKey = transparencyColor;
            closePosition = position;
            Invalidate();
        }

        /// <summary>Shows the window: rises in timeToShow ms, stays timeToStay ms, sinks in timeToHide ms.</summary>
        public void Show(string title, string content, int timeToShow, int timeToStay, int timeToHide)
        {
            titleText = title ?? "";
            contentText = content ?? "";
            this.timeToShow = Math.Max(timeToShow, TimerStep);
            this.timeToStay = timeToStay;
            this.timeToHide = Math.Max(timeToHide, TimerStep);
            stayedFor = 0;

            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            if (state == State.Hidden)
                SetWindowHeight(area, 0);
            state = State.Appearing;
            if (!Visible)
                base.Show();
            timer.Start();
            Invalidate();
        }

        private int FullHeight
        {
            get { return background != null ? background.Height : 116; }
        }

        private void SetWindowHeight(Rectangle area, int height)
        {
            // The window system may not make a window as low as asked: the risen height is kept here.
            shownHeight = Math.Max(0, Math.Min(FullHeight, height));
            Bounds = new Rectangle(area.Right - Width - 1, area.Bottom - shownHeight, Width, shownHeight);
        }

        private void OnTimer(object sender, EventArgs e)
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            switch (state)
            {
                case State.Appearing:
                    SetWindowHeight(area, shownHeight + Math.Max(1, FullHeight * TimerStep / timeToShow));
                    if (shownHeight >= FullHeight)
                        state = State.Visible;
                    break;
                case State.Visible:
                    if (mouseOver && KeepVisibleOnMousOver)
                        break;
                    stayedFor += TimerStep;
                    if (stayedFor >= timeToStay)
                        state = State.Disappearing;
                    break;
                case State.Disappearing:
                    if (mouseOver && ReShowOnMouseOver)
                    {
                        state = State.Appearing;
                        stayedFor = 0;
                        break;
                    }
                    SetWindowHeight(area, shownHeight - Math.Max(1, FullHeight * TimerStep / timeToHide));
                    if (shownHeight <= 0)
                        Hide();
                    break;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {
                timer.Stop();
                state = State.Hidden;
            }
        }

        private Rectangle CloseRectangle
        {
            get { return closeImage == null ? new Rectangle(Width - 18, 4, 14, 14) : new Rectangle(closePosition, closeImage.Size); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The window may be part-risen: draw it as if it were full height, anchored at the top.
            if (background != null)
                DrawKeyed(g, background, backgroundKey, new Rectangle(Point.Empty, background.Size));
            else
                g.DrawRectangle(SystemPens.WindowFrame, 0, 0, Width - 1, FullHeight - 1);

            if (closeImage != null)
                DrawKeyed(g, closeImage, closeKey, CloseRectangle);
            else
            {
                Rectangle r = CloseRectangle;
                g.DrawLine(SystemPens.ControlText, r.Left + 3, r.Top + 3, r.Right - 3, r.Bottom - 3);
                g.DrawLine(SystemPens.ControlText, r.Right - 3, r.Top + 3, r.Left + 3, r.Bottom - 3);
            }

            using (Font bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(g, titleText, bold, TitleRectangle, SystemColors.InfoText,
                    TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            Font contentFont = ContentClickable && mouseOver && ContentRectangle.Contains(mouse) ? new Font(Font, FontStyle.Underline) : Font;
            TextRenderer.DrawText(g, contentText, contentFont, ContentRectangle, SystemColors.HotTrack,
                TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (contentFont != Font)
                contentFont.Dispose();

            if (EnableSelectionRectangle && mouseOver)
            {
                if (ContentClickable && ContentRectangle.Contains(mouse))
                    ControlPaint.DrawFocusRectangle(g, ContentRectangle);
                else if (TitleClickable && TitleRectangle.Contains(mouse))
                    ControlPaint.DrawFocusRectangle(g, TitleRectangle);
            }
        }

        private static void DrawKeyed(Graphics g, Image image, Color key, Rectangle dest)
        {
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorKey(key, key);
                g.DrawImage(image, dest, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            mouseOver = true;
            mouse = e.Location;
            bool hand = (CloseClickable && CloseRectangle.Contains(mouse))
                || (ContentClickable && ContentRectangle.Contains(mouse))
                || (TitleClickable && TitleRectangle.Contains(mouse));
            Cursor = hand ? Cursors.Hand : Cursors.Default;
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseOver = false;
            mouse = new Point(-1, -1);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (CloseClickable && CloseRectangle.Contains(e.Location))
            {
                if (CloseClick != null)
                    CloseClick(this, EventArgs.Empty);
            }
            else if (ContentClickable && ContentRectangle.Contains(e.Location))
            {
                if (ContentClick != null)
                    ContentClick(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
