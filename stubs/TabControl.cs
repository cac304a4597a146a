// Stand-in for the TabControl library (TabControl.dll): a System.Windows.Forms.TabControl placed on a form.
using System.Windows.Forms;

namespace TabControl
{
    public class TabControl
    {
        private readonly System.Windows.Forms.TabControl tabs = new System.Windows.Forms.TabControl();

        public TabControl(Form form, int left, int top, int width, int height)
        {
            tabs.SetBounds(left, top, width, height);
            form.Controls.Add(tabs);
        }

        public int Width
        {
            get { return tabs.Width; }
            set { tabs.Width = value; }
        }

        public int Height
        {
            get { return tabs.Height; }
            set { tabs.Height = value; }
        }

        public void AddTabPage(string text)
        {
            tabs.TabPages.Add(new TabPage(text));
        }

        // Moves the control onto the given page at left/top.
        public void AddControl(Control control, int page, int left, int top)
        {
            tabs.TabPages[page].Controls.Add(control);
            control.Location = new System.Drawing.Point(left, top);
        }
    }
}
