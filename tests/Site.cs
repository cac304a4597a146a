// Starts the quote site's stand-in (stubs/quotesite.py) on a free port for one test.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

public sealed class Site : IDisposable
{
    public readonly int Port;
    private readonly Process process;

    public Site(string login = "", string password = "")
    {
        string dir = App.Dir;
        while (!File.Exists(Path.Combine(dir, "stubs", "quotesite.py")))
            dir = Path.GetDirectoryName(dir);
        var start = new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "quotesite.py") + "\" 0 " + login + " " + password)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        process = Process.Start(start);
        string line = process.StandardOutput.ReadLine();
        Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
    }

    /// <summary>Points the program's proxy at a port through the options form, as a user does.</summary>
    public static void UseProxy(App app, int port, string login = "", string password = "")
    {
        app.Click("_options");
        app.Call(p =>
        {
            ((CheckBox)p.htControls["_chkproxy"]).Checked = true;
            ((Control)p.htControls["_txtproxyserver"]).Text = "127.0.0.1";
            ((NumericUpDown)p.htControls["_nmproxyport"]).Value = port;
            ((Control)p.htControls["_txtproxylogin"]).Text = login;
            ((Control)p.htControls["_txtproxypass"]).Text = password;
        });
        app.Click("_optionsok");
    }

    /// <summary>Starts the program with its proxy on this site.</summary>
    public App Start(string login = "", string password = "")
    {
        App app = App.Start();
        UseProxy(app, Port, login, password);
        return app;
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
