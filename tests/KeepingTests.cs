/*
 * Tests that settings.dat, cache.txt, numbers.dat and the Quotes.sl3 database next to the exe are
 * written, read back on a later start and cleared from the options form. The constructor calls
 * App.Clean, so each test starts without those files. Several tests start the program twice,
 * disposing the first App before the second start reads what it left. The database tests first run
 * UseDatabase, which turns the database option on and lets the program end itself after it asks
 * for a restart.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

public class KeepingTests
{
    public KeepingTests()
    {
        App.Clean();
    }

    /// <summary>
    /// This helper hides System.IO.File inside the class, so the tests spell out System.IO.File
    /// wherever they mean the static file class.
    /// </summary>
    private static string File(string name)
    {
        return Path.Combine(App.Dir, name);
    }

    /// <summary>
    /// The control is read on the program's thread through Call; Value is a decimal, so the asserts
    /// compare it with whole numbers such as 12.
    /// </summary>
    private static decimal Number(App app, string name)
    {
        return app.Call(p => ((NumericUpDown)p.htControls[name]).Value);
    }

    [Fact]
    public void OptionsApplyCancelAndComeBackOnTheNextStart()
    {
        using (App app = App.Start())
        {
            app.Click("_options");
            app.Call(p => ((NumericUpDown)p.htControls["_num2"]).Value = 12);
            app.Call(p => ((NumericUpDown)p.htControls["_numtimeout"]).Value = 45);
            app.Click("_optionsok");
            Assert.False(app.Call(p => ((Form)p.htControls["_optionsform"]).Visible));
            // Each setting is kept as its own name=value line, so whole lines are matched.
            Assert.Contains("font_size=12", System.IO.File.ReadAllLines(File("settings.dat")));
            Assert.Contains("Req_timeout=45", System.IO.File.ReadAllLines(File("settings.dat")));
            Assert.Equal(12f, app.Call(p => ((Control)p.htControls["_mainscreen"]).Font.Size));

            app.Click("_options");
            app.Call(p => ((NumericUpDown)p.htControls["_num2"]).Value = 20);
            // Cancel after changing _num2 to 20 is expected to put the control back to 12, the
            // value saved by the earlier OK.
            app.Click("_optionscancel");
            Assert.Equal(12, Number(app, "_num2"));
        }
        // No Clean runs between the two starts, so this start reads the settings.dat written above
        // and applies the font size to _mainscreen again.
        using (App app = App.Start())
        {
            Assert.Equal(12, Number(app, "_num2"));
            Assert.Equal(45, Number(app, "_numtimeout"));
            Assert.Equal(12f, app.Call(p => ((Control)p.htControls["_mainscreen"]).Font.Size));
        }
    }

    [Fact]
    public void ADamagedSettingsFileIsWrittenAgainAndEndsTheProgram()
    {
        App.Clean();
        // A settings file with only these two lines is taken as damaged: after the demo message
        // the program shows a second message, rewrites the file and ends its own thread.
        System.IO.File.WriteAllLines(File("settings.dat"), new[] { "Req_timeout=30", "font_size=8" });
        using (var app = new App())
        {
            Assert.Equal("Демо режим! Показывается только первые 5 цитат", app.Answer());
            Assert.StartsWith("Файл настроек поврежден", app.Answer());
            Assert.True(app.Ended());
        }
        // The rewritten file holds 13 lines, and the next start below shows no message beyond the
        // demo one.
        Assert.Equal(13, System.IO.File.ReadAllLines(File("settings.dat")).Length);
        using (App app = App.Start())
            Assert.False(app.BoxOpen);
    }

    [Fact]
    public void SavedQuotesGoToTheCacheUntilCleared()
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            app.Call(p => ((CheckBox)p.htControls["_storecache"]).Checked = true);
            app.Load("_golast");
            // The cache is split on a line break followed by ten equals signs; one page of five
            // quotes is expected to give six pieces, the first matching the quote on screen.
            string[] cache = System.IO.File.ReadAllText(File("cache.txt")).Split(new[] { "\r\n==========" }, System.StringSplitOptions.None);
            Assert.Equal(6, cache.Length);
            Assert.Equal(app.Text("_mainscreen"), cache[0]);

            app.Click("_options");
            Assert.True(app.Enabled("_clearcache"));
            app.Click("_clearcache");
            Assert.False(System.IO.File.Exists(File("cache.txt")));
            Assert.False(app.Enabled("_clearcache"));
        }
    }

    [Fact]
    public void OnlyNewQuotesAreShownOnTheNextLoad()
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            app.Call(p => ((CheckBox)p.htControls["_onlynew"]).Checked = true);
            app.Load("_golast");
            // One line per quote seen is stored, so one page of five quotes gives five lines.
            Assert.Equal(5, System.IO.File.ReadAllLines(File("numbers.dat")).Length);
            app.Click("_golast");
            Assert.Equal("Новых цитат нет", app.Answer());
            // The download button is enabled again once the empty load is over, and only then is
            // the options form opened.
            app.WaitFor(p => ((Control)p.htControls["_btndownload"]).Enabled);

            app.Click("_options");
            app.Click("_clearonlynew");
            Assert.False(System.IO.File.Exists(File("numbers.dat")));
            app.Click("_optionscancel");
            app.Load("_golast");
            // With numbers.dat deleted, the same page shows from its first quote again.
            Assert.Equal("1\\5", app.Text("_qcounter"));
        }
    }

    /// <summary>
    /// The test process opens the database file on its own connection for every count; the table
    /// name is pasted into the SQL, and here it only ever comes from Tables.
    /// </summary>
    private static long Rows(string table)
    {
        using (var connection = new SqliteConnection("Data Source=" + File("Quotes.sl3")))
        {
            connection.Open();
            using (var command = new SqliteCommand("SELECT COUNT(*) FROM " + table, connection))
                return (long)command.ExecuteScalar();
        }
    }

    private static readonly string[] Tables = { "last", "abyss", "abysstop", "abyssbest", "random", "best", "byrating", "LastQuote" };

    /// <summary>
    /// The check box and OK are posted, not called, because each opens a message box that holds the
    /// program's thread until it is answered; after the second answer the program ends by itself.
    /// </summary>
    private static void UseDatabase(Site site)
    {
        using (App app = site.Start())
        {
            app.Click("_options");
            app.PostClick("_chkusedb");
            Assert.Equal("Для принятия изменений потребуется перезапуск программы!", app.Answer());
            app.PostClick("_optionsok");
            Assert.Equal("Пожалуйста, перезапустите программу чтобы изменения вступили в силу", app.Answer());
            Assert.True(app.Ended());
        }
    }

    [Fact]
    public void TheDatabaseKeepsPagesAndTheLastQuoteAcrossStarts()
    {
        using (var site = new Site())
        {
            UseDatabase(site);
            string number;
            using (App app = App.Start())
            {
                Assert.False(app.BoxOpen);
                Assert.True(Tables.All(t => Rows(t) == 0));
                app.Load("_gobest");
                app.Click("_nextquote");
                number = app.Text("_number");
                // The LastQuote row may be written after the click returns, so its count is polled
                // rather than checked once.
                app.WaitFor(p => Rows("LastQuote") == 1);
                Assert.Equal(5, Rows("best"));
            }
            using (App app = App.Start())
            {
                // This start restores the section in the combo box, the position 2 of 5 and the
                // shown quote number from what the first start stored.
                Assert.Equal(5, app.Call(p => ((ComboBox)p.htControls["_combobox1"]).SelectedIndex));
                Assert.Equal("2\\5", app.Text("_qcounter"));
                Assert.Equal(number, app.Text("_number"));

                app.Load("_goabyssbest");
                app.Click("_options");
                app.Click("_cleardb");
                // With the database open, _cleardb empties every table but keeps the file.
                Assert.True(Tables.All(t => Rows(t) == 0));
            }
        }
    }

    [Theory]
    [InlineData("_goabyss", 1)]
    [InlineData("_goabyssbest", 3)]
    public void TheAbyssSectionsComeBackFromTheDatabase(string section, int index)
    {
        using (var site = new Site())
        {
            UseDatabase(site);
            string number;
            using (App app = App.Start())
            {
                app.Load(section);
                app.Click("_nextquote");
                number = app.Text("_number");
                app.WaitFor(p => Rows("LastQuote") == 1);
            }
            using (App app = App.Start())
            {
                // Abyss is expected at combo index 1 and the abyss best section at index 3.
                Assert.Equal(index, app.Call(p => ((ComboBox)p.htControls["_combobox1"]).SelectedIndex));
                Assert.Equal("2\\5", app.Text("_qcounter"));
                Assert.Equal(number, app.Text("_number"));
                app.Click("_nextquote");
                // Moving on from the restored page works without any message box and goes to 3 of
                // 5.
                Assert.False(app.BoxOpen);
                Assert.Equal("3\\5", app.Text("_qcounter"));
            }
        }
    }

    [Fact]
    public void ClearingTheDatabaseWhileItIsNotOpenDeletesTheFile()
    {
        // An empty file with the database option off makes _cleardb delete the file instead of
        // emptying tables.
        System.IO.File.WriteAllBytes(File("Quotes.sl3"), new byte[0]);
        using (App app = App.Start())
        {
            app.Click("_options");
            app.Click("_cleardb");
            Assert.False(System.IO.File.Exists(File("Quotes.sl3")));
        }
    }
}
