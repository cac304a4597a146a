// Stand-in for the dzEventsMagic library (dzEventsMagic.dll), which hooks window messages of a control.
// Only WM_KEYDOWN (256) is served, through the control's KeyDown event; other messages are not hooked.
using System;
using System.Windows.Forms;

namespace dzEventsMagic
{
    public class dzEventsMagic
    {
        private const int WM_KEYDOWN = 256;
        private readonly Control control;

        // The last message's wParam: for WM_KEYDOWN the key code.
        public int wParam;

        public dzEventsMagic(Control control, bool b)
        {
            this.control = control;
        }

        public event EventHandler MagicEvent;

        public void Hook(int msg)
        {
            if (msg == WM_KEYDOWN)
                control.KeyDown += (sender, e) =>
                {
                    wParam = (int)e.KeyCode;
                    MagicEvent?.Invoke(this, EventArgs.Empty);
                };
        }
    }
}
