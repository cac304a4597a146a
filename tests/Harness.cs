// Runs the program as its Main does, on a thread of its own, and drives it from that thread's
// message loop.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Dbasic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class App : IDisposable
{
    public static readonly string Dir = Path.GetDirectoryName(new Uri(typeof(b4p).Assembly.CodeBase).LocalPath);
    public readonly b4p Program;
    private readonly Thread thread;
    private Control pump;

    /// <summary>Removes what the program keeps next to its exe, so each test starts new.</summary>
    public static void Clean()
    {
        foreach (string file in new[] { "settings.dat", "cache.txt", "numbers.dat", "Quotes.sl3" })
            File.Delete(Path.Combine(Dir, file));
    }

    public App(params string[] args)
    {
        // The constructor is run on an object held here, so the test can reach the program while
        // the constructor is still running its main form.
        Program = (b4p)FormatterServices.GetUninitializedObject(typeof(b4p));
        var ready = new ManualResetEvent(false);
        thread = new Thread(() =>
        {
            pump = new Control();
            IntPtr handle = pump.Handle;
            ready.Set();
            typeof(b4p).GetConstructor(new[] { typeof(string[]) }).Invoke(Program, new object[] { args });
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.WaitOne();
    }

    public T Call<T>(Func<b4p, T> work)
    {
        IAsyncResult result = pump.BeginInvoke(work, Program);
        Assert.True(result.AsyncWaitHandle.WaitOne(20000), "the program's thread did not answer");
        return (T)pump.EndInvoke(result);
    }

    public void Call(Action<b4p> work)
    {
        Call(p => { work(p); return 0; });
    }

    /// <summary>Starts the work without waiting for it, for work that opens a message box.</summary>
    public void Post(Action<b4p> work)
    {
        pump.BeginInvoke(work, Program);
    }

    public object this[string name]
    {
        get { return Call(p => p.htControls[name]); }
    }

    public void Click(string name)
    {
        Call(p => Perform(p.htControls[name]));
    }

    public void PostClick(string name)
    {
        Post(p => Perform(p.htControls[name]));
    }

    private static void Perform(object control)
    {
        if (control is MenuItem)
            ((MenuItem)control).PerformClick();
        else if (control is Button)
            ((Button)control).PerformClick();
        else
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }

    public void Key(string name, Keys key)
    {
        Call(p => typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p.htControls[name], new object[] { new KeyEventArgs(key) }));
    }

    public void WaitFor(Func<b4p, bool> condition, int milliseconds = 20000)
    {
        var watch = Stopwatch.StartNew();
        while (!Call(condition))
        {
            Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out waiting; open message: " + Call(p => OpenBox() == null ? "none" : BoxText(OpenBox())));
            Thread.Sleep(50);
        }
    }

    private static Form OpenBox()
    {
        return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
    }

    private static string BoxText(Form box)
    {
        return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
    }

    public bool BoxOpen
    {
        get { return Call(p => OpenBox() != null); }
    }

    /// <summary>Waits for a message box, answers it with the button and returns its text.</summary>
    public string Answer(DialogResult button = DialogResult.OK)
    {
        string text = null;
        WaitFor(p =>
        {
            Form box = OpenBox();
            if (box == null)
                return false;
            text = BoxText(box);
            Button[] buttons = (Button[])box.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            Button answer = buttons.FirstOrDefault(b => b != null && b.Text.Replace("&", "") == button.ToString());
            Assert.True(answer != null, "no " + button + " on the message: " + text);
            answer.PerformClick();
            return true;
        });
        return text;
    }

    /// <summary>Starts the program and answers the demo mode's message, which every start shows.</summary>
    public static App Start()
    {
        var app = new App();
        Assert.Equal("Демо режим! Показывается только первые 5 цитат", app.Answer());
        app.WaitFor(p => p.mainForm != null && p.mainForm.Visible);
        return app;
    }

    public bool Ended(int milliseconds = 20000)
    {
        return thread.Join(milliseconds);
    }

    public void Dispose()
    {
        if (!thread.IsAlive)
            return;
        try
        {
            Call(p =>
            {
                for (Form box = OpenBox(); box != null; box = OpenBox())
                    box.Close();
            });
            Post(p =>
            {
                p.quitFlag = true;
                if (p.mainForm != null)
                    p.mainForm.Close();
            });
        }
        catch (Exception)
        {
        }
        thread.Join(20000);
    }
}

public static class Reading
{
    /// <summary>Clicks a control that starts a download and waits until the page is shown.</summary>
    public static void Load(this App app, string name)
    {
        app.Click(name);
        app.WaitFor(p => ((Control)p.htControls["_btndownload"]).Enabled);
    }

    public static string Text(this App app, string name)
    {
        return app.Call(p => ((Control)p.htControls[name]).Text);
    }

    public static bool Enabled(this App app, string name)
    {
        return app.Call(p => ((Control)p.htControls[name]).Enabled);
    }
}
