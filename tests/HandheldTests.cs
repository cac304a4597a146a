// The handheld's parts: registration, the context menu, the hardware keys, exit and
// hiding, the layout on a screen change and the on-screen keyboard.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dbasic;
using Xunit;

public class HandheldTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so App.Clean runs before every one of them.
    /// </summary>
    public HandheldTests()
    {
        App.Clean();
    }

    private static T Get<T>(b4p p, string name)
    {
        // The keys are "_" followed by the control's lowercase name, as used throughout these
        // tests.
        return (T)p.htControls[name];
    }

    /// <summary>Clicks an item of the box's context menu and returns the clipboard's text.</summary>
    private static string Menu(b4p p, string box, string item)
    {
        // Single fails the test if the menu has no item with this text, or more than one.
        // PerformClick runs the item's handler before it returns, so the clipboard read afterwards
        // already holds what the item wrote.
        Get<Control>(p, box).ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == item).PerformClick();
        return Clipboard.GetText();
    }

    [Fact]
    public void TheDeviceCodeIsShownAndCopiedAndAWrongKeyIsStoredAndEndsTheProgram()
    {
        using (App app = App.Start())
        {
            app.Click("_options");
            app.Call(p => Get<Form>(p, "_optionsform").Controls.OfType<System.Windows.Forms.TabControl>().Single().SelectedIndex = 2);
            // This is the db2000GetInfoDevice stub's fixed IMEI, "35-209900-176148-1", with the
            // dashes left out.
            Assert.Equal("352099001761481", app.Text("_lbluser"));
            Assert.True(app.Call(p => Get<Control>(p, "_lbluser").Visible && Get<Control>(p, "_btnreg").Enabled));

            // These clicks show a message. PostClick is followed by Answer, which returns the
            // message's text.
            app.PostClick("_btnkeycopy");
            Assert.Equal("Код устройства скопирован в буфер обмена", app.Answer());
            Assert.Equal("352099001761481", app.Call(p => Clipboard.GetText()));

            app.Call(p => Get<Control>(p, "_txtreg").Text = "1234567890");
            app.PostClick("_btnreg");
            Assert.Equal("Код не верный!\r\nПрограмма будет закрыта!", app.Answer());
            Assert.True(app.Ended());
        }
        // A second start of the program: the wrong key entered above is still stored, and the
        // private _getkey reads it back by reflection.
        using (App app = App.Start())
        {
            Assert.Equal("352099001761481", app.Text("_lbluser"));
            Assert.Equal("1234567890", app.Call(p => typeof(b4p).GetMethod("_getkey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p, null)));
        }
    }

    [Fact]
    public void TheContextMenuCopiesAndPastesInTheBoxThatHasTheFocus()
    {
        using (App app = App.Start())
        {
            app.Call(p =>
            {
                var box = Get<TextBox>(p, "_mainscreen");
                box.Text = "Первая строка цитаты";
                box.Focus();
                // "Первая " is 7 characters, so characters 7 to 12 are "строка", the text the copy
                // should give.
                box.Select(7, 6);
                // The clipboard is set to "-" first, so a copy that does nothing leaves "-" and
                // fails the assertion.
                Clipboard.SetText("-");
                Assert.Equal("строка", Menu(p, "_mainscreen", "Копировать"));
                Assert.Equal("Первая строка цитаты", Menu(p, "_mainscreen", "Копировать все"));
                Clipboard.SetText("вставка");
                Menu(p, "_mainscreen", "Вставить");
                Assert.Equal("вставка", box.Text);
            });

            // The add form focuses its quote box; the menu then acts on it and not on the quote.
            app.Click("_mnadd");
            app.Call(p =>
            {
                Get<Control>(p, "_txtaddquote").Text = "новая цитата";
                Assert.Equal("новая цитата", Menu(p, "_txtaddquote", "Копировать все"));
                Get<Control>(p, "_txtaddemail").Focus();
                Menu(p, "_txtaddemail", "Вставить");
                // The quote box keeps the "вставка" pasted earlier. The email box gets the new
                // quote, copied into the clipboard by "Копировать все".
                Assert.Equal(new[] { "вставка", "новая цитата", "новая цитата" },
                    new[] { "_mainscreen", "_txtaddquote", "_txtaddemail" }.Select(n => Get<Control>(p, n).Text));
            });
        }
    }

    [Fact]
    public void UpAndDownScrollTheQuoteByALineOrAPageAnd134TogglesTheInfo()
    {
        using (var site = new Site())
        using (App app = site.Start())
        {
            app.Load("_golast");
            // 80 lines are more than the box shows, so it can scroll.
            app.Call(p => Get<Control>(p, "_mainscreen").Text = string.Join("\r\n", Enumerable.Range(1, 80).Select(i => "строка " + i)));
            // The first visible line, from the first character's position: Mono adds the scrolled
            // height to it, Windows takes it off.
            Func<Keys, int> scroll = key =>
            {
                app.Key("_number", key);
                return app.Call(p =>
                {
                    var box = Get<TextBox>(p, "_mainscreen");
                    int top = box.GetPositionFromCharIndex(0).Y;
                    // The line height is averaged over 40 lines, so rounding of pixel positions
                    // does not shift the result. With 13-pixel lines and a top of ±26, the first
                    // visible line is 2.
                    double line = (box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(40)).Y - top) / 40.0;
                    return (int)Math.Round(Math.Abs(top) / line);
                });
            };
            // Line scrolling moves the first visible line from 1 to 2, and then back to 1.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { Keys.Down, Keys.Down, Keys.Up }.Select(scroll).ToArray());
            app.Click("_options");
            app.Click("_chkscrollbypage");
            app.Click("_optionsok");
            int page = scroll(Keys.Down) - 1;
            Assert.True(page > 1, "a page is " + page + " lines");
            Assert.Equal(1, scroll(Keys.Up));

            app.Key("_number", (Keys)134);
            Assert.True(app.Call(p => Get<Control>(p, "_infopanel").Visible));
            // A second press of key 134 hides the info panel again.
            app.Key("_number", (Keys)134);
            Assert.False(app.Call(p => Get<Control>(p, "_infopanel").Visible));
        }
    }

    [Fact]
    public void ExitAsksUnlessTurnedOffAndClosingTheWindowOnlyHidesTheProgram()
    {
        using (App app = App.Start())
        {
            // Xvfb has no window manager to iconify the window, so Mono reads its state back from X
            // as Normal; the state the program set is in Mono's field window_state.
            FieldInfo state = typeof(Form).GetField("window_state", BindingFlags.NonPublic | BindingFlags.Instance);
            // Closing the main form leaves the program running, with the form minimised and not
            // disposed.
            Assert.Equal(FormWindowState.Minimized, app.Call(p => { p.mainForm.Close(); return state.GetValue(p.mainForm); }));
            Assert.False(app.Ended(300));
            Assert.False(app.Call(p => p.mainForm.IsDisposed));

            app.PostClick("_appexit");
            // Answering No keeps the program running.
            Assert.Equal("Выйти из программы?", app.Answer(DialogResult.No));
            Assert.False(app.Ended(300));

            app.Click("_options");
            // Clicking the check box turns the prompt off, so the exit below ends the program
            // without asking.
            app.Click("_chkcloseprompt");
            app.Click("_optionsok");
            app.PostClick("_appexit");
            Assert.True(app.Ended());
        }
    }

    [Fact]
    public void TheLayoutFollowsTheScreenAndTheOptionsScrollWhenTheyDoNotFit()
    {
        using (App app = App.Start())
        {
            // The screen stays 240x320: the program is made to believe it was another height by the
            // height it keeps from its last layout, then the main form's resize lays it out again.
            FieldInfo height = typeof(b4p).GetField("var_fheight", BindingFlags.NonPublic | BindingFlags.Instance);
            // Setting the height one pixel down and back raises the resize, and the form ends at
            // its old height. var_fheight holds the height as a string.
            Action<b4p, string> resize = (p, was) => { height.SetValue(p, was); p.mainForm.Height--; p.mainForm.Height++; };
            Func<int[]> layout = () => app.Call(p => new[] { "_mainscreen", "_btndownload", "_findpanel", "_infopanel" }
                .Select(n => n == "_mainscreen" ? Get<Control>(p, n).Height : Get<Control>(p, n).Top).ToArray());
            Func<int[]> panels = () => app.Call(p => new[] { "_panelgeneral", "_panelconnection", "_aboutpanel" }.Select(n => Get<Control>(p, n).Top).ToArray());
            Func<bool> bar = () => app.Call(p => Get<ScrollBar.ScrollBar>(p, "_sb").Visible);
            app.Click("_options");
            // The main screen's height, then the tops of the download button, the find panel and
            // the info panel.
            Assert.Equal(new[] { 220, 245, 175, 100 }, layout());
            app.Call(p => resize(p, "268"));
            Assert.Equal(new[] { 220, 245, 175, 100 }, layout());
            Assert.False(bar());

            // 32 pixels less height; the general panel (265) would still fit, so it is made taller.
            app.Call(p => { Get<Control>(p, "_panelgeneral").Height = 300; resize(p, "300"); });
            // The form was 300 high and is now 268, 32 pixels less. The main screen shrinks by 32
            // (220 to 188), the button and find panel move up 32, and the info panel moves up 16
            // (100 to 84).
            Assert.Equal(new[] { 188, 213, 143, 84 }, layout());
            Assert.True(bar());
            Assert.Equal(47, app.Call(p => Get<ScrollBar.ScrollBar>(p, "_sb").Maximum));
            app.Call(p => Get<Form>(p, "_optionsform").Controls.OfType<VScrollBar>().Single().Value = 20);
            // Moving the options form's scroll bar to 20 moves all three panels up by 20.
            Assert.Equal(new[] { -20, -20, -20 }, panels());

            // And back: everything fits again.
            app.Call(p => { Get<Control>(p, "_panelgeneral").Height = 265; resize(p, "236"); });
            // From 236 to 268 is 32 pixels more, which brings back the first layout.
            Assert.Equal(new[] { 220, 245, 175, 100 }, layout());
            Assert.False(bar());
            Assert.Equal(new[] { 0, 0, 0 }, panels());
        }
    }

    [Fact]
    public void TheOnScreenKeyboardMovesTheFindAndPagePanelsUpAndBack()
    {
        using (App app = App.Start())
        {
            Func<bool, int[]> sip = on => app.Call(p =>
            {
                Get<System.Hardware>(p, "_hw").SIPEnabled = on;
                return new[] { Get<Control>(p, "_findpanel").Top, Get<Control>(p, "_pagepanel").Top };
            });
            // Showing the on-screen keyboard moves both panels up 40 pixels: 175 to 135 and 180 to
            // 140.
            Assert.Equal(new[] { 135, 140 }, sip(true));
            // Hiding the keyboard puts both panels back where they were.
            Assert.Equal(new[] { 175, 180 }, sip(false));
        }
    }
}
