// Stand-in for Steepvalley.Windows.Forms.Providers.XPTextBoxProvider (third-party extender, not available):
// draws a flat one-pixel border in a chosen colour around the text boxes it renders.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Steepvalley.Windows.Forms.Providers
{
    public class XPTextBoxProvider : Component, IExtenderProvider
    {
        private class Entry
        {
            public Color BorderColor = SystemColors.ControlDark;
            public bool Render;
            public Control Parent;
        }

        private readonly Dictionary<Control, Entry> entries = new Dictionary<Control, Entry>();

        public XPTextBoxProvider(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public bool CanExtend(object extendee)
        {
            return extendee is TextBoxBase;
        }

        public void SetBorderColor(Control control, Color color)
        {
            GetEntry(control).BorderColor = color;
            Refresh(control);
        }

        public void SetRenderTextbox(Control control, bool render)
        {
            GetEntry(control).Render = render;
            Refresh(control);
        }

        private Entry GetEntry(Control control)
        {
            Entry entry;
            if (!entries.TryGetValue(control, out entry))
            {
                entry = new Entry();
                entries.Add(control, entry);
                control.ParentChanged += (s, e) => Attach(control);
                control.LocationChanged += (s, e) => Refresh(control);
                control.SizeChanged += (s, e) => Refresh(control);
                control.VisibleChanged += (s, e) => Refresh(control);
                Attach(control);
            }
            return entry;
        }

        // The border lies just outside the text box, so the parent draws it.
        private void Attach(Control control)
        {
            Entry entry = entries[control];
            if (entry.Parent == control.Parent)
                return;
            if (entry.Parent != null)
            {
                entry.Parent.Paint -= OnParentPaint;
                entry.Parent.Invalidate();
            }
            entry.Parent = control.Parent;
            if (entry.Parent != null)
                entry.Parent.Paint += OnParentPaint;
            Refresh(control);
        }

        private void Refresh(Control control)
        {
            if (control.Parent != null)
                control.Parent.Invalidate();
        }

        private void OnParentPaint(object sender, PaintEventArgs e)
        {
            foreach (KeyValuePair<Control, Entry> pair in entries)
            {
                Control control = pair.Key;
                if (!pair.Value.Render || control.Parent != sender || !control.Visible)
                    continue;
                Rectangle r = control.Bounds;
                r.Inflate(1, 1);
                r.Width -= 1;
                r.Height -= 1;
                using (Pen pen = new Pen(pair.Value.BorderColor))
                    e.Graphics.DrawRectangle(pen, r);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Entry entry in entries.Values)
                {
                    if (entry.Parent != null)
                        entry.Parent.Paint -= OnParentPaint;
                }
                entries.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
