/*
 * Tests that a vote and an added quote reach the local Site process. These posts ignore the
 * program's proxy option and use WebRequest.DefaultWebProxy, so StartSite points that process-wide
 * default at the site.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Votes and added quotes are posted without the program's proxy setting, through the machine's
/// own proxy, which these tests point at the site's stand-in.
/// </summary>
public class PostingTests : IDisposable
{
    /// <summary>
    /// The machine's proxy is read when the test object is made, and Dispose puts it back after
    /// each test.
    /// </summary>
    private readonly IWebProxy machineProxy = WebRequest.DefaultWebProxy;

    public PostingTests()
    {
        App.Clean();
    }

    public void Dispose()
    {
        WebRequest.DefaultWebProxy = machineProxy;
    }

    private static Site StartSite()
    {
        var site = new Site();
        // The program runs in this same process on its own thread, so it sees the changed default
        // proxy.
        WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", site.Port);
        return site;
    }

    [Fact]
    public void AVoteChangesTheShownQuotesRatingOnTheSite()
    {
        using (Site site = StartSite())
        using (App app = site.Start())
        {
            app.Load("_golast");
            app.Click("_btninfo");
            app.Click("_rulez");
            // Right after the vote the label shows an updating text, which turns to OK once the
            // site answers.
            Assert.Equal("Rating: обновление...", app.Text("_apprrating"));
            app.WaitFor(p => ((Control)p.htControls["_apprrating"]).Text == "Rating: OK!");
            app.Load("_golast");
            // The site's count went from 777 to 778; the Up key on _number votes again, and the
            // count returns to 777.
            Assert.Equal("Rating: 778", app.Text("_apprrating"));

            app.Key("_number", Keys.Up);
            app.WaitFor(p => ((Control)p.htControls["_apprrating"]).Text == "Rating: OK!");
            app.Load("_golast");
            Assert.Equal("Rating: 777", app.Text("_apprrating"));
        }
    }

    [Fact]
    public void AnAddedQuoteJoinsTheAbyss()
    {
        using (Site site = StartSite())
        using (App app = site.Start())
        {
            app.Click("_mnadd");
            Assert.True(app.Call(p => ((Form)p.htControls["_formadd"]).Visible));
            app.PostClick("_mnaddquote");
            // An empty quote is refused with a message before anything is posted.
            Assert.Equal("Напишите цитату!", app.Answer());

            app.Call(p =>
            {
                ((Control)p.htControls["_txtaddemail"]).Text = "reader@example.org";
                ((Control)p.htControls["_txtaddquote"]).Text = "Первая строка, «кавычки»\r\nи вторая: 100% & <теги>";
            });
            app.PostClick("_mnaddquote");
            Assert.Equal("Добавить цитату?", app.Answer(DialogResult.Yes));
            Assert.Equal("Цитата добавлена в бездну.", app.Answer());

            // The port the system gave is closed again at once, so a post through it fails and the
            // program shows its error message.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
            app.PostClick("_mnaddquote");
            app.Answer(DialogResult.Yes);
            Assert.Equal("Возникла ошибка при добавлении цитаты.\r\nПопробуйте добавить еще раз.", app.Answer());
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", site.Port);
            app.PostClick("_mnaddquote");
            app.Answer(DialogResult.Yes);
            Assert.Equal("Цитата добавлена в бездну.", app.Answer());
            app.Click("_maaddcancel");
            Assert.False(app.Call(p => ((Form)p.htControls["_formadd"]).Visible));

            app.Load("_goabyss");
            // Quotes, a line break, a percent sign, an ampersand and angle brackets come back
            // unchanged from the abyss.
            Assert.Equal("Первая строка, «кавычки»\r\nи вторая: 100% & <теги>", app.Text("_mainscreen"));
        }
    }
}
