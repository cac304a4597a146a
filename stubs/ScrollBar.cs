// Stand-in for the ScrollBar library (ScrollBar.dll): a VScrollBar or HScrollBar placed on a form.
using System;
using System.Windows.Forms;

namespace ScrollBar
{
    public class ScrollBar
    {
        private readonly System.Windows.Forms.ScrollBar bar;

        public ScrollBar(Form form, int left, int top, int width, int height, bool vertical)
        {
            bar = vertical ? (System.Windows.Forms.ScrollBar)new VScrollBar() : new HScrollBar();
            bar.SetBounds(left, top, width, height);
            bar.ValueChanged += (sender, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
            form.Controls.Add(bar);
        }

        public event EventHandler ValueChanged;

        public int Value
        {
            get { return bar.Value; }
            set { bar.Value = value; }
        }

        public int Maximum
        {
            get { return bar.Maximum; }
            set { bar.Maximum = value; }
        }

        public bool Visible
        {
            get { return bar.Visible; }
            set { bar.Visible = value; }
        }

        public int Left
        {
            get { return bar.Left; }
            set { bar.Left = value; }
        }

        public int Height
        {
            get { return bar.Height; }
            set { bar.Height = value; }
        }

        public void BringToFront()
        {
            bar.BringToFront();
        }
    }
}
