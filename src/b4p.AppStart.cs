/*
 * Builds the program's helper objects at start-up, picks one of three UI states from the IMEI
 * lookup and the _test result, and loads or creates the saved settings; it also holds the handlers
 * for the shared context menu and for key presses on the rating control. _app_start registers each
 * helper twice, by name in htControls and by object in CEnhancedObject.htShemotAzamim, and sends
 * its events to the common CEnhancedObject.MetapelEruim handler. The main form is shown before
 * settings.dat in b4pdir is read, so the loaded values land on controls that are already visible.
 * _ctxt_click picks its target text box from var_focus and uses _hw for clipboard access.
 */
using System;


namespace Dbasic

{

    public partial class b4p

    {

        /// <summary>
        /// Every step runs inside one try block, so the first exception (a missing control, a
        /// setting that does not parse) stops the rest of start-up, is reported through ShowError,
        /// and still returns an empty string, the same value returned on success.
        /// </summary>
        private string _app_start()

        {

            try

            {

                // Each helper follows the same four steps: drop any old entry under its name,
                // create it, add it to htControls under that name, and add it to the
                // object-to-name table only when it is not already there; removing first keeps Add
                // from throwing on a duplicate key if start-up runs again.
                this.htControls.Remove("_tbc");

                // The tab control fills OptionsForm at the full screen width and at the screen
                // height minus 52 pixels; the scroll bar below uses the same height.
                this._tbc = new TabControl.TabControl((System.Windows.Forms.Form) this.CEnhancedObject.GetControlStringOrRef("OptionsForm"), 0, 0, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52);

                this.htControls.Add("_tbc", this._tbc);

                bool d = this.CEnhancedObject.htShemotAzamim.Contains(this._tbc);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._tbc, "_tbc");

                // The three panels are attached further down with indices 0, 1 and 2, matching the
                // order in which these three tabs are added.
                this._tbc.AddTabPage("Основные");

                this._tbc.AddTabPage("Соединение");

                this._tbc.AddTabPage("О программе");

                this._tbc.AddControl((System.Windows.Forms.Control) this.CEnhancedObject.GetControlStringOrRef("PanelGeneral"), 0, 0, 0);

                this._tbc.AddControl((System.Windows.Forms.Control) this.CEnhancedObject.GetControlStringOrRef("PanelConnection"), 1, 0, 0);

                this._tbc.AddControl((System.Windows.Forms.Control) this.CEnhancedObject.GetControlStringOrRef("AboutPanel"), 2, 0, 0);

                this.htControls.Remove("_dzem");

                // The events helper is bound to the number control, and its MagicEvent handler is
                // wired before Hook is called with 256.
                this._dzem = new dzEventsMagic.dzEventsMagic((System.Windows.Forms.Control) this.CEnhancedObject.GetControlStringOrRef("number"), true);

                this.htControls.Add("_dzem", this._dzem);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._dzem);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._dzem, "_dzem");

                this._dzem.MagicEvent +=new System.EventHandler(this.CEnhancedObject.MetapelEruim);

                this._dzem.Hook(256);

                this.htControls.Remove("_thread");

                // The thread helper receives this b4p instance, and its ThreadEvent goes to the
                // same shared handler as the other helpers.
                this._thread = new Threading.Thread(this);

