/*
 * Handles the reader's buttons and menus, a key=value settings file, HTTP fetch and post, quote
 * paging and a registration key check. Handlers catch exceptions and pass them to ShowError,
 * returning an empty string. Several methods recover from a failure in one pass: they record the
 * failed step in their own err_ field and lastError, save their locals in localVars and call
 * themselves. On that second call the method sees the flag, clears it and runs a fallback instead
 * of the normal body. _getresponse and _addquote leave the server's text in var_result and then
 * fire the thread event.
 */
namespace Dbasic
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Text;
	using System.Windows.Forms;
	using System.IO;
	using HTTP;
	using Dbasic.EnhancedControls;

	public partial class b4p
	{
		private string _goabyss_click() {
			try {
				// Selects entry 1 of _combobox1 before downloading, so _download_click works on
				// that entry; _goabysstop_click does the same with entry 2.
				_combobox1.SelectedIndex = 1;
				_download_click();
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_goabyss_click");
			}
			return "";
		}

		private string _btndownload_click() {
			try {
				_download_click();
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_btndownload_click");
			}
			return "";
		}

		/// <summary>
		/// Fetches var_url with GET and stores the body in var_result. On failure, var_result keeps
		/// its old value and the thread event is not fired.
		/// </summary>
		private string _getresponse() {
			int step = 0;
			try {
				// Recovery pass: a failure after step 1 sets err_getresponse to 1 and calls this
				// method again, which only clears the flag and closes the response.
				if (err_getresponse > 0) {
					if (err_getresponse == 1) {
						err_getresponse = 0;
						_response.Close();
						return "";
					}
				}

				step = 1;
				// The old object is removed before the new one is added under the same name, so
				// the Add call never meets an existing "_request" entry.
				htControls.Remove("_request");
				_request = new HTTP.WebRequest(var_url);
				htControls.Add("_request", _request);
				if (!CEnhancedObject.htShemotAzamim.Contains(_request)) CEnhancedObject.htShemotAzamim.Add(_request, "_request");
				_request.Method = "GET";
				// An empty timeout setting becomes 0; any other value is parsed as a number and
				// truncated to int, so "15000.7" gives 15000.
				_request.TimeOut = (int)(var_tout == "" ? 0.0 : double.Parse(var_tout, cul));
				_request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)";
				// Proxy settings are used only when use_proxy is the text "true". Login and
				// password are passed only when proxy authentication is also "true", and an empty
				// port becomes 0.
				if (CompareEqual(var_useproxy, "true")) {
					if (CompareEqual(var_proxyauth, "true")) {
						_request.SetProxy2(var_proxyserver, (int)(var_proxyport == "" ? 0.0 : double.Parse(var_proxyport, cul)), false, var_proxylogin, var_proxypass);
					}
					else {
						_request.SetProxy(var_proxyserver, (int)(var_proxyport == "" ? 0.0 : double.Parse(var_proxyport, cul)), false);
					}

				}

				htControls.Remove("_response");
				_response = new HTTP.WebResponse(1251);
				htControls.Add("_response", _response);
				if (!CEnhancedObject.htShemotAzamim.Contains(_response)) CEnhancedObject.htShemotAzamim.Add(_response, "_response");
				_response.Value = _request.GetResponse();
				var_result = _response.GetString();
				_response.Close();
				// Fired only after var_result is set, so code waiting on the event reads the new
				// text.
				_thread.FireThreadEvent();
				return "";
			}
			catch (Exception ex) {
				if (step > 0) {
					lastError = ex;
					err_getresponse = step;
					localVars = new string[0];
					return _getresponse();
				}

				ShowError(ex, "_getresponse");
			}
			return "";
		}

		/// <summary>
		/// Returns the value of the first line whose text before '=' equals var_value. Only the
		/// part between the first and second '=' is returned, so "a=b=c" gives "b" for key "a".
		/// </summary>
		private string _readsettings(string var_value) {
			string var_value1 = "";
			string var_value2 = "";
			string var_value3 = "";
			string var_value4 = "";
			string var_value5 = "";
			try {
				// The reader is kept in htStreams under "set" and must be closed and removed on
				// every exit path, so the next Add with that key does not clash.
				htStreams.Add("set", new CStreamReader(Path.Combine(b4pdir, ("settings.dat")), Encoding.UTF8));
				var_value1 = ((System.IO.StreamReader) htStreams["set"]).ReadLine();
				// A null from ReadLine is mapped to the "@eof@" sentinel, and the loop tests for
				// that text.
				var_value5 = ((var_value1 == null) ? "@eof@" : var_value1);
				while (!CompareEqual(var_value5, "@eof@")) {
					var_sett = var_value5.Split(("=").ToCharArray());
					var_value4 = ((string[]) var_sett)[0];
					// A match closes the file before returning, so _writesettings can reopen it
					// for writing.
					if ((CompareEqual(((var_value4 == null) ? "" : var_value4), var_value))) {
						if (htStreams.Contains("set")) {
							((IStream) htStreams["set"]).Close();
							htStreams.Remove("set");
							GC.Collect();
						}

						var_value3 = ((string[]) var_sett)[1];
						return ((var_value3 == null) ? "" : var_value3);
					}

					var_value2 = ((System.IO.StreamReader) htStreams["set"]).ReadLine();
					var_value5 = ((var_value2 == null) ? "@eof@" : var_value2);
					// A missing key counts as a damaged file. The code regenerates the file with
					// _createsettings, tells the user to restart and closes the program without a
					// prompt. It checks only after a non-matching line, so a match on the last
					// line is still found.
					if (CompareEqual(var_value5, "@eof@")) {
						if (htStreams.Contains("set")) {
							((IStream) htStreams["set"]).Close();
							htStreams.Remove("set");
							GC.Collect();
						}

						Cursor.Current = Cursors.WaitCursor;
						_createsettings();
						Cursor.Current = Cursors.Default;
						MessageBox.Show("Файл настроек поврежден, или не подходит для этой версии!\r\nПерезапустите программу!", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
						var_closeprmpt = "false";
						var_exitpressed = "true";
						if (mainForm != null) mainForm.Close(); else CloseProgram();
						return "";
					}
				}

				// Reached only when the file is empty, because the first ReadLine gave null. The
				// result is "" and the file is not regenerated.
				if (htStreams.Contains("set")) {
					((IStream) htStreams["set"]).Close();
					htStreams.Remove("set");
					GC.Collect();
				}

				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_readsettings");
			}
			return "";
		}

		private string _appexit_click() {
			try {
				// Set before the prompt, so later code can see that exit was asked for even while
				// the dialog is open.
				var_exitpressed = "true";
				if (CompareEqual(var_closeprmpt, "true")) {
					// Answering No leaves the program running even though var_exitpressed is
					// already set.
					if (MessageBox.Show("Выйти из программы?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
						if (mainForm != null) mainForm.Close(); else CloseProgram();
						return "";
					}

				}
				else {
					if (mainForm != null) mainForm.Close(); else CloseProgram();
					return "";
				}

				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_appexit_click");
			}
			return "";
		}

		/// <summary>
		/// Checks the stored key against the device IMEI and returns "true" or "false". It returns
		/// "" when the key ends in "01", after telling the user and closing the program. Callers
		/// compare the result with "true", so "" counts as unregistered.
		/// </summary>
		private string _test() {
			string var_value1 = "";
			string var_value2 = "";
			string var_value3 = "";
			string var_value4 = "";
			string var_value5 = "";
			int step = 0;
			try {
				// Recovery pass: the saved locals are restored, and a failure at step 1 (for
				// example a key too short for the SubString calls) makes the method return
				// "false".
				if (err_test > 0) {
					var_value5 = localVars[4];
					var_value4 = localVars[3];
					var_value3 = localVars[2];
					var_value2 = localVars[1];
					var_value1 = localVars[0];
					if (err_test == 1) {
						err_test = 0;
						return "false";
					}
				}

				step = 1;
				var_value1 = _getkey();
				var_value5 = this.Other.SubString(var_value1, (int)(var_value1.Length - 2.0), 2);
				if ((CompareEqual(var_value5, "01"))) {
					MessageBox.Show("Вы используте нелегальную версию программы, ценой в 30 рублей, на коммуникаторе, ценой в десятки тысяч рублей. Нам кажется вы - идиот.", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					var_closeprmpt = "false";
					var_exitpressed = "true";
					if (mainForm != null) mainForm.Close(); else CloseProgram();
					return "";
				}

				// The key is cut into parts: its first two and last two characters are dropped.
				// The last three characters of the middle part are moved to the front, so
				// "1234567" becomes "5671234".
				var_value3 = this.Other.SubString(var_value1, 2, (int)(var_value1.Length - 4.0));
				var_value2 = this.Other.SubString(var_value3, (int)(var_value3.Length - 3.0), 3) + this.Other.SubString(var_value3, 0, (int)(var_value3.Length - 3.0));
				// The rearranged number is divided by the key's last two digits. The floor of the
				// result must equal the 7 IMEI characters starting at index 8 for the key to pass.
				var_value4 = ((var_value2 == "" ? 0.0 : double.Parse(var_value2, cul)) / (var_value5 == "" ? 0.0 : double.Parse(var_value5, cul))).ToString(cul);
				if ((Math.Floor(double.Parse(this.Other.SubString(_getimei(), 8, 7), cul)).ToString(cul) == Math.Floor((var_value4 == "" ? 0.0 : double.Parse(var_value4, cul))).ToString(cul))) {
					return "true";
				}

				return "false";
			}
			catch (Exception ex) {
				if (step > 0) {
					lastError = ex;
					err_test = step;
					localVars = new string[5];
					localVars[0] = var_value1;
					localVars[1] = var_value2;
					localVars[2] = var_value3;
					localVars[3] = var_value4;
					localVars[4] = var_value5;
					return _test();
				}

				ShowError(ex, "_test");
			}
			return "";
		}

		private string _hw_sipchanged() {
			try {
				// Each change of the input panel moves both panels by half its height, up when it
				// opens and down when it closes. The two branches undo each other only if the
				// events alternate.
				if (_hw.SIPEnabled) {
					_findpanel.Top = (int)(_findpanel.Top - (_hw.SIPHeight / 2.0));
					_pagepanel.Top = (int)(_pagepanel.Top - (_hw.SIPHeight / 2.0));
				}
				else {
					_findpanel.Top = (int)(_findpanel.Top + (_hw.SIPHeight / 2.0));
					_pagepanel.Top = (int)(_pagepanel.Top + (_hw.SIPHeight / 2.0));
				}

				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_hw_sipchanged");
			}
			return "";
		}

		private string _nextquote_click() {
			try {
				// The index is kept as text and parsed at each use. Going forward past the end
				// wraps it to 0: with 5 quotes, "4" becomes "5", which equals the count, so it
				// becomes "0".
				var_counter = ((var_counter == "" ? 0.0 : double.Parse(var_counter, cul)) + 1.0).ToString(cul);
				if ((CompareEqual(var_counter, _quoteslist.Count.ToString(cul)))) {
					var_counter = "0";
				}

				// All lists are read at the same index, so _quoteslist, _ratingslist, _datelist
				// and _numberslist must be kept the same length. With an empty list the index is
				// out of range and the error goes to ShowError.
				_mainscreen.Text = _quoteslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_rating.Text = _ratingslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_apprdate.Text = "Date: " + _datelist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_apprnumber.Text = "Number: " + _numberslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_number.Text = _numberslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_apprrating.Text = "Rating: " + _ratingslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				// Shows a 1-based position, so index 0 of 5 reads "1\5".
				_qcounter.Text = (((var_counter == "" ? 0.0 : double.Parse(var_counter, cul)) + 1.0).ToString(cul) + "\\" + _quoteslist.Count.ToString(cul));
				// When the database option is on, a worker thread is started to save the position;
				// the method returns the new index.
				if (_chkusedb.Checked) {
					_thread.Start("UpdateLastQuote");
				}

				return var_counter;
			}
			catch (Exception ex) {
				ShowError(ex, "_nextquote_click");
			}
			return "";
		}

		/// <summary>
		/// Replaces the first line that starts with var_variable with "var_variable=var_value" and
		/// rewrites the whole file. A name that is the start of another key's name would also match
		/// that key's line. If no line matches, the file is written back unchanged, so a new key is
		/// never added. If the file is missing, nothing is written.
		/// </summary>
		private string _writesettings(string var_variable, string var_value) {
			string var_value1 = "";
			string var_value2 = "";
			string var_value3 = "";
			string var_value4 = "";
			try {
				_settingslist.Clear();
				bool var_value5 = System.IO.File.Exists(Path.Combine(b4pdir, ("settings.dat")));
				if (var_value5) {
					htStreams.Add("set", new CStreamReader(Path.Combine(b4pdir, ("settings.dat")), Encoding.UTF8));
					var_value2 = ((System.IO.StreamReader) htStreams["set"]).ReadLine();
					var_value4 = ((var_value2 == null) ? "@eof@" : var_value2);
					while (!CompareEqual(var_value4, "@eof@")) {
						_settingslist.Add(var_value4);
						var_value1 = ((System.IO.StreamReader) htStreams["set"]).ReadLine();
						var_value4 = ((var_value1 == null) ? "@eof@" : var_value1);
					}

					if (htStreams.Contains("set")) {
						((IStream) htStreams["set"]).Close();
						htStreams.Remove("set");
						GC.Collect();
					}

					var_value3 = "0";
					// Each loop keeps its index both as a double, which the condition checks, and
					// as text in var_value3, which the body parses. Both are stepped together.
					double var_value7 = (_settingslist.Count - 1.0);
					double var_value8 = double.Parse(var_value3, cul);
					while (var_value8 <= var_value7) {
						if ((CompareEqual(var_variable, (this.Other.SubString(_settingslist[(int)(var_value3 == "" ? 0.0 : double.Parse(var_value3, cul))].ToString(), 0, var_variable.Length))))) {
							_settingslist.RemoveAt((int)(var_value3 == "" ? 0.0 : double.Parse(var_value3, cul)));
							_settingslist.Insert((int)(var_value3 == "" ? 0.0 : double.Parse(var_value3, cul)), (var_variable + "=" + var_value));
							// Only the first match is replaced.
							break;
						}

						var_value3 = (var_value8 = var_value8 + 1.0).ToString(cul);
					}

					// The writer is opened with append set to false, so the file is truncated and
					// rebuilt from _settingslist in its original order.
					htStreams.Add("c1", new CStreamWriter(Path.Combine(b4pdir, ("settings.dat")), false, Encoding.UTF8));
					var_value3 = "0";
					double var_value9 = (_settingslist.Count - 1.0);
					double var_value10 = double.Parse(var_value3, cul);
					while (var_value10 <= var_value9) {
						((System.IO.StreamWriter) htStreams["c1"]).WriteLine(_settingslist[(int)(var_value3 == "" ? 0.0 : double.Parse(var_value3, cul))].ToString());
						var_value3 = (var_value10 = var_value10 + 1.0).ToString(cul);
					}

					if (htStreams.Contains("c1")) {
						((IStream) htStreams["c1"]).Close();
						htStreams.Remove("c1");
						GC.Collect();
					}

				}

				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_writesettings");
			}
			return "";
		}

		private string _btninfo_click() {
			try {
				_infopanel.Visible = !_infopanel.Visible;
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_btninfo_click");
			}
			return "";
		}

		/// <summary>
		/// Going back before the start wraps to the last quote: with 5 quotes, "0" becomes "-1" and
		/// then "4".
		/// </summary>
		private string _prevquote_click() {
			try {
				var_counter = ((var_counter == "" ? 0.0 : double.Parse(var_counter, cul)) - 1.0).ToString(cul);
				if ((CompareEqual(var_counter, (-1.0).ToString(cul)))) {
					var_counter = (_quoteslist.Count - 1.0).ToString(cul);
				}

				_mainscreen.Text = _quoteslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_rating.Text = _ratingslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_apprdate.Text = "Date: " + _datelist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_apprnumber.Text = "Number: " + _numberslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_number.Text = _numberslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_apprrating.Text = "Rating: " + _ratingslist[(int)(var_counter == "" ? 0.0 : double.Parse(var_counter, cul))].ToString();
				_qcounter.Text = (((var_counter == "" ? 0.0 : double.Parse(var_counter, cul)) + 1.0).ToString(cul) + "\\" + _quoteslist.Count.ToString(cul));
				if (_chkusedb.Checked) {
					_thread.Start("UpdateLastQuote");
				}

				return var_counter;
			}
			catch (Exception ex) {
				ShowError(ex, "_prevquote_click");
			}
			return "";
		}

		/// <summary>
		/// Each _writesettings call reads and rewrites the whole file, so the settings are saved
		/// one after another. Boolean settings are stored in lower case so they compare equal to
		/// "true" where they are read.
		/// </summary>
		private string _optionsok_click() {
			try {
				_writesettings("Req_timeout", _numtimeout.Value.ToString(cul));
				_writesettings("font_size", _num2.Value.ToString(cul));
				_writesettings("save_quotes", _storecache.Checked.ToString(cul).ToLower(cul));
				_writesettings("only_new", _onlynew.Checked.ToString(cul).ToLower(cul));
				_writesettings("use_proxy", _chkproxy.Checked.ToString(cul).ToLower(cul));
				_writesettings("proxy_server", _txtproxyserver.Text);
				_writesettings("proxy_port", _nmproxyport.Value.ToString(cul));
				_writesettings("proxy_login", _txtproxylogin.Text);
				_writesettings("proxy_pass", _txtproxypass.Text);
				_writesettings("close_prompt", _chkcloseprompt.Checked.ToString(cul).ToLower(cul));
				_writesettings("scroll_by_page", _chkscrollbypage.Checked.ToString(cul).ToLower(cul));
				// use_db is written only when it differs from the stored value. In that case the
				// program asks for a restart and closes without applying the new font size.
				if (_readsettings("use_db") != _chkusedb.Checked.ToString(cul).ToLower(cul)) {
					_writesettings("use_db", _chkusedb.Checked.ToString(cul).ToLower(cul));
					MessageBox.Show("Пожалуйста, перезапустите программу чтобы изменения вступили в силу", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					var_closeprmpt = "false";
					var_exitpressed = "true";
					if (mainForm != null) mainForm.Close(); else CloseProgram();
					return "";
				}

				// The font size is applied only on this path, after the options form is closed.
				_optionsform.close();
				_mainscreen.Font = new System.Drawing.Font(_mainscreen.Font.Name, (float)_num2.Value, _mainscreen.Font.Style);
				_mainscreen.Refresh();
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_optionsok_click");
			}
			return "";
		}

		private string _btnreg_click() {
			try {
				// Stores the typed key in the registry before _test reads it back. Both outcomes
				// close the program without a prompt: a valid key asks for a restart, and an
				// invalid one reports the bad code.
				_reg.CreateSubKey("", "Software\\RenraLor\\BashReader");
				_reg.SetStringValue("Software\\RenraLor\\BashReader", "Key", _txtreg.Text);
				if ((CompareEqual(_test(), "true"))) {
					MessageBox.Show("Спасибо за регистрацию!\r\nПожалуйста, перезапустите программу", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					var_closeprmpt = "false";
					var_exitpressed = "true";
					if (mainForm != null) mainForm.Close(); else CloseProgram();
					return "";
				}

				MessageBox.Show("Код не верный!\r\nПрограмма будет закрыта!", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				var_closeprmpt = "false";
				var_exitpressed = "true";
				if (mainForm != null) mainForm.Close(); else CloseProgram();
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_btnreg_click");
			}
			return "";
		}

		private string _qcounter_keypress(string var_key) {
			try {
				// Every key press on the counter is marked as handled, so its text cannot be typed
				// into.
				_qcounter.handled = true;
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_qcounter_keypress");
			}
			return "";
		}

		private string _maaddcancel_click() {
			try {
				_formadd.close();
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_maaddcancel_click");
			}
			return "";
		}

		private string _goabysstop_click() {
			try {
				_combobox1.SelectedIndex = 2;
				_download_click();
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_goabysstop_click");
			}
			return "";
		}

		/// <summary>
		/// Posts the quote as form data, with the response ending up in var_result. On failure the
		/// retry path closes the response, the thread event is not fired, and the error goes on to
		/// the caller, which tells the user.
		/// </summary>
		private string _addquote() {
			string var_value = "";
			int step = 0;
			try {
				if (err_addquote > 0) {
					var_value = localVars[0];
					if (err_addquote == 1) {
						err_addquote = 0;
						_response.Close();
						return "";
					}
				}

				step = 1;
				htControls.Remove("_request");
				// The previous "_request" entry is replaced as in _getresponse, so the same object
				// name is reused for the post.
				_request = new HTTP.WebRequest("http://bash.org.ru/add");
				htControls.Add("_request", _request);
				if (!CEnhancedObject.htShemotAzamim.Contains(_request)) CEnhancedObject.htShemotAzamim.Add(_request, "_request");
				_request.TimeOut = (int)(var_tout == "" ? 0.0 : double.Parse(var_tout, cul));
				_request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; ru; rv:1.9) Gecko/2008051206 Firefox/3.0";
				_request.Method = "POST";
				_request.ContentType = "application/x-www-form-urlencoded";
				_request.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
				htControls.Remove("_obj");
				_obj = new Door.Object(false);
				htControls.Add("_obj", _obj);
				if (!CEnhancedObject.htShemotAzamim.Contains(_obj)) CEnhancedObject.htShemotAzamim.Add(_obj, "_obj");
				_obj.FromLibrary("Request", "req", htControls);
				_obj.SetProperty("Referer", "http://bash.org.ru/add");
				// The e-mail is URL-encoded, and the quote text goes through _encode, whose result
				// is cleared after use, as a search does, so the next text does not follow it.
				var_value = "email=" + System.Web.HttpUtility.UrlEncode(_txtaddemail.Text) + "&text=" + _encode(_txtaddquote.Text);
				var_texttofind = "";
				// ContentLength is the character count of the form string. It equals the bytes
				// written only while StringToBytes yields one byte per character.
				_request.ContentLength = var_value.Length;
				htControls.Remove("_stream");
				_stream = new BinaryFile.BinaryFile(_request.GetStream(), true);
				htControls.Add("_stream", _stream);
				if (!CEnhancedObject.htShemotAzamim.Contains(_stream)) CEnhancedObject.htShemotAzamim.Add(_stream, "_stream");
				_stream.WriteBytes(_stream.StringToBytes(var_value));
				htControls.Remove("_response");
				_response = new HTTP.WebResponse(1251);
				htControls.Add("_response", _response);
				if (!CEnhancedObject.htShemotAzamim.Contains(_response)) CEnhancedObject.htShemotAzamim.Add(_response, "_response");
				_response.Value = _request.GetResponse();
				var_result = _response.GetString();
				_response.Close();
				_thread.FireThreadEvent();
				return "";
			}
			catch (Exception ex) {
				if (step > 0) {
					lastError = ex;
					err_addquote = step;
					localVars = new string[1];
					localVars[0] = var_value;
					_addquote();
					throw;
				}

				ShowError(ex, "_addquote");
			}
			return "";
		}

		/// <summary>
		/// Shows a pending rating and leaves var_act and var_rate set for the ChangeRating thread,
		/// which runs after this method returns.
		/// </summary>
		private string _bayan_click() {
			try {
				_apprrating.Text = "Rating: обновление...";
				var_act = "bayan";
				var_rate = "true";
				_thread.Start("ChangeRating");
				return "";
			}
			catch (Exception ex) {
				ShowError(ex, "_bayan_click");
			}
			return "";
		}

		/// <summary>
		/// Stops the worker thread, hides _panel12 and enables the download button again. If Abort
		/// throws, the recovery pass returns at once and the panel stays visible.
		/// </summary>
		private string _button28_click() {
			int step = 0;
			try {
				if (err_button28_click > 0) {
					if (err_button28_click == 1) {
						err_button28_click = 0;
						return "";
					}
				}

				step = 1;
				_thread.Abort();
				_panel12.Visible = false;
				_btndownload.Enabled = true;
				return "";
			}
			catch (Exception ex) {
				if (step > 0) {
					lastError = ex;
					err_button28_click = step;
					localVars = new string[0];
					return _button28_click();
				}

				ShowError(ex, "_button28_click");
			}
			return "";
		}

		private string _mnaddquote_click() {
			int step = 0;
			try {
				if (err_mnaddquote_click > 0) {
					if (err_mnaddquote_click == 1) {
						err_mnaddquote_click = 0;
						Cursor.Current = Cursors.Default;
						MessageBox.Show("Возникла ошибка при добавлении цитаты.\r\nПопробуйте добавить еще раз.", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
						return "";
					}
				}

				step = 1;
				// Empty text only shows a prompt. Otherwise the user must confirm before
				// var_choosen is set to "add" and the post is sent.
				if ((_txtaddquote.Text.Length > 0.0)) {
					if (MessageBox.Show("Добавить цитату?", "Подтверждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
						var_choosen = "add";
						Cursor.Current = Cursors.WaitCursor;
						// _addquote rethrows on failure, so control jumps to the catch below. The
						// recovery pass then restores the normal cursor and tells the user to try
						// again.
						_addquote();
						Cursor.Current = Cursors.Default;
					}

				}
				else {
					MessageBox.Show("Напишите цитату!", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				}

				return "";
			}
			catch (Exception ex) {
				if (step > 0) {
					lastError = ex;
					err_mnaddquote_click = step;
					localVars = new string[0];
					return _mnaddquote_click();
				}

				ShowError(ex, "_mnaddquote_click");
			}
			return "";
		}
	}

}
