/*
 * Tests browsing against the local Site: every section menu, random quotes through the combo box,
 * moving between quotes, choosing a page, search, cancelling a stalled download and a proxy that
 * needs a login. Most tests start through Site.Start, which sets the program's own proxy to the
 * site, and load through Load, which waits until _btndownload is enabled again. Each page gives
 * five quotes, so the counter reads as position, backslash and 5.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class ReadingTests
{
    public ReadingTests()
    {
        App.Clean();
    }

    /// <summary>
    /// A dash stands where the info panel shows no number or rating, and votes tells whether _rulez
    /// is enabled for that section.
    /// </summary>
    [Theory]
    [InlineData("_golast", "400115", "2008-05-12 14:30", "777", true)]
    [InlineData("_goabyss", "1200306", "2008-05-13 10:55", "---", true)]
    [InlineData("_goabysstop", "---", "2008-05-12 15:20", "42", false)]
    [InlineData("_goabyssbest", "1200208", "2008-05-10 23:50", "---", true)]
    [InlineData("_gobest", "400103", "2008-03-15 12:05", "2310", true)]
    [InlineData("_gobyrating", "400103", "2008-03-15 12:05", "2310", true)]
    public void BrowsingASectionShowsItsFirstQuoteWithInfo(string menu, string number, string date, string rating, bool votes)
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            app.Click(menu);
            // The progress panel and _timer4 are read in one Call, at the same moment, right after
            // the click; once the load ends the panel is hidden.
            Assert.True(app.Call(p => ((Control)p.htControls["_panel12"]).Visible && ((System.Windows.Forms.Timer)p.htControls["_timer4"]).Enabled));
            app.WaitFor(p => ((Control)p.htControls["_btndownload"]).Enabled);
            Assert.False(app.Call(p => ((Control)p.htControls["_panel12"]).Visible));
            Assert.Equal("1\\5", app.Text("_qcounter"));
            Assert.Equal(number, app.Text("_number"));
            Assert.NotEqual("", app.Text("_mainscreen"));
            Assert.Equal(votes, app.Enabled("_rulez"));

            app.Click("_btninfo");
            Assert.True(app.Call(p => ((Control)p.htControls["_infopanel"]).Visible));
            Assert.Equal("Date: " + date, app.Text("_apprdate"));
            Assert.Equal("Number: " + number, app.Text("_apprnumber"));
            Assert.Equal("Rating: " + rating, app.Text("_apprrating"));
        }
    }

    [Fact]
    public void RandomQuotesAndTheComboWithRefreshLoadToo()
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            // Index 4 with the refresh button loads random quotes, so only the number's start is
            // checked.
            app.Call(p => ((ComboBox)p.htControls["_combobox1"]).SelectedIndex = 4);
            app.Load("_btndownload");
            Assert.Equal("1\\5", app.Text("_qcounter"));
            Assert.StartsWith("4001", app.Text("_number"));
        }
    }

    [Fact]
    public void NextAndPreviousMoveAndWrapByButtonsAndKeys()
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            app.Load("_golast");
            app.Click("_nextquote");
            Assert.Equal("2\\5", app.Text("_qcounter"));
            Assert.Equal("400114", app.Text("_number"));
            // Two steps back from position 2 go to 1, then wrap round to 5.
            app.Click("_prevquote");
            app.Click("_prevquote");
            Assert.Equal("5\\5", app.Text("_qcounter"));
            Assert.Equal("400111", app.Text("_number"));
            // Right and Left on _number act as next and previous and wrap both ways.
            app.Key("_number", Keys.Right);
            Assert.Equal("1\\5", app.Text("_qcounter"));
            app.Key("_number", Keys.Left);
            Assert.Equal("5\\5", app.Text("_qcounter"));
        }
    }

    [Fact]
    public void APageNumberLoadsThatPage()
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            app.Load("_golast");
            // The page counter uses a slash, unlike the quote counter, and the last-quotes section
            // opens on page 3 of 3.
            Assert.Equal("3/3", app.Text("_pagecounter"));
            app.Click("_btnpage");
            Assert.True(app.Call(p => ((Control)p.htControls["_pagepanel"]).Visible));
            app.Call(p => ((NumericUpDown)p.htControls["_choosepage"]).Value = 2);
            app.Load("_btnchoosepage");
            Assert.Equal("400108", app.Text("_number"));

            app.Load("_gobyrating");
            app.Click("_btnpage");
            app.Call(p => ((NumericUpDown)p.htControls["_choosepage"]).Value = 2);
            app.Load("_btnchoosepage");
            Assert.Equal("2/3", app.Text("_pagecounter"));
            // Page 2 of the by-rating section starts with a different quote than page 1, whose
            // first quote is 400103.
            Assert.NotEqual("400103", app.Text("_number"));
            // The last page has no link to the last page.
            app.Click("_btnpage");
            app.Call(p => ((NumericUpDown)p.htControls["_choosepage"]).Value = 3);
            app.Load("_btnchoosepage");
            Assert.Equal("3/3", app.Text("_pagecounter"));
            // The hidden progress panel shows that loading the last page finished.
            Assert.False(app.Call(p => ((Control)p.htControls["_panel12"]).Visible));
        }
    }

    [Theory]
    [InlineData("_apprfind", "мультиварк", "1\\1", "400101", true)]
    [InlineData("_abyssfind", "монитор", "1\\2", "1200304", true)]
    [InlineData("_abyssbestfind", "навигатор", "1\\1", "1200207", true)]
    public void SearchShowsTheMatchingQuotes(string menu, string word, string counter, string number, bool votes)
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            app.Click(menu);
            Assert.True(app.Call(p => ((Control)p.htControls["_findpanel"]).Visible));
            app.Call(p => ((Control)p.htControls["_txtfind"]).Text = word);
            app.Load("_btnfind");
            // A counter of 1 of 2 means the search found two quotes.
            Assert.Equal(counter, app.Text("_qcounter"));
            Assert.Equal(number, app.Text("_number"));
            // The quote text is lowercased before the search word is looked for in it.
            Assert.Contains(word, app.Text("_mainscreen").ToLower());
            Assert.Equal(votes, app.Enabled("_rulez"));
            Assert.False(app.Call(p => ((Control)p.htControls["_findpanel"]).Visible));

            // Reopening the search panel and cancelling closes it without a search.
            app.Click(menu);
            app.Click("_btncancelfind");
            Assert.False(app.Call(p => ((Control)p.htControls["_findpanel"]).Visible));
        }
    }

    [Fact]
    public void CancelStopsADownloadThatDoesNotFinish()
    {
        // The listener never accepts, so a request through it gets no answer and the download
        // stalls.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        try
        {
            using (App app = App.Start())
            {
                Site.UseProxy(app, ((IPEndPoint)silent.LocalEndpoint).Port);
                app.Click("_golast");
                string state = app.Text("_lblstate");
                // While the download waits, the state label is expected to change within about a
                // second.
                Thread.Sleep(1200);
                Assert.NotEqual(state, app.Text("_lblstate"));
                Assert.False(app.Enabled("_btndownload"));
                // _button28 ends the stalled download, hides the progress panel and enables the
                // download button again.
                app.Click("_button28");
                Assert.False(app.Call(p => ((Control)p.htControls["_panel12"]).Visible));
                Assert.True(app.Enabled("_btndownload"));
            }
        }
        finally
        {
            // The listener is stopped even when an assert above fails.
            silent.Stop();
        }
    }

    [Fact]
    public void AProxyWithALoginReachesTheSite()
    {
        // The site requires this login, and the program's proxy fields get the same one.
        using (var site = new Site("reader", "secret"))
        using (App app = site.Start("reader", "secret"))
        {
            app.Load("_golast");
            Assert.Equal("400115", app.Text("_number"));
        }
    }
}
