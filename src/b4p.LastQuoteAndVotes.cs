/*
 * Event handlers and helpers of b4p for a quote-reading form: a timer that animates dots on a
 * status label, a vote sender, a writer of default settings, small control handlers, clearing a
 * database table, and reloading the last viewed quote list. The current category is held in
 * var_choosen and the current position in var_counter, a number stored as text. Four lists,
 * _quoteslist, _datelist, _ratingslist and _numberslist, are read at that same position.
 * _loadlastquote fills these lists, while _changerating reads _numberslist and overwrites an entry
 * of _ratingslist, so the lists must be filled before a vote is sent. Each method returns an empty
 * string; errors go to ShowError, except failures inside _changerating after its first step.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using Dbasic.EnhancedControls;

namespace Dbasic
{
    public partial class b4p
    {
        /// <summary>
        /// Called on each tick to animate up to three trailing dots on _lblstate, so the label
        /// cycles through zero to three dots.
        /// </summary>
        private string _timer4_tick()
        {
            try
            {
                string olt;
                bool gop = false;
                // Takes the last three characters; a text shorter than three characters gives a
                // negative start, which throws and is reported by ShowError. Example: "Wait" ends
                // in "ait", so a dot is added; "Wait." and "Wait.." also get one; "Wait..." ends
                // in "...", so the dots are cut back to "Wait".
                olt = Other.SubString(_lblstate.Text, _lblstate.Text.Length-3,3);
                while (true) {
                  if (olt == "...")
                   {
                  _lblstate.Text = Other.SubString(_lblstate.Text, 0,_lblstate.Text.Length-3);

                   gop = true;
                  }
                  else if (olt == ".")
                  {
                        _lblstate.Text = _lblstate.Text + ".";

                       gop = true;
                   }
                  else if (olt == "..")
                  {
                        _lblstate.Text = _lblstate.Text + ".";

                       gop = true;
                   }
                  else if (olt == "")
                  {
                        olt = "0";

                      continue;
                  }
                  else
                  {
                        _lblstate.Text = _lblstate.Text + ".";

                       gop = true;
                   }
                // Each pass ends here; an empty olt is first turned into "0", which then falls
                // into the append branch.
                if (gop || olt != "") break;
                 olt = "0";
                }

                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_timer4_tick");
                return "";
            }
        }
        /// <summary>
        /// Sends a vote for the quote at position var_counter and marks it as accepted. A failure
        /// after setup makes the method call itself in resume mode, which closes _response and
        /// returns without showing the error.
        /// </summary>
        private string _changerating()
        {
            string response = "";
            string strRequest = "";
            int errpointer = 0;
            try{
               
            // Resume mode: err_changerating holds the step that failed and localVars holds the
            // saved locals, response first and strRequest second, in the order the catch block
            // stores them.
            if(err_changerating > 0) {
                strRequest = localVars[1];
                response = localVars[0];

            if(err_changerating == 1) {
                err_changerating = 0;

                _response.Close();
                return "";
               }
            }
            // From here on, an exception leads to the resume path instead of ShowError.
            errpointer = 1;
            bool done = false;
            string choosen = var_choosen;
            // The category decides the target address and the Referer. An unknown category makes
            // no change to var_url or var_crreferer; an empty one is turned into "0" once, and the
            // loop then stops.
            while (true) {
            if (choosen == "last")  {
 
                // The position is var_counter parsed with cul and cut to an int, with empty text
                // read as 0; for example var_counter "2" selects _numberslist[2], and a number
                // 4711 with var_act "x" gives a path ending in "/quote/4711/x".
                var_url = "http://bash.org.ru/quote/" + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString() + "/" + var_act;
            var_crreferer = "http://bash.org.ru/";
                done = true; }
            else if (choosen == "abyss" || choosen == "abysstop" || choosen == "abyssbest")  {
 
                var_url = "http://bash.org.ru/abyss/" + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString() + "/" + var_act;
            var_crreferer = "http://bash.org.ru/abyss";
 
                done = true; }
            else if (choosen == "random") {
 
                var_url = "http://bash.org.ru/quote/" + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString() + "/" + var_act;
            var_crreferer = "http://bash.org.ru/random";
 
                done = true; }
            else if (choosen == "best") {
 
                var_url = "http://bash.org.ru/quote/" + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString() + "/" + var_act;
            var_crreferer = "http://bash.org.ru/best";
 
                done = true; }
            else if (choosen == "byrating")  {
 
                var_url = "http://bash.org.ru/quote/" + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString() + "/" + var_act;
            var_crreferer = "http://bash.org.ru/byrating";

               done = true;
            }
          // Each pass ends here unless choosen was empty.
          if(done || choosen != "") break;  choosen = "0";
            }

            // The old entry is removed before the new request is added, so htControls always names
            // the newest object under "_request"; the same pattern is used below for _obj, _stream
            // and _response.
            htControls.Remove("_request");
            _request = new HTTP.WebRequest( var_url );
            htControls.Add("_request", _request);
            if(!CEnhancedObject.htShemotAzamim.Contains(_request)) CEnhancedObject.htShemotAzamim.Add(_request,"_request");

            // An empty var_tout gives a time-out of 0.
            _request.TimeOut = (int)((var_tout == "" ? 0 :Double.Parse(var_tout,cul)));
            _request.Method = "POST";
            _request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 5.1; ru; rv:1.9) Gecko/2008051206 Firefox/3.0";
            _request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            _request.Accept = "text/javascript, text/html, application/xml, text/xml, */*";
            _request.AddHeader( "X-Requested-With", "XMLHttpRequest" );

            htControls.Remove("_obj");
            // _obj is created after _request is registered in htControls, and htControls is passed
            // to FromLibrary before the Referer is set through _obj.
            _obj = new Door.Object(false);
            htControls.Add("_obj", _obj);
            if(!CEnhancedObject.htShemotAzamim.Contains(_obj)) CEnhancedObject.htShemotAzamim.Add(_obj,"_obj");
            _obj.FromLibrary("request", "req", htControls);

            _obj.SetProperty( "Referer", var_crreferer );

            // The body repeats the number and var_act as form fields, for example
            // "quote=4711&act=x". ContentLength is set from its character count before the body
            // stream is opened.
            strRequest = "quote=" + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString() + "&act=" + var_act;
            _request.ContentLength = strRequest.Length;
            htControls.Remove("_stream");
            // The body must be written to the request stream before GetResponse is called.
            _stream = new BinaryFile.BinaryFile( _request.GetStream(), true );
            htControls.Add("_stream", _stream);
            if(!CEnhancedObject.htShemotAzamim.Contains(_stream)) CEnhancedObject.htShemotAzamim.Add(_stream,"_stream");

            _stream.WriteBytes(_stream.StringToBytes( strRequest ));
                        
            htControls.Remove("_response");
            _response = new HTTP.WebResponse(1251);
            htControls.Add("_response", _response);
            if(!CEnhancedObject.htShemotAzamim.Contains(_response)) CEnhancedObject.htShemotAzamim.Add(_response,"_response");

            _response.Value = _request.GetResponse();
            response = _response.GetString();
            // Bold and emphasis tags are stripped from the reply text.
            response = response.Replace("<b>","");
            response = response.Replace("</b>","");
            response = response.Replace("<em>","");
            response = response.Replace("</em>","");
            // The rating at the current position is replaced with "OK!"; when the category is
            // random, best or byrating, _loadlastquote shows that entry as an accepted vote.
            _ratingslist.RemoveAt((int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul))));
            _ratingslist.Insert((int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul))),"OK!");
            _response.Close();
            _thread.FireThreadEvent();

            return "";
            }
            catch(Exception errret){
            // A failure before errpointer was set is shown through ShowError. Any later failure
            // stores the error in lastError, saves the locals and calls the method again in resume
            // mode.
            if(errpointer > 0) {
            lastError = errret;
            err_changerating = errpointer;
            localVars = new string[]{response,strRequest};
            return _changerating();
            }  
            else { 
            ShowError(errret, "_changerating");
            return "";
               }
            } //catch
        }

        
        /// <summary>
        /// Writes the default settings as key=value lines, one per line, to settings.dat in b4pdir.
        /// Any existing file is replaced, since append is false.
        /// </summary>
        private string _createsettings()
        {
            try
            {
                // The writer is kept in htStreams under "c1" while it is in use; if a write
                // throws, it stays there, and CloseProgram closes whatever is still open.
                htStreams.Add("c1",new CStreamWriter(Path.Combine(b4pdir , "settings.dat"), false, System.Text.Encoding.UTF8));
                ((StreamWriter)htStreams["c1"]).WriteLine( "Req_timeout=30" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "font_size=8" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "save_quotes=false" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "only_new=false" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "use_ie=true" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "use_proxy=false" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "proxy_server=" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "proxy_port=0" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "proxy_login=" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "proxy_pass=" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "close_prompt=true" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "use_db=false" );
                ((StreamWriter)htStreams["c1"]).WriteLine( "scroll_by_page=false" );
                // Closing and removing "c1" frees the key, so a later Add under "c1" can succeed.
                if(htStreams.Contains("c1")) { 
                 ((IStream)htStreams["c1"]).Close();
                  htStreams.Remove("c1");
                  System.GC.Collect();
                }
                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_createsettings");
                return "";
            }
        }

        /// <summary>
        /// Stores the check box state as the text "true" or "false", the same form that
        /// close_prompt uses in the settings file.
        /// </summary>
        private string _chkcloseprompt_click()
        {
            try
            {
                if (_chkcloseprompt.Checked)
                {
                    var_closeprmpt = "true";
                }
                else
                {
                    var_closeprmpt = "false";
                }
                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_chkcloseprompt_click");
                return "";
            }
        }

        /// <summary>
        /// Records which field has the focus by the fixed name "fAddEmail".
        /// </summary>
        private string _txtaddemail_gotfocus()
        {
            try
            {
                var_focus = "fAddEmail";
                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_txtaddemail_gotfocus");
                return "";
            }
        }

        /// <summary>
        /// While var_exitpressed compares equal to "false", closing the form is cancelled and
        /// ShowTodayScreen is called instead, so the program keeps running.
        /// </summary>
        private string _mainform_close()
        {
            try
            {
                if ((CompareEqual(var_exitpressed, "false")))
                {
                    _mainform.cancelClose = true;
                    _hw.ShowTodayScreen();
                }
                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_mainform_close");
                return "";
            }
        }

        /// <summary>
        /// Marks every key press on _number as handled, whatever var_key is; the text of _number is
        /// set from code, as in _loadlastquote.
        /// </summary>
        private string _number_keypress(string var_key)
        {
            try
            {
                _number.handled = true;
                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_number_keypress");
                return "";
            }
        }

        private string _options_click()
        {
            try
            {
                _optionsform.show();
                // Each clear button is enabled only when its file is present, and never disabled
                // here.
                bool var_fileexists = System.IO.File.Exists(Path.Combine(b4pdir , "cache.txt"));
                if (var_fileexists)
                {
                    _clearcache.Enabled = true;
                }
                var_fileexists = System.IO.File.Exists(Path.Combine(b4pdir , "numbers.dat"));
                if (var_fileexists)
                {
                    _clearonlynew.Enabled = true;
                }
                var_fileexists = System.IO.File.Exists(Path.Combine(b4pdir , "Quotes.sl3"));
                if (var_fileexists)
                {
                    _cleardb.Enabled = true;
                // var_dbopened is set to "true" only when Quotes.sl3 exists and _chkusedb is
                // checked, and it is never set back here.
                if (_chkusedb.Checked)
                {
                    var_dbopened = "true";
			    }
                }
            return "";
           }
            catch (Exception errret)
            {
                ShowError(errret, "_options_click");
                return "";
            }
        }

        private string _cleardatabase(string var_db)
        {
            try
            {
                // Deletes every row of the named table. The name is quoted as an SQL identifier
                // and each embedded double quote is doubled, so var_db a"b gives DELETE FROM
                // "a""b"; a null name is treated as an empty one.
                _command.CommandText = "DELETE FROM \"" + (var_db ?? "").Replace("\"", "\"\"") + "\"";
                _command.ExecuteNonQuery();
                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_cleardatabase");
                return "";
            }

        }

        private string _loadlastquote()
        {
            string query = "";
            try
            {
                // Only the literal is lowered; table names appended later keep their case.
                query = "SELECT * FROM LastQuote".ToLower(cul);
                _command.CommandText = query;
                _reader.Value = _command.ExecuteReader();
                // Column 1 of the first LastQuote row holds the category and column 2 the quote
                // index; these values also name the table read below. A new database has no row
                // yet: the reader is closed, so the command can be used again, and nothing is shown.
                if (!_reader.ReadNextRow()) { _reader.Close(); return ""; }
                // These casts throw when a column value is not a string, and the error goes to
                // ShowError.
                var_choosen = (string)_reader.GetValue(1);
                var_counter = (string)_reader.GetValue(2);
                _reader.Close();
                bool exitp = false;
                string var_rate = var_choosen;
                // A known category loads its lists, updates the display and sets exitp; an unknown
                // one ends after one pass with nothing loaded.
                while (true) {
                  if (var_rate == "last") 
                {

                 	// The table name is var_choosen itself, added without quoting: "abyss" gives
                 	// "select text from abyss".
                 	query = "SELECT Text FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                // Rows are appended to the existing list contents. Each of the four queries fills
                // one list, and the display code below reads all four lists at the same position.
                while (_reader.ReadNextRow()) {

                        _quoteslist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Date FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _datelist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Rating FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {
                        _ratingslist.Add(_reader.GetValue(0));

                }
                    _reader.Close();
                 	query = "SELECT Number FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {
                        _numberslist.Add(_reader.GetValue(0));
                  }
                    _reader.Close();
                _nextquote.Enabled = true;
                _prevquote.Enabled = true;
                _btninfo.Enabled = true;
                _suxx.Enabled = true;
                _rulez.Enabled = true;
                _bayan.Enabled = true;
                // The position comes from var_counter as in _changerating; a position past the end
                // of a list throws and is reported by ShowError.
                _rating.Text = _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprdate.Text = "Date: " + _datelist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprnumber.Text = "Number: " + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _number.Text = _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprrating.Text = "Rating: " + _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _mainscreen.Text = _quoteslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                        // Shows a one-based position and the total: var_counter "4" with 20 quotes
                        // gives "5\20".
                        _qcounter.Text = ((var_counter == "" ? 0 :Double.Parse(var_counter,cul)) +1).ToString(cul) + "\\".ToLower(cul) + _quoteslist.Count.ToString(cul);

                // Combo box positions follow the category order: last 0, abyss 1, abysstop 2,
                // abyssbest 3, random 4, best 5, byrating 6.
                _combobox1.SelectedIndex = 0;

                 exitp = true;
                 }
                else if (var_rate == "abyss" || var_rate == "abyssbest")   {
 
                 	query = "SELECT Text FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _quoteslist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Date FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _datelist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Rating FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {
                        _ratingslist.Add(_reader.GetValue(0));
                  }
                    _reader.Close();
                 	query = "SELECT Number FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _numberslist.Add(_reader.GetValue(0));
                  }
                    _reader.Close();

                _nextquote.Enabled = true;
                _prevquote.Enabled = true;
                _btninfo.Enabled = true;
                _suxx.Enabled = true;
                _rulez.Enabled = true;
                _bayan.Enabled = true;
                _rating.Text = _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprdate.Text = "Date: " + _datelist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprnumber.Text = "Number: " + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _number.Text = _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprrating.Text = "Rating: " + _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _mainscreen.Text = _quoteslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                        _qcounter.Text = ((var_counter == "" ? 0 :Double.Parse(var_counter,cul)) +1).ToString(cul) + "\\".ToLower(cul) + _quoteslist.Count.ToString(cul);
                // abyss and abyssbest share one branch; only the combo box position differs, 1 or
                // 3.
                _combobox1.SelectedIndex = var_rate == "abyssbest" ? 3 : 1;
                 exitp = true;
                 }
                else if (var_rate == "abysstop")   {
 
                 	query = "SELECT Text FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _quoteslist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Date FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _datelist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Rating FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {
                        _ratingslist.Add(_reader.GetValue(0));
                  }
                    _reader.Close();
                 	query = "SELECT Number FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {
                        _numberslist.Add(_reader.GetValue(0));
                }
                    _reader.Close();

                // For abysstop only navigation and info buttons are enabled; _suxx, _rulez and
                // _bayan keep their state.
                _nextquote.Enabled = true;
                _prevquote.Enabled = true;
                _btninfo.Enabled = true;
                _rating.Text = _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprdate.Text = "Date: " + _datelist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprnumber.Text = "Number: " + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _number.Text = _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprrating.Text = "Rating: " + _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _mainscreen.Text = _quoteslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                        _qcounter.Text = ((var_counter == "" ? 0 :Double.Parse(var_counter,cul)) +1).ToString(cul) + "\\".ToLower(cul) + _quoteslist.Count.ToString(cul);
                _combobox1.SelectedIndex = 2;
                 exitp = true;
                 }
                else if (var_rate == "random" || var_rate == "best" || var_rate == "byrating")  {
 
                 	query = "SELECT Text FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {
	            _quoteslist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Date FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _datelist.Add(_reader.GetValue(0));
                }
                    _reader.Close();
                 	query = "SELECT Rating FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _ratingslist.Add(_reader.GetValue(0));

                }
                    _reader.Close();
                 	query = "SELECT Number FROM ".ToLower(cul) + var_choosen;
                    _command.CommandText = query;
                    _reader.Value = _command.ExecuteReader();
                while (_reader.ReadNextRow()) {

                        _numberslist.Add(_reader.GetValue(0));
                  }
                    _reader.Close();
                _nextquote.Enabled = true;
                _prevquote.Enabled = true;
                _btninfo.Enabled = true;
                _suxx.Enabled = true;
                _rulez.Enabled = true;
                _bayan.Enabled = true;
                _rating.Text = _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprdate.Text = "Date: " + _datelist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _apprnumber.Text = "Number: " + _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                _number.Text = _numberslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                // Only this group of categories checks for "OK!", the mark that _changerating
                // leaves after a vote.
                if (_ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString() == "OK!")
                {
                    _apprrating.Text = "Rating: " + "(голос принят!)";
                }
                else
                {
                    _apprrating.Text = "Rating: " + _ratingslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                }
                _mainscreen.Text = _quoteslist[(int)((var_counter == "" ? 0 :Double.Parse(var_counter,cul)))].ToString();
                        _qcounter.Text = ((var_counter == "" ? 0 :Double.Parse(var_counter,cul)) +1).ToString(cul) + "\\".ToLower(cul) + _quoteslist.Count.ToString(cul);
                var_rate = var_choosen;
                 // Picks the combo box position for the three categories of this branch; the loop
                 // ends after one pass.
                 while (true) {
                  if (var_choosen == "random") {
                           _combobox1.SelectedIndex = 4;

                       break;
                    }
                  else if (var_choosen == "best") {
                           _combobox1.SelectedIndex = 5;

                       break;
                    }
                  else if (var_choosen == "byrating") {
                           _combobox1.SelectedIndex = 6;

                       break;
                    }
                  if(var_rate != "") break;  var_rate = "0";
                }
 
                exitp = true;
                 }
                // The outer loop stops after one pass unless var_rate was empty.
                if(exitp || var_rate != "") break; var_rate = "0";
                }
            return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_loadlastquote");
                return "";
            }
        }

        private string _clearonlynew_click()
        {
            try
            {
                // File.Delete throws no error when the file is already missing. The button is then
                // disabled; _options_click enables it again when numbers.dat exists.
                System.IO.File.Delete(Path.Combine(b4pdir , "numbers.dat") );
                _clearonlynew.Enabled = false;
                return "";
            }
            catch (Exception errret)
            {
                ShowError(errret, "_clearonlynew_click");
                return "";
            }
        }  

    }
}
