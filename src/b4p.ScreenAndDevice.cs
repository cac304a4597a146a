/*
 * Adapts the form layout to the primary screen, handles button and hardware-key events, writes
 * quote lists into a database table and reads a stored key and a device identifier. Every method
 * returns an empty string and catches its own exceptions, passing them to ShowError with the
 * method name, so callers never see a failure. _resizescreen keeps the last applied size in
 * var_fwidth and var_fheight, which lets repeated calls move controls only by the change since the
 * previous call. Several click handlers only set shared fields or hide a panel before handing work
 * to _download_click or a background thread.
 */
using System;
using System.Windows.Forms;

namespace Dbasic {


	public partial class b4p {
		/// <summary>
		/// Computes a as screen width minus the stored width, and b as screen height minus 52 minus
		/// the stored height, then shifts or stretches each control by all or part of that delta.
		/// An empty stored value counts as 0. Example: stored width 240 on a 320-wide screen gives
		/// a = 80, so _panelgeneral grows by 80, _pagepanel moves by 40 and _qcounter grows by the
		/// truncated 80/3 (26). When the size is unchanged, none of the four branches runs.
		/// </summary>
		private string _resizescreen() {
			string a = "";
			string b = "";
			try {
				a = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width - (var_fwidth == "" ? 0d : Double.Parse(var_fwidth, cul))).ToString(cul);
				b = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52 - (var_fheight == "" ? 0d : Double.Parse(var_fheight, cul))).ToString(cul);
				_panel18.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52;
				_panel18.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
				// The narrower and wider branches apply the same deltas and differ only in the
				// divisors used for _number's left and width.
				if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width < (var_fwidth == "" ? 0d : Double.Parse(var_fwidth, cul))) {
					_panelgeneral.Width = (int)(_panelgeneral.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_panelconnection.Width = (int)(_panelconnection.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_sb.Left = (int)(_sb.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_btnpage.Left = (int)(_btnpage.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_prevquote.Left = (int)(_prevquote.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_nextquote.Left = (int)(_nextquote.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_mainscreen.Width = (int)(_mainscreen.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_txtaddquote.Width = (int)(_txtaddquote.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_txtaddemail.Width = (int)(_txtaddemail.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_pagepanel.Left = (int)(_pagepanel.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
					_findpanel.Left = (int)(_findpanel.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
					_infopanel.Left = (int)(_infopanel.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
					_qcounter.Width = (int)(_qcounter.Width + (a == "" ? 0d : Double.Parse(a, cul)) / 3);
					_rating.Left = (int)(_rating.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 3);
					_rating.Width = (int)(_rating.Width + (a == "" ? 0d : Double.Parse(a, cul)) / 3);
					_number.Left = (int)(_number.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 1.49);
					_number.Width = (int)(_number.Width + (a == "" ? 0d : Double.Parse(a, cul)) / 3.1);
					_panel12.Left = (int)(_panel12.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
				}
				if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width > (var_fwidth == "" ? 0d : Double.Parse(var_fwidth, cul))) {
					_panelgeneral.Width = (int)(_panelgeneral.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_panelconnection.Width = (int)(_panelconnection.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_sb.Left = (int)(_sb.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_btnpage.Left = (int)(_btnpage.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_prevquote.Left = (int)(_prevquote.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_nextquote.Left = (int)(_nextquote.Left + (a == "" ? 0d : Double.Parse(a, cul)));
					_mainscreen.Width = (int)(_mainscreen.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_txtaddquote.Width = (int)(_txtaddquote.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_txtaddemail.Width = (int)(_txtaddemail.Width + (a == "" ? 0d : Double.Parse(a, cul)));
					_pagepanel.Left = (int)(_pagepanel.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
					_findpanel.Left = (int)(_findpanel.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
					_infopanel.Left = (int)(_infopanel.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
					_qcounter.Width = (int)(_qcounter.Width + (a == "" ? 0d : Double.Parse(a, cul)) / 3);
					_rating.Left = (int)(_rating.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 3);
					_rating.Width = (int)(_rating.Width + (a == "" ? 0d : Double.Parse(a, cul)) / 3);
					_number.Left = (int)(_number.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 1.51);
					_number.Width = (int)(_number.Width + (a == "" ? 0d : Double.Parse(a, cul)) / 2.8);
					_panel12.Left = (int)(_panel12.Left + (a == "" ? 0d : Double.Parse(a, cul)) / 2);
				}
				// Only runs when the usable height grew. If _panelgeneral now fits with 2 pixels
				// to spare, the scrollbar is hidden and the panels return to the top.
				if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52 > (var_fheight == "" ? 0d : Double.Parse(var_fheight, cul))) {
					if ((_panelgeneral.Height + 2) <= System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52) {
						_sb.Visible = false;
						_panelgeneral.Top = 0;
						_panelconnection.Top = 0;
						_aboutpanel.Top = 0;
					}
					_btndownload.Top = (int)(_btndownload.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_btninfo.Top = (int)(_btninfo.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_btnpage.Top = (int)(_btnpage.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_prevquote.Top = (int)(_prevquote.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_nextquote.Top = (int)(_nextquote.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_mainscreen.Height = (int)(_mainscreen.Height + (b == "" ? 0d : Double.Parse(b, cul)));
					_txtaddquote.Height = (int)(_txtaddquote.Height + (b == "" ? 0d : Double.Parse(b, cul)));
					_pagepanel.Top = (int)(_pagepanel.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_findpanel.Top = (int)(_findpanel.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_infopanel.Top = (int)(_infopanel.Top + (b == "" ? 0d : Double.Parse(b, cul)) / 2);
					_panel12.Top = (int)(_panel12.Top + (b == "" ? 0d : Double.Parse(b, cul)) / 2);
				}
				// Only runs when the usable height shrank. If _panelgeneral overflows, the
				// scrollbar is shown and its Maximum is the overflow plus 15. Example: usable
				// height 268 with a 400-high panel gives Height 246 and Maximum 147.
				if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52 < (var_fheight == "" ? 0d : Double.Parse(var_fheight, cul))) {
					if ((_panelgeneral.Height - 2) > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52) {
						_sb.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52 - 22;
						_sb.Maximum = _panelgeneral.Height - (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52) + 15;
						_sb.Visible = true;
						_sb.BringToFront();
					}
					_btndownload.Top = (int)(_btndownload.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_btninfo.Top = (int)(_btninfo.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_btnpage.Top = (int)(_btnpage.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_prevquote.Top = (int)(_prevquote.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_nextquote.Top = (int)(_nextquote.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_mainscreen.Height = (int)(_mainscreen.Height + (b == "" ? 0d : Double.Parse(b, cul)));
					_txtaddquote.Height = (int)(_txtaddquote.Height + (b == "" ? 0d : Double.Parse(b, cul)));
					_pagepanel.Top = (int)(_pagepanel.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_findpanel.Top = (int)(_findpanel.Top + (b == "" ? 0d : Double.Parse(b, cul)));
					_infopanel.Top = (int)(_infopanel.Top + (b == "" ? 0d : Double.Parse(b, cul)) / 2);
					_panel12.Top = (int)(_panel12.Top + (b == "" ? 0d : Double.Parse(b, cul)) / 2);
				}
				// Records the size just applied, so the next call's deltas are zero unless the
				// screen size changed.
				var_fwidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width.ToString(cul);
				var_fheight = (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52).ToString(cul);
				_tbc.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height - 52;
				_tbc.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_resizescreen");
return "";
			}
		}
		/// <summary>
		/// Runs var_comm as a non-query on the shared _command, overwriting whatever CommandText it
		/// held before.
		/// </summary>
		private string _writeintodatabase(string var_comm) {
			try {
				_command.CommandText = var_comm;
				_command.ExecuteNonQuery();
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_writeintodatabase");
return "";
			}
		}
		/// <summary>
		/// Shows a pending rating text, sets the action and rate flags read elsewhere, then starts
		/// _thread with the "ChangeRating" argument. The fields must be set before the start so the
		/// thread sees them.
		/// </summary>
		private string _suxx_click() {
			try {
				_apprrating.Text = "Rating: обновление...";
				var_act = "sux";
				var_rate = "true";
				_thread.Start("ChangeRating");
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_suxx_click");
return "";
			}
		}
		private string _btncancelfind_click() {
			try {
				_findpanel.Visible = false;
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_btncancelfind_click");
return "";
			}
		}
		private string _aboutok_click() {
			try {
				_aboutpanel.Visible = false;
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_aboutok_click");
return "";
			}
		}
		/// <summary>
		/// Resizing the form only re-runs the layout pass, so it relies on var_fwidth and
		/// var_fheight to avoid shifting controls twice.
		/// </summary>
		private string _flb_resize() {
			try {
				_resizescreen();
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_flb_resize");
return "";
			}
		}
		/// <summary>
		/// The search text goes through _encode before _download_click. Afterwards the search
		/// fields are cleared so the next download is not treated as a search.
		/// </summary>
		private string _btnfind_click() {
			try {
				_encode(_txtfind.Text);
				_download_click();
				var_srch = "";
				_txtfind.Text = "";
				var_texttofind = "";
				_findpanel.Visible = false;
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_btnfind_click");
return "";
			}
		}
		/// <summary>
		/// Downloads first and hides the page panel only afterwards.
		/// </summary>
		private string _btnchoosepage_click() {
			try {
				_download_click();
				_pagepanel.Visible = false;
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_btnchoosepage_click");
return "";
			}
		}
		/// <summary>
		/// Records which text box has focus in var_focus, for use by code elsewhere.
		/// </summary>
		private string _txtaddquote_gotfocus() {
			try {
				var_focus = "fAddQuote";
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_txtaddquote_gotfocus");
return "";
			}
		}
		/// <summary>
		/// Clears the table named by var_choosen and refills it in one transaction, inserting one
		/// row per entry of _quoteslist. The same index is used for _datelist, _ratingslist and
		/// _numberslist, so those lists need at least as many entries.
		/// </summary>
		private string _databaseevent() {
			string a = "";
			try {
				_cleardatabase(var_choosen);
				_command.AddParameter("ttext");
				_command.AddParameter("tdate");
				_command.AddParameter("trating");
				_command.AddParameter("tnumber");
				// The table name is wrapped in brackets with any ] doubled, so a name containing ]
				// stays inside the identifier. The four values go in as parameters.
				_command.CommandText = "INSERT INTO [" + (var_choosen ?? "").Replace("]", "]]") + "] (Text, Date, Rating, Number) VALUES (@ttext, @tdate, @trating, @tnumber)";
				_connect.BeginTransaction();
				a = "0";
				// The loop index lives in the string a and is parsed back on every pass. With an
				// empty list lastIndex is -1, so the condition 0 <= -1 fails and no rows are
				// inserted.
				for (double lastIndex = _quoteslist.Count - 1; Double.Parse(a, cul) <= lastIndex; a = (Double.Parse(a, cul) + 1).ToString(cul)) {
					_command.SetParameter("ttext", _quoteslist[(int)(Double.Parse(a, cul))].ToString());
					_command.SetParameter("tdate", _datelist[(int)(Double.Parse(a, cul))].ToString());
					_command.SetParameter("trating", _ratingslist[(int)(Double.Parse(a, cul))].ToString());
					_command.SetParameter("tnumber", _numberslist[(int)(Double.Parse(a, cul))].ToString());
					_command.ExecuteNonQuery();
				}
				_connect.EndTransaction();
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_databaseevent");
return "";
			}
		}
		/// <summary>
		/// The local err_getkey shadows the field of the same name. The field marks a retry after a
		/// failure, and the local marks that the read has started.
		/// </summary>
		private string _getkey() {
			string a = "";
			int err_getkey = -1;
			try {
				// On the re-entrant call after a failure, the field holds 1, so it is reset to 0
				// and an empty string is returned instead of trying again.
				if ((bool)((this.err_getkey > 0))) {
					a = localVars[0];
					if ((bool)((this.err_getkey == 1))) {
						this.err_getkey = 0;
						a = "";
						return a;
					}
				}
				err_getkey = 1;
				// Reads the "Key" value from a registry key under Software through _reg and
				// converts it to a string.
				a = Other.GetStringFromObject(_reg.GetValue("Software\\RenraLor\\BashReader", "Key"));
				return a;
			}
			catch (System.Exception __ex) {
				// A failure after the read has started saves the exception in lastError, stores
				// the local in localVars and calls the method again. That call returns "", so a
				// failed read yields an empty string without showing an error.
				if ((bool)((err_getkey > 0))) {
					lastError = __ex;
					this.err_getkey = err_getkey;
					localVars = new string[]{ a};
					return _getkey();
				}
				ShowError(__ex, "_getkey");
return "";
			}
		}
		/// <summary>
		/// Uses the same retry pattern as _getkey: a failure after the start flag is set records
		/// lastError, and the recursive call returns "".
		/// </summary>
		private string _getimei() {
			string a = "";
			string b = "";
			int err_getimei = -1;
			try {
				if ((bool)((this.err_getimei > 0))) {
					b = localVars[1];
					a = localVars[0];
					if ((bool)((this.err_getimei == 1))) {
						this.err_getimei = 0;
						b = "";
						return b;
					}
				}
				err_getimei = 1;
				// Replaces any earlier _getdevice entry in htControls before creating a new device
				// object, so Add does not meet a duplicate key.
				htControls.Remove("_getdevice");
				_getdevice = new db2000GetInfoDevice.db2000GetInfoDevice.GetDevice();
				htControls.Add("_getdevice", _getdevice);
				if ((bool)(!CEnhancedObject.htShemotAzamim.Contains(_getdevice))) CEnhancedObject.htShemotAzamim.Add(_getdevice, "_getdevice");
				var_xinfo = _getdevice.info();
				// The device object is disposed once info() has returned, and the result array is
				// read after that.
				if ((bool)(!(_getdevice == null) && (_getdevice is System.IDisposable))) ((System.IDisposable)_getdevice).Dispose();
				// Takes element 4 of the info array. A null element becomes "" before _regex1
				// strips its matches.
				a = ((string[])var_xinfo)[4];
				b = a == null ? "" : a;
				b = _regex1.Replace(b, "");
				return b;
			}
			catch (System.Exception __ex) {
				if ((bool)((err_getimei > 0))) {
					lastError = __ex;
					this.err_getimei = err_getimei;
					localVars = new string[]{ a,
					b};
					return _getimei();
				}
				ShowError(__ex, "_getimei");
return "";
			}
		}
		/// <summary>
		/// Restores every options control from the saved settings, which discards unsaved edits,
		/// and closes the options form only at the end. If any setting fails to parse or convert,
		/// the exception goes to ShowError and the form stays open.
		/// </summary>
		private string _optionscancel_click() {
			try {
				_numtimeout.Value = (int)(Double.Parse(_readsettings("Req_timeout"), cul));
				_num2.Value = (int)(Double.Parse(_readsettings("font_size"), cul));
				_storecache.Checked = System.Convert.ToBoolean(_readsettings("save_quotes").ToLower(cul));
				_onlynew.Checked = System.Convert.ToBoolean(_readsettings("only_new").ToLower(cul));
				_chkproxy.Checked = System.Convert.ToBoolean(_readsettings("use_proxy").ToLower(cul));
				_txtproxyserver.Text = _readsettings("proxy_server");
				_nmproxyport.Value = (int)(Double.Parse(_readsettings("proxy_port"), cul));
				_txtproxylogin.Text = _readsettings("proxy_login");
				_txtproxypass.Text = _readsettings("proxy_pass");
				_chkcloseprompt.Checked = System.Convert.ToBoolean(_readsettings("close_prompt").ToLower(cul));
				_chkusedb.Checked = System.Convert.ToBoolean(_readsettings("use_db").ToLower(cul));
				_chkscrollbypage.Checked = System.Convert.ToBoolean(_readsettings("scroll_by_page").ToLower(cul));
				_optionsform.close();
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_optionscancel_click");
return "";
			}
		}
		/// <summary>
		/// Handles hardware keys: left and right, up and down, and key code 134, which toggles the
		/// info panel. While the info panel is shown, left, right and up cast ratings
		/// instead of navigating.
		/// </summary>
		private string _dzem_magicevent() {
			try {
				// The pressed key comes from the wParam of the message received by _dzem.
				Keys key = (Keys)_dzem.wParam;
				if (key == Keys.Left) {
				// Left and Right act only when more than one quote is loaded.
				if (_quoteslist.Count > 1) {
					if (!_infopanel.Visible) {
						_prevquote_click();
					}
					else {
						_rulez_click();
					}
				}
				}
				if (key == Keys.Up){
				// Up and Down send message 0x0115 to MainScreen, using wParam 0 or 1 normally and
				// 2 or 3 when scroll-by-page is checked. While the info panel is shown, Down does
				// nothing.
				if (!_infopanel.Visible) {
					if (!_chkscrollbypage.Checked) {
						_hw.SendMessageToControl(CEnhancedObject.GetControlStringOrRef("MainScreen"), 0x0115, 0, 0);
					}
					else {
						_hw.SendMessageToControl(CEnhancedObject.GetControlStringOrRef("MainScreen"), 0x0115, 2, 0);
					}
				}
				else {
					_bayan_click();
				}
				}
				if (key == Keys.Right){
				if (_quoteslist.Count > 1) {
					if (!_infopanel.Visible) {
						_nextquote_click();
					}
					else {
						_suxx_click();
					}
				}
				}
				if (key == Keys.Down){
				if (!_infopanel.Visible) {
					if (!_chkscrollbypage.Checked) {
						_hw.SendMessageToControl(CEnhancedObject.GetControlStringOrRef("MainScreen"), 0x0115, 1, 0);
					}
					else {
						_hw.SendMessageToControl(CEnhancedObject.GetControlStringOrRef("MainScreen"), 0x0115, 3, 0);
					}
				}
				}
				if (key == (Keys)134){
				// The visibility is read once first, so the two checks below cannot both run in
				// one key press. The panel toggles only when more than one quote is loaded.
				bool visibleState = _infopanel.Visible;
				if (!visibleState) {
				if (_quoteslist.Count > 1) {
					_infopanel.Visible = true;
				}
				}
				if (visibleState){
				if (_quoteslist.Count > 1) {
					_infopanel.Visible = false;
				}
				}
				}
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_dzem_magicevent");
return "";
			}
		}
		/// <summary>
		/// Selects entry 6 of _combobox1 and then downloads, so the download runs with that
		/// selection.
		/// </summary>
		private string _gobyrating_click() {
			try {
				_combobox1.SelectedIndex = 6;
				_download_click();
				return "";
			}
			catch (System.Exception __ex) {
				ShowError(__ex, "_gobyrating_click");
return "";
			}
		}
	}
}
