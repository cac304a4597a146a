// Stand-in for the Hardware library (HardwareDesktop.dll / HardwareDevice.dll): clipboard, WM_VSCROLL on
// a text box, and hiding the program. Its on-screen keyboard (SIP) is a plain stand-in: no keyboard
// is shown, SIPEnabled only keeps its value and raises SIPChanged.
using System.Drawing;
using System.Windows.Forms;

namespace System
{
    public class Hardware
    {
        private const int WM_VSCROLL = 0x0115;
        private bool sipEnabled;

        public event EventHandler SIPChanged;

        public bool SIPEnabled
        {
            get { return sipEnabled; }
            set
            {
                if (value == sipEnabled)
                    return;
                sipEnabled = value;
                SIPChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int SIPHeight
        {
            get { return 80; }
        }

        public void SetClipboardData(string text)
        {
            Clipboard.SetDataObject(text, true);
        }

        public string GetClipboardData()
        {
            return Clipboard.GetText();
        }

        // Only WM_VSCROLL on a text box: wParam 0/1 scroll a line up/down, 2/3 a page up/down. Mono's
        // text box takes no window messages, so the caret is moved to the line that is to come on top.
        public void SendMessageToControl(object control, int msg, int wParam, int lParam)
        {
            var box = control as TextBoxBase;
            if (msg != WM_VSCROLL || box == null)
                return;
            int second = box.GetFirstCharIndexFromLine(1);
            if (second < 0)
                return;
            // The first character's position is off by the scrolled height (Windows takes it off, Mono
            // adds it); the 2 covers the text's top margin.
            int top = box.GetPositionFromCharIndex(0).Y;
            int lineHeight = box.GetPositionFromCharIndex(second).Y - top;
            int first = (Math.Abs(top) + 2) / lineHeight;
            int step = wParam < 2 ? 1 : Math.Max(1, box.ClientSize.Height / lineHeight);
            int target = Math.Max(0, wParam % 2 == 0 ? first - step : first + step);
            // ScrollToCaret scrolls only as far as it must, so scrolling down goes to the end first;
            // coming back up, the target line is then put on top.
            if (wParam % 2 == 1)
                ScrollTo(box, box.TextLength);
            int index = box.GetFirstCharIndexFromLine(target);
            ScrollTo(box, index < 0 ? box.TextLength : index);
        }

        private static void ScrollTo(TextBoxBase box, int index)
        {
            box.Select(index, 0);
            box.ScrollToCaret();
        }

        // Hides the program to the desktop: every open form is minimised.
        public void ShowTodayScreen()
        {
            foreach (Form form in Application.OpenForms)
                form.WindowState = FormWindowState.Minimized;
        }
    }
}
