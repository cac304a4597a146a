/*
 * Drives the app through App: it starts the program, reads its menu, buttons and options tabs
 * through Call on the control table, and checks that settings.dat holds 13 lines. It then confirms
 * exit with Yes, and a second start must open no box.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so App.Clean runs before each test rather than
    /// once per class.
    /// </summary>
    public StartTests()
    {
        App.Clean();
    }

    [Fact]
    public void StartShowsTheMainFormWritesSettingsAndExitsOnYes()
    {
        using (App app = App.Start())
        {
            Assert.Equal(new[] { "Действие", "Выход" }, app.Call(p => p.mainForm.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray()));
            Assert.Equal(7, app.Call(p => ((ComboBox)p.htControls["_combobox1"]).Items.Count));
            Assert.Equal(new[] { "Обновить", "Инфо", "<<", "^", ">>" },
                new[] { "_btndownload", "_btninfo", "_prevquote", "_btnpage", "_nextquote" }.Select(n => app.Call(p => ((Control)p.htControls[n]).Text)).ToArray());
            Assert.Equal(13, File.ReadAllLines(Path.Combine(App.Dir, "settings.dat")).Length);

            app.Click("_options");
            Assert.True(app.Call(p => ((Form)p.htControls["_optionsform"]).Visible));
            Assert.Equal(new[] { "Основные", "Соединение", "О программе" },
                app.Call(p => ((Form)p.htControls["_optionsform"]).Controls.OfType<System.Windows.Forms.TabControl>().Single().TabPages.Cast<TabPage>().Select(t => t.Text).ToArray()));
            app.Click("_optionscancel");

            // The exit click is posted, not sent through Click; Answer replies Yes to the box and
            // returns its text for the check.
            app.PostClick("_appexit");
            Assert.Equal("Выйти из программы?", app.Answer(DialogResult.Yes));
            Assert.True(app.Ended());
        }
        // This second run comes after the first run has written settings.dat, and it must start
        // with no box open.
        using (App app = App.Start())
            Assert.False(app.BoxOpen);
    }
}
