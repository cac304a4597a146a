// Stand-in for the Threading library (Threading.dll): runs a program sub on a background thread and
// raises ThreadEvent on the UI thread.
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace Threading
{
    public class Thread
    {
        private readonly Hashtable subs;
        private readonly Control marshal = new Control();
        private System.Threading.Thread worker;

        // Runs on the UI thread: the hidden control's handle ties Invoke to that thread.
        public Thread(object program)
        {
            subs = (Hashtable)program.GetType().GetField("htSubs", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(program);
            var h = marshal.Handle;
        }

        public event EventHandler ThreadEvent;

        // Runs the sub "_" + lowercased name from the program's htSubs on a new background thread.
        public void Start(string subName)
        {
            var sub = (Delegate)subs["_" + subName.ToLowerInvariant()];
            worker = new System.Threading.Thread(() =>
            {
                try
                {
                    sub.DynamicInvoke();
                }
                catch (System.Threading.ThreadAbortException)
                {
                    System.Threading.Thread.ResetAbort();
                }
            });
            worker.IsBackground = true;
            worker.Start();
        }

        // Raises ThreadEvent on the UI thread and waits for its handlers.
        public void FireThreadEvent()
        {
            if (marshal.InvokeRequired)
                marshal.Invoke(new MethodInvoker(RaiseThreadEvent));
            else
                RaiseThreadEvent();
        }

        public void Abort()
        {
            var running = worker;
            if (running != null && running.IsAlive)
                running.Abort();
        }

        private void RaiseThreadEvent()
        {
            ThreadEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
