/*
 * Draws a progress indicator with no end: a row of circles, one filled with ForeColor, where a
 * WinForms timer moves the filled one a place per tick. The tick interval is CycleSpeed divided by
 * how many circles fit, so one pass takes about CycleSpeed milliseconds at any width. Resizing and
 * the CycleSpeed, size and spacing setters recompute the interval.
 */
namespace MelneBex.PELTERIA.Shared
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Progress bar for work of unknown length: a row of shapes in which a highlighted shape keeps
	/// running from left to right, once every CycleSpeed milliseconds.
	/// </summary>
	public class TimelessProgressBar : Control
	{
		private Border3DStyle m_borderStyle = Border3DStyle.Flat;
		private int m_cycleSpeed = 2000;
		private int m_shapeSize = 7;
		private int m_shapeSpacing = 20;
		private ElementStyle m_shapeToDraw = ElementStyle.Circle;
		private int m_position = 0;
		private Timer m_timer = new Timer();

		public TimelessProgressBar()
		{
			// Double-buffered painting avoids flicker on each tick, and ResizeRedraw repaints the
			// whole bar on resize.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
			m_timer.Tick += new EventHandler(OnTimerTick);
			setInterval();
			m_timer.Start();
		}

		public Border3DStyle BorderStyle
		{
			get { return m_borderStyle; }
			set { m_borderStyle = value; Invalidate(); }
		}

		/// <summary>Milliseconds the highlight takes to run across the bar.</summary>
		public int CycleSpeed
		{
			get { return m_cycleSpeed; }
			set { m_cycleSpeed = Math.Max(1, value); setInterval(); }
		}

		public int ShapeSize
		{
			get { return m_shapeSize; }
			set { m_shapeSize = Math.Max(1, value); setInterval(); Invalidate(); }
		}

		public int ShapeSpacing
		{
			get { return m_shapeSpacing; }
			set { m_shapeSpacing = Math.Max(1, value); setInterval(); Invalidate(); }
		}

		public ElementStyle ShapeToDraw
		{
			get { return m_shapeToDraw; }
			set { m_shapeToDraw = value; Invalidate(); }
		}

		private int ShapeCount
		{
			// Leaves 4 pixels for the border; e.g. Width 204 and spacing 20 give 10 shapes. The
			// floor of 1 keeps the modulo and the division from seeing zero.
			get { return Math.Max(1, (Width - 4) / m_shapeSpacing); }
		}

		private void setInterval()
		{
			// The default 2000 ms over 10 shapes gives 200 ms; the 10 ms floor caps how often the
			// bar repaints.
			m_timer.Interval = Math.Max(10, m_cycleSpeed / ShapeCount);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			setInterval();
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			m_position = (m_position + 1) % ShapeCount;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, m_borderStyle);
			int top = (Height - m_shapeSize) / 2;
			// Centers each shape in its cell after the 2-pixel border: spacing 20 and size 7 put
			// the first shape at x = 8.
			int left = 2 + (m_shapeSpacing - m_shapeSize) / 2;
			using (Brush highlight = new SolidBrush(ForeColor))
			using (Brush dim = new SolidBrush(ControlPaint.LightLight(ForeColor)))
			using (Pen pen = new Pen(ForeColor))
			{
				for (int i = 0; i < ShapeCount; i++)
				{
					Rectangle shape = new Rectangle(left + i * m_shapeSpacing, top, m_shapeSize, m_shapeSize);
					// Styles other than Filled leave every shape but the highlighted one as an
					// outline.
					if (i == m_position || m_shapeToDraw == ElementStyle.Filled)
						e.Graphics.FillEllipse(i == m_position ? highlight : dim, shape);
					e.Graphics.DrawEllipse(pen, shape);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_timer.Stop();
				m_timer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