                this.htControls.Add("_thread", this._thread);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._thread);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._thread, "_thread");

                this._thread.ThreadEvent +=new System.EventHandler(this.CEnhancedObject.MetapelEruim);

                this.htControls.Remove("_regex1");

                // The pattern matches any single character that is not an ASCII digit from 0 to 9.
                this._regex1 = new Regex.Regex("[^0-9]");

                this.htControls.Add("_regex1", this._regex1);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._regex1);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._regex1, "_regex1");

                this.htControls.Remove("_hw");

                // The hardware helper also serves as the clipboard that _ctxt_click reads from and
                // writes to.
                this._hw = new System.Hardware();

                this.htControls.Add("_hw", this._hw);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._hw);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._hw, "_hw");

                this._hw.SIPChanged +=new System.EventHandler(this.CEnhancedObject.MetapelEruim);

                this.htControls.Remove("_httputil");

                this._httputil = new System.Web.HttpUtility();

                this.htControls.Add("_httputil", this._httputil);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._httputil);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._httputil, "_httputil");

                this.htControls.Remove("_flb");

                // FormLib wraps MainForm; its Resize event joins the shared handler and
                // MinimizeBox is switched on.
                this._flb = new FormLib.FormLib((System.Windows.Forms.Form) this.CEnhancedObject.GetControlStringOrRef("MainForm"), this);

                this.htControls.Add("_flb", this._flb);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._flb);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._flb, "_flb");

                this._flb.Resize +=new System.EventHandler(this.CEnhancedObject.MetapelEruim);

                this._flb.MinimizeBox = true;

                this.htControls.Remove("_ctxt");

                this._ctxt = new FormLib.ContextMenu();

                this.htControls.Add("_ctxt", this._ctxt);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._ctxt);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._ctxt, "_ctxt");

                this._ctxt.Click +=new System.EventHandler(this.CEnhancedObject.MetapelEruim);

                // These item texts double as the keys that _ctxt_click compares against
                // SelectedText, so renaming an item here needs the same change there.
                this._ctxt.AddItem("Копировать");

                this._ctxt.AddItem("Копировать все");

                this._ctxt.AddItem("Вставить");

                // One menu (its Value) is shared by MainScreen, txtAddQuote and txtAddEmail;
                // _ctxt_click tells the boxes apart by var_focus, not by which control opened the
                // menu.
                this._flb.AddContextMenu((System.Windows.Forms.Control) this.CEnhancedObject.GetControlStringOrRef("MainScreen"), this._ctxt.Value);

                this._flb.AddContextMenu((System.Windows.Forms.Control) this.CEnhancedObject.GetControlStringOrRef("txtAddQuote"), this._ctxt.Value);

                this._flb.AddContextMenu((System.Windows.Forms.Control) this.CEnhancedObject.GetControlStringOrRef("txtAddEmail"), this._ctxt.Value);

                this.htControls.Remove("_sb");

                // A vertical scroll bar 15 pixels wide at x=225 on OptionsForm; it starts hidden.
                this._sb = new ScrollBar.ScrollBar((System.Windows.Forms.Form) this.CEnhancedObject.GetControlStringOrRef("OptionsForm"), 225, 0, 15, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52, true);

                this.htControls.Add("_sb", this._sb);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._sb);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._sb, "_sb");

                this._sb.ValueChanged +=new System.EventHandler(this.CEnhancedObject.MetapelEruim);

                this._sb.Visible = false;

                // _resizescreen runs only after every UI helper above exists and the scroll bar is
                // hidden.
                this._resizescreen();

                this.htControls.Remove("_reg");

                this._reg = new Registry.Registry();

                this.htControls.Add("_reg", this._reg);

                d = this.CEnhancedObject.htShemotAzamim.Contains(this._reg);

                if (!d) this.CEnhancedObject.htShemotAzamim.Add(this._reg, "_reg");

                // RootKey is set right after the registry helper is created, ahead of the IMEI and
                // licence checks.
                this._reg.RootKey(2147483649);

                // d holds the negated test and the branch runs on !d, so the block below runs when
                // _getimei returns an empty string; every later check in this method uses the same
                // inverted pattern.
                d = !(this._getimei() == "");

                // With no IMEI, the user label is cleared and the registration controls are
                // disabled, and the main form is still shown.
                if (!d)

                {

                    ((int) System.Windows.Forms.MessageBox.Show("IMEI не определен! Пожалуйста, обратитесь в техподдержку", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1)).ToString(cul);

                    ((System.Windows.Forms.Control) this._lbluser).Text = "";

                    ((System.Windows.Forms.Control) this._lbluser).Enabled = bool.Parse("false".ToLower(cul));

                    ((System.Windows.Forms.Control) this._btnreg).Enabled = bool.Parse("false".ToLower(cul));

                    ((System.Windows.Forms.Control) this._txtreg).Enabled = bool.Parse("false".ToLower(cul));

                    ((System.Windows.Forms.Control) this._btnkeycopy).Enabled = bool.Parse("false".ToLower(cul));

                    this._mainform.show();

                }

                else

                {

                    // _test must return exactly "true" to take this branch; any other result, such
                    // as "True" or an empty string, takes the demo branch.
                    d = !(this._test() == "true");

                    if (!d)

                    {

                        // A passing test sets var_down and hides the registration labels, key
                        // field and buttons; each of the three branches ends by calling
                        // _mainform.show().
                        this.var_down = "true";

                        ((System.Windows.Forms.Control) this._label51).Visible = bool.Parse("false".ToLower(cul));

                        ((System.Windows.Forms.Control) this._label52).Visible = bool.Parse("false".ToLower(cul));

                        ((System.Windows.Forms.Control) this._btnkeycopy).Visible = bool.Parse("false".ToLower(cul));

                        ((System.Windows.Forms.Control) this._txtreg).Visible = bool.Parse("false".ToLower(cul));

                        ((System.Windows.Forms.Control) this._btnreg).Visible = bool.Parse("false".ToLower(cul));

                        ((System.Windows.Forms.Control) this._lbluser).Visible = bool.Parse("false".ToLower(cul));

                        this._mainform.show();

                    }

                    else

                    {

                        ((int) System.Windows.Forms.MessageBox.Show("Демо режим! Показывается только первые 5 цитат", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1)).ToString(cul);

                        ((System.Windows.Forms.Control) this._lbluser).Text = this._getimei();

                        ((System.Windows.Forms.Control) this._lbluser).Enabled = bool.Parse("true".ToLower(cul));

                        ((System.Windows.Forms.Control) this._btnreg).Enabled = bool.Parse("true".ToLower(cul));

                        ((System.Windows.Forms.Control) this._txtreg).Enabled = bool.Parse("true".ToLower(cul));

                        ((System.Windows.Forms.Control) this._btnkeycopy).Enabled = bool.Parse("true".ToLower(cul));

                        // In demo mode the label shows the IMEI from a second _getimei call, and
                        // the registration controls are enabled before the form appears.
                        this._mainform.show();

                    }

                }

                // Settings are read only if settings.dat exists in b4pdir; otherwise
                // _createsettings writes the file and fixed defaults are put on the controls.
                d = !System.IO.File.Exists(System.IO.Path.Combine(this.b4pdir, "settings.dat"));

                if (!d)

                {

                    // Numeric settings go through double.Parse with culture cul and are truncated
                    // by the int cast, e.g. "30" gives 30 and "12.7" gives 12; a value that does
                    // not parse throws and ends start-up through the catch.
                    this._numtimeout.Value = (int) double.Parse(this._readsettings("Req_timeout"), cul);

                    this._num2.Value = (int) double.Parse(this._readsettings("font_size"), cul);

                    // Booleans are lower-cased before bool.Parse, so "True" and "true" both give
                    // true, while "1" or "yes" throw.
                    this._storecache.Checked = bool.Parse(this._readsettings("save_quotes").ToLower(cul));

                    this._onlynew.Checked = bool.Parse(this._readsettings("only_new").ToLower(cul));

                    this._chkproxy.Checked = bool.Parse(this._readsettings("use_proxy").ToLower(cul));

                    // The click handler is called directly after Checked is set, so it runs with
                    // the loaded value and before the proxy fields are filled.
                    this._chkproxy_click();

                    this._txtproxyserver.Text = this._readsettings("proxy_server");

                    this._nmproxyport.Value = (int) double.Parse(this._readsettings("proxy_port"), cul);

                    this._txtproxylogin.Text = this._readsettings("proxy_login");

                    this._txtproxypass.Text = this._readsettings("proxy_pass");

                    this._chkscrollbypage.Checked = bool.Parse(this._readsettings("scroll_by_page").ToLower(cul));

                    this._chkcloseprompt.Checked = bool.Parse(this._readsettings("close_prompt").ToLower(cul));

                    this._chkcloseprompt_click();

                    this._chkusedb.Checked = bool.Parse(this._readsettings("use_db").ToLower(cul));

                    d = !this._chkusedb.Checked;

                    // When use_db is set, the database is created and the last quote loaded; both
                    // branches select the first combo box entry, and in this branch that happens
                    // before _createdatabase.
                    if (!d)

                    {

                        this._combobox1.SelectedIndex = 0;

                        this._createdatabase();

                        this._loadlastquote();

                    }

                    else

                    {

                        this._combobox1.SelectedIndex = 0;

                    }

                }

                else

                {

                    // Defaults when the file is absent: font size 8, timeout 30, caching, only-new
                    // and the database off; the proxy and scroll options keep whatever the
                    // controls already hold.
                    this._createsettings();

                    this._combobox1.SelectedIndex = 0;

                    this._num2.Value = 8;

                    this._storecache.Checked = false;

                    this._onlynew.Checked = false;

                    this._chkusedb.Checked = false;

                    this._numtimeout.Value = 30;

                }

                // The font is rebuilt from its current name and style with the size from _num2, so
                // it reflects either the loaded value or the default.
                this._mainscreen.Font=new System.Drawing.Font(this._mainscreen.Font.Name, (float) this._num2.Value, this._mainscreen.Font.Style);

                // The minimums of 1 are applied only after the loaded or default values have been
                // assigned.
                this._num2.Minimum = 1;

                this._numtimeout.Minimum = 1;

                this._choosepage.Minimum = 1;

                // Timeout seconds become a millisecond string, e.g. 30 becomes "30000".
                this.var_tout = ((double) this._numtimeout.Value * 1000).ToString(cul);

                // Focus goes to the number control, the same control the events helper was hooked
                // to.
                this._number.Focus();

                return "";

            }

            catch (Exception e)

            {

                ShowError(e, "_app_start");

                return "";

            }

        }

        /// <summary>
        /// Reads the selected menu text once and acts on it inside a for(;;) loop that runs at most
        /// twice: a matched item sets br and breaks, any non-empty unmatched text also breaks, and
        /// an empty text is replaced by "0", which matches nothing and ends the second pass.
        /// </summary>
        private string _ctxt_click()

        {

            // buffer is filled only in the copy case, where it holds the selected substring.
            string buffer = "";

            try

            {

                bool br=false;

                string state = this._ctxt.SelectedText;

                for(;;)

                {

                    if (state == "Копировать")

                    {

                        // Copy needs both a matching focus name and a non-empty selection; if the
                        // focused box has nothing selected, or var_focus names none of the three
                        // boxes, the clipboard is left unchanged but br is still set.
                        if (CompareEqual(this.var_focus, "fMainScreen") && this._mainscreen.SelectionLength > 0)

                        {

                            // Other.SubString takes a start and a length, e.g. selection start 4
                            // and length 3 copy characters 4 to 6.
                            buffer = this.Other.SubString(this._mainscreen.Text, this._mainscreen.SelectionStart, this._mainscreen.SelectionLength);

                            this._hw.SetClipboardData(buffer);

                        }

                        else

                        {

                            if (CompareEqual(this.var_focus, "fAddQuote") && this._txtaddquote.SelectionLength > 0)

                            {

                                buffer = this.Other.SubString(this._txtaddquote.Text, this._txtaddquote.SelectionStart, this._txtaddquote.SelectionLength);

                                this._hw.SetClipboardData(buffer);

                            }

                            else

                            {

                                if (CompareEqual(this.var_focus, "fAddEmail") && this._txtaddemail.SelectionLength > 0)

                                {

                                    buffer = this.Other.SubString(this._txtaddemail.Text, this._txtaddemail.SelectionStart, this._txtaddemail.SelectionLength);

                                    this._hw.SetClipboardData(buffer);

                                }

                            }

                        }

                        br = true;

                    }

                    else

                    {

                        // Copy all puts the whole text of the focused box on the clipboard,
                        // whatever is selected.
                        if (state == "Копировать все")

                        {

                            if (CompareEqual(this.var_focus, "fMainScreen"))

                            {

                                this._hw.SetClipboardData(this._mainscreen.Text);

                            }

                            else

                            {

                                if (CompareEqual(this.var_focus, "fAddQuote"))

                                {

                                    this._hw.SetClipboardData(this._txtaddquote.Text);

                                }

                                else

                                {

                                    if (CompareEqual(this.var_focus, "fAddEmail"))

                                    {

                                        this._hw.SetClipboardData(this._txtaddemail.Text);

                                    }

                                }

                            }

                            br = true;

                        }

                        else

                        {

                            // Paste replaces the entire text of the focused box with the clipboard
                            // contents, not only the selection or the text at the caret.
                            if (state == "Вставить")

                            {

                                if (CompareEqual(this.var_focus, "fMainScreen"))

                                {

                                    this._mainscreen.Text = this._hw.GetClipboardData();

                                }

                                else

                                {

                                    if (CompareEqual(this.var_focus, "fAddQuote"))

                                    {

                                        this._txtaddquote.Text = this._hw.GetClipboardData();

                                    }

                                    else

                                    {

                                        if (CompareEqual(this.var_focus, "fAddEmail"))

                                        {

                                            this._txtaddemail.Text = this._hw.GetClipboardData();

                                        }

                                    }

                                }

                                br = true;

                            }

                        }

                    }

                    // state != "" ends the loop even when no item matched, so only an empty
                    // selection reaches the reset below.
                    if (br || state != "")

                    {

                        break;

                    }

                    state = "0";

                }

                return "";

            }

            catch (Exception e)

            {

                ShowError(e, "_ctxt_click");

                return "";

            }

        }

        /// <summary>
        /// Marks every key press on the rating control as handled; var_key is never read, and like
        /// the other handlers it returns an empty string.
        /// </summary>
        private string _rating_keypress(string var_key)

        {

            try

            {

                this._rating.handled = true;

                return "";

            }

            catch (Exception e)

            {

                ShowError(e, "_rating_keypress");

                return "";

            }

        }
    }
}
