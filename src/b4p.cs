/*
 * Starts a forms program and provides the runtime support its handlers share. The constructor
 * fixes the invariant culture, default date and time formats and the program directory, then runs
 * initialize, _globals and _app_start in that order and enters the message loop only if shownForm
 * was set. Controls and streams are kept in name-keyed hashtables that are read by runtime event
 * wiring, error reporting and shutdown. Each handler returns "" and passes a caught exception to
 * ShowError, which pauses running timers while it asks whether to continue. _updatelastquote
 * instead records a failure in lastError, stores its SQL in localVars and calls itself so the
 * failure ends quietly.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using Registry;
using System.Text.RegularExpressions;
using dzEventsMagic;
using FormLib;
using ScrollBar;
using db2000GetInfoDevice;
using TabControl;
using B4PSQL;

using Dbasic.EnhancedControls;
using Brush = System.Drawing.Brush;
using Image = System.Drawing.Image;

namespace Dbasic
{
    public partial class b4p
    {
        public System.Collections.CaseInsensitiveComparer caseNotCompare;
        public System.Collections.Comparer caseCompare;
        public CCompareNumbers numbersCompare;
        private Other Other;
        
        public global::Dbasic.EnhancedControls.CEnhancedForm mainForm = null;
        public global::Dbasic.EnhancedControls.CEnhancedForm shownForm = null;
        public global::System.Drawing.Color transColor = global::System.Drawing.Color.Violet;
        public global::System.Drawing.SolidBrush foreBrush = new global::System.Drawing.SolidBrush(global::System.Drawing.Color.Violet);
        public global::Dbasic.EnhancedControls.CEnhancedObject CEnhancedObject = null;

        public string dateFormat;
        public string timeFormat;
        public string b4pdir;
        private string[] var_args;
        private string cPPC;

        public bool quitFlag = false;
        /// <summary>
        /// Holds controls by name. AddRuntimeEvent, ShowError and CloseProgram all walk or index
        /// this table, so a control that is not added here gets no runtime events, is not paused
        /// during an error and is not disposed at shutdown.
        /// </summary>
        public System.Collections.Hashtable htSubs = new global::System.Collections.Hashtable();
        public System.Collections.Hashtable htControls = new global::System.Collections.Hashtable();
        public global::System.Text.ASCIIEncoding ae = new global::System.Text.ASCIIEncoding();
        public string sender = "";
        public global::System.Threading.Thread tdRunning;
        /// <summary>
        /// Set by _updatelastquote when its database write fails. That failure is kept here and no
        /// dialog is shown.
        /// </summary>
        public global::System.Exception lastError;
        /// <summary>
        /// Every value must implement IStream, because CloseProgram casts each entry to IStream
        /// without a check before closing it.
        /// </summary>
        public System.Collections.Hashtable htStreams = new global::System.Collections.Hashtable();
        public static System.Globalization.CultureInfo cul;
        /// <summary>
        /// Carries a method's local values into its own re-entry after a failure. _updatelastquote
        /// stores its SQL text here as element 0 and reads it back when err_updatelastquote is set.
        /// </summary>
        private string[] localVars = null;
        private global::System.Random rnd = new global::System.Random();

        public b4p(string[] args)
        {
            try
            {
                var_args = args;
                // Static invariant culture used when numeric strings are parsed, as in
                // _updatelastquote. This way "1.5" means the same value whatever regional settings
                // the device has.
                cul = System.Globalization.CultureInfo.InvariantCulture;
                CEnhancedObject = new CEnhancedObject(this);
                this.Other = new Other(this);
                dateFormat = "MM/dd/yyyy";
                timeFormat = "HH:mm";
                // Records the thread that builds the object. This is also the thread that later
                // runs Application.Run, so it is the UI thread.
                tdRunning = System.Threading.Thread.CurrentThread;
                // CodeBase is a URI-style path, so GetDirectoryName returns it with a "file:\"
                // prefix on Windows and a "file:" prefix before the leading "/" on Mono.
                b4pdir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                cPPC = "true";
                // The prefix is removed to leave a plain directory. cPPC becomes "false" only
                // when the prefix is present and the platform is not Windows CE.
                if (b4pdir.StartsWith("file:"))
                {
                    // Removes six characters for a "file:\" prefix and five for "file:". For
                    // example, "file:\C:\App" becomes "C:\App" and "file:/home/app" becomes
                    // "/home/app".
                    b4pdir = b4pdir.Remove(0, b4pdir.StartsWith("file:\\") ? 6 : 5);
                    if (Environment.OSVersion.Platform != System.PlatformID.WinCE)
                        cPPC = "false";
                }

                // The order matters. _globals sets variable defaults before _app_start runs. If
                // _app_start leaves shownForm null, the constructor returns without a message loop
                // and Main ends.
                initialize();
                _globals();
                _app_start();
                if (shownForm != null)
                    System.Windows.Forms.Application.Run(shownForm);
            }
            catch (System.Exception exception)
            {
                // Catches any exception from startup or from the message loop and shows it here
                // instead of going through ShowError. The constructor then returns and the program
                // ends.
                MessageBox.Show("Error loading program.\n" + exception.Message, "Basic4ppc", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }
        }
        /// <summary>
        /// Entry point. All work is done in the constructor, and the new instance is not kept.
        /// </summary>
        private static void Main(string[] args)
		{
            new b4p(args);
        }
        /// <summary>
        /// Controls that implement IEnhancedControl register the event themselves. Any other value
        /// goes to CEnhancedObject together with its name. An unknown name gives null from the
        /// Hashtable, fails the type test and also takes the CEnhancedObject path.
        /// </summary>
        private void AddRuntimeEvent(string name, string eventName, string subName) 
		{ 
			if (htControls[name] is IEnhancedControl)
				((IEnhancedControl)htControls[name]).AddRunTimeEvent(eventName, subName); 
			else 
				CEnhancedObject.AddRunTimeEvent(htControls[name], name, eventName, subName);
		}
        #region Utility Functions
        /// <summary>
        /// Compares two values held as strings and treats the empty string and "0" as equal. ("",
        /// "0") and ("0", "") give true, while ("0", "00") and ("", "false") give false because
        /// everything else is an exact ordinal comparison.
        /// </summary>
        public bool CompareEqual(string lSide, string rSide)
        {
            if ((lSide == "" && rSide == "0") || (lSide == "0" && rSide == ""))
                return true;
            return lSide == rSide;
        }
        /// <summary>
        /// Returns true when the program is quitting and false when the user chose to continue.
        /// Once quitFlag is set, later errors return true at once without a dialog, so a failure
        /// during shutdown does not raise more prompts.
        /// </summary>
        public bool ShowError(System.Exception ex, string subName)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            if (quitFlag == true)
                return true;

            // Only timers that were enabled are collected. Re-enabling just this list leaves
            // timers that were already stopped still stopped.
            System.Collections.ArrayList arrTimers = new System.Collections.ArrayList();
            foreach (System.Collections.DictionaryEntry item in htControls)
            {
                object objControl = item.Value;
                // The modal message box still pumps messages, so a timer left running could fire
                // its handler and fail again while the question is open. Disabling timers first
                // prevents that.
                if (objControl is System.Windows.Forms.Timer && ((System.Windows.Forms.Timer)objControl).Enabled)
                {
                    ((System.Windows.Forms.Timer)objControl).Enabled = false;
                    arrTimers.Add(objControl);
                }
            }

            if(MessageBox.Show("An error occurred on sub " + subName + ".\r\n\r\n" + ex.Message + "\r\nContinue?", "Basic4ppc", MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.No) 
            {
                // Setting the flag before closing mainForm makes errors raised during the close
                // return silently. The paused timers are not restarted on this path.
                quitFlag = true;
                if(mainForm != null)
                    mainForm.Close();

                return true;
            }
            else 
            {
                foreach (System.Windows.Forms.Timer timer in arrTimers)
                    timer.Enabled = true;
                return false;
            }
        }
        /// <summary>
        /// Shuts down runtime state in a fixed order. It sets quitFlag so ShowError stays silent,
        /// clears the shownForm reference, empties the CEnhancedObject table, closes every stream
        /// and then handles controls.
        /// </summary>
        public void CloseProgram()
        {
            quitFlag = true;
            shownForm = null;

            if (CEnhancedObject.htShemotAzamim != null)
                CEnhancedObject.htShemotAzamim.Clear();

            foreach (System.Collections.DictionaryEntry item in htStreams)
                ((IStream)item.Value).Close();
            htStreams.Clear();

            foreach (System.Collections.DictionaryEntry item in htControls)
            {
                object objControl = item.Value;

                // Closes secondary forms but not mainForm, and stops timers. Dispose is then tried
                // on every IDisposable value, including forms just closed.
                if (objControl is CEnhancedForm && objControl != mainForm)
                    ((CEnhancedForm)objControl).Close();
                else if (objControl is System.Windows.Forms.Timer)
                {
                    ((System.Windows.Forms.Timer)objControl).Enabled = false;
                }

                // An exception from Dispose is ignored so that one failing control does not stop
                // cleanup of the remaining entries.
                try
                {
                    if (objControl != null && objControl is System.IDisposable)
                        ((System.IDisposable)objControl).Dispose();
                }
                catch 
                {
                }

            }

            // Emptying the table drops the name references to the disposed controls, and the
            // forced collection then reclaims them.
            htControls.Clear();
            System.GC.Collect();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        #endregion
        #region User Defined Types

		private B4PSQL.DataReader _reader=null;

        #endregion

        #region Variables
        /// <summary>
        /// Declared as object because _globals assigns arrays of different element types: empty
        /// string arrays, an empty byte array for var_buff and a six-element string array for
        /// var_xinfo.
        /// </summary>
        private object var_rus = null;
        private object var_hex = null;
        private object var_sett = null;
        private object var_buff = null;
        private object var_buffer = null;
        private object var_controls = null;
        private object var_xinfo = null;
        #endregion
        #region Forms

        private global::Dbasic.EnhancedControls.CEnhancedForm _formadd=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label57=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _txtaddemail=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _txtaddquote=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _panel18=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _mnaddquote=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _maaddcancel=null;
        private global::Dbasic.EnhancedControls.CEnhancedForm _optionsform=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _aboutpanel=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _txtreg=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btnreg=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btnkeycopy=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _lbluser=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label52=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label51=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label48=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label49=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label50=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label54=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label53=null;
        private global::Dbasic.EnhancedControls.CEnhancedImage _image5=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _panelconnection=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _txtproxypass=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _txtproxylogin=null;
        private global::Dbasic.EnhancedControls.CEnhancedNumUpDown _nmproxyport=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label35=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label34=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label33=null;
        private global::Dbasic.EnhancedControls.CEnhancedCheckBox _chkproxy=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label32=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _txtproxyserver=null;
        private global::Dbasic.EnhancedControls.CEnhancedNumUpDown _numtimeout=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label18=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _panelgeneral=null;
        private global::Dbasic.EnhancedControls.CEnhancedCheckBox _chkscrollbypage=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label55=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _cleardb=null;
        private global::Dbasic.EnhancedControls.CEnhancedCheckBox _chkusedb=null;
        private global::Dbasic.EnhancedControls.CEnhancedNumUpDown _num2=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _clearcache=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _clearonlynew=null;
        private global::Dbasic.EnhancedControls.CEnhancedCheckBox _chkcloseprompt=null;
        private global::Dbasic.EnhancedControls.CEnhancedCheckBox _storecache=null;
        private global::Dbasic.EnhancedControls.CEnhancedCheckBox _onlynew=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _fontsize=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _optionsok=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _optionscancel=null;
        private global::Dbasic.EnhancedControls.CEnhancedForm _mainform=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _mainscreen=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btnpage=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _nextquote=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _prevquote=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btninfo=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _infopanel=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _number=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _lblstate=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _rating=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btndownload=null;
        private global::Dbasic.EnhancedControls.CEnhancedTimer _timer4=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _panel12=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _qcounter=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _findpanel=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btncancelfind=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btnfind=null;
        private global::Dbasic.EnhancedControls.CEnhancedTextBox _txtfind=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _apprrating=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _suxx=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _bayan=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _rulez=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _apprdate=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _apprnumber=null;
        private global::Dbasic.EnhancedControls.CEnhancedCombo _combobox1=null;
        private global::Dbasic.EnhancedControls.CEnhancedPanel _pagepanel=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _label56=null;
        private global::Dbasic.EnhancedControls.CEnhancedLabel _pagecounter=null;
        private global::Dbasic.EnhancedControls.CEnhancedNumUpDown _choosepage=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _button28=null;
        private global::Dbasic.EnhancedControls.CEnhancedButton _btnchoosepage=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _act=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _download=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _gotoo=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _golast=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _goabyss=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _goabysstop=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _goabyssbest=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _gorandom=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _gobest=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _gobyrating=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _find=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _abyssfind=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _apprfind=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _abyssbestfind=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _mnadd=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _options=null;
        private global::Dbasic.EnhancedControls.CEnhancedMenu _appexit=null;
        private global::B4PSQL.Connection _connect=null;
        private global::FormLib.FormLib _flb=null;
        private global::dzEventsMagic.dzEventsMagic _dzem=null;
        private global::Regex.Regex _regex1=null;
        private global::Registry.Registry _reg=null;
        private global::HTTP.WebResponse _response=null;
        private System.Collections.ArrayList _settingslist=null;
        private global::BinaryFile.BinaryFile _stream=null;
        private global::db2000GetInfoDevice.db2000GetInfoDevice.GetDevice _getdevice=null;
        private global::HTTP.WebRequest _request=null;
        private global::Door.Object _obj=null;
        private global::System.Hardware _hw=null;
        private global::Threading.Thread _thread=null;
        private System.Collections.ArrayList _datelist=null;
        private System.Collections.ArrayList _oldnumlist=null;
        private System.Collections.ArrayList _ratingslist=null;
        private System.Collections.ArrayList _numberslist=null;
        private System.Collections.ArrayList _quoteslist=null;
        private global::ScrollBar.ScrollBar _sb=null;
        private global::B4PSQL.Command _command=null;
        private global::FormLib.ContextMenu _ctxt=null;
        private global::TabControl.TabControl _tbc=null;
        private global::System.Web.HttpUtility _httputil=null;
        #endregion

        #region GLOBALS

        /// <summary>
        /// Globals are held as strings, with flags as "true"/"false" and numbers as digit text.
        /// Code converts them at the point of use, for example double.Parse on var_counter or
        /// CompareEqual on var_dbopened.
        /// </summary>
        private string var_fheight="";
        private string var_chold="";
        private string var_tout="";
        private string var_fwidth="";
        private string var_discuss="";
        private string var_proxyserver="";
        private string var_useproxy="";
        private string var_mpnum="";
        private string var_srch="";
        private string var_dbopened="";
        private string var_down="";
        private string var_focus="";
        private string var_rate="";
        private string var_quote="";
        private string var_exitpressed="";
        private string var_closeprmpt="";
        private string var_act="";
        private string var_counter="";
        private string var_texttofind="";
        private string var_proxypass="";
        private string var_crreferer="";
        private string var_url="";
        private string var_proxylogin="";
        private string var_result="";
        private string var_proxyauth="";
        private string var_choosen="";
        private string var_proxyport="";
        /// <summary>
        /// Sets the starting value of each global. It must run before _app_start, which the
        /// constructor guarantees. Like the event handlers, it returns "" and reports exceptions
        /// through ShowError.
        /// </summary>
        private string _globals()
        {
            try
            {
                var_rus = new string[0];
                var_hex = new string[0];
                var_sett = new string[0];
                var_buff = new byte[0];
                var_buffer = new string[0];
                var_controls = new string[0];
                var_xinfo = new string[6];
                var_crreferer = "http://bash.org.ru/";
                // Starts at "0", which makes _updatelastquote read the first entry of
                // _numberslist.
                var_counter = "0";
                // Decides in _cleardb_click whether the database file is deleted or its tables are
                // emptied.
                var_dbopened = "false";
                var_closeprmpt = "true";
                var_exitpressed = "false";
                var_rate = "false";
                var_down = "false";
                var_fwidth = "240";
                var_fheight = "268";
                return "";
            }
            catch(System.Exception e)
            {
                ShowError(e,"_globals");
                return "";
            }
        }
        #endregion

        #region Events
        private string _mnadd_click()
        {
            try
            {
                // The form is shown first and the quote box is focused afterwards, so typing goes
                // straight into the quote text.
                _formadd.show();
                _txtaddquote.Focus();
                return "";
            }
            catch(System.Exception exception)
            {
                ShowError(exception,"_mnadd_click");
                return "";
            }
        }
        private string _btnkeycopy_click()
        {
            try
            {
                // Copies the text of _lbluser to the clipboard through _hw, then confirms this
                // with a message box.
                _hw.SetClipboardData(_lbluser.Text);
                MessageBox.Show("Код устройства скопирован в буфер обмена","",MessageBoxButtons.OK,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
                return "";
            }
            catch(System.Exception exception)
            {
                ShowError(exception,"_btnkeycopy_click");
                return "";
            }
        }
        private int err_updatelastquote=0;
        /// <summary>
        /// Rewrites the LastQuote table so it holds one row with the current quote number,
        /// var_choosen and var_counter. The table is cleared first and the new row is inserted
        /// after that.
        /// </summary>
        private string _updatelastquote()
        {
			string _sqljust = "";
			int tryIndex = 0;
			try
			{
			    // This branch runs only on re-entry after a failure. The stored SQL is restored,
			    // and for marker 1 the marker is reset and "" is returned, which ends the failed
			    // call without showing a dialog.
			    if (err_updatelastquote > 0)
			    {
			        _sqljust = localVars[0];
			        if (err_updatelastquote == 1)
			        {
			            err_updatelastquote = 0;
			            return "";
			        }
			    }
				// Marks the point from which a failure is handled by re-entry instead of
				// ShowError. Only a failure before this point reaches the dialog.
				tryIndex = 1;
				_cleardatabase("LastQuote");
				// var_counter is parsed as a double and cast to int to index _numberslist, and an
				// empty counter gives index 0. For example, "3" selects _numberslist[3]. Single
				// quotes are doubled for the SQL literal, so O'Neil is written as O''Neil, and a
				// null var_choosen becomes "".
				_sqljust = "INSERT INTO LastQuote (QuoteNumber, Choosen, Counter) VALUES ('"+_numberslist[(int)((var_counter=="") ? 0d : double.Parse(var_counter,cul))].ToString().Replace("'","''")+"','"+(var_choosen ?? "").Replace("'","''")+"','"+(var_counter ?? "").Replace("'","''")+"')";
				_writeintodatabase(_sqljust);
				return "";
			}
			catch(System.Exception exception)
			{
                // Stores the exception, the marker and the SQL text, then calls the method again.
                // That call sees err_updatelastquote equal to 1 and returns at once.
                if (tryIndex > 0)
                {
                    lastError = exception;
                    err_updatelastquote = tryIndex;
                    localVars = new string[] {_sqljust};
                    return _updatelastquote();
                }
				
				ShowError(exception,"_updatelastquote");
				return "";
			}
        }
        private string _gobest_click()
        {
            try
            {
                // Sets the combo to index 5 before calling _download_click. _golast_click does the
                // same with index 0.
                _combobox1.SelectedIndex = 5;
                _download_click();
                return "";
            }
            catch(System.Exception exception)
            {
                ShowError(exception,"_gobest_click");
                return "";
            }
        }
        private string _clearcache_click()
        {
            try
            {
                // File.Delete raises no error when cache.txt is already gone, so a second click
                // still succeeds. The button is disabled afterwards.
                System.IO.File.Delete(System.IO.Path.Combine(b4pdir,"cache.txt"));
                _clearcache.Enabled = false;
                return "";
            }
            catch(System.Exception exception)
            {
                ShowError(exception,"_clearcache_click");
                return "";
            }
        }
        private string _golast_click()
        {
            try
            {
                _combobox1.SelectedIndex = 0;
                _download_click();
                return "";
            }
            catch(System.Exception exception)
            {
                ShowError(exception,"_golast_click");
                return "";
            }
        }
        private string _cleardb_click()
        {
            try
            {
                // When the database is not marked open, the whole Quotes.sl3 file is deleted.
                // Otherwise each of the eight tables, LastQuote included, is emptied through
                // _cleardatabase. An empty var_dbopened does not equal "false", so it takes the
                // table path.
                if(CompareEqual(var_dbopened,"false"))
                {
                    System.IO.File.Delete(System.IO.Path.Combine(b4pdir,"Quotes.sl3"));
                    _cleardb.Enabled = false;
                }
                else
                {
                    _cleardatabase("last");
                    _cleardatabase("abyss");
                    _cleardatabase("abysstop");
                    _cleardatabase("random");
                    _cleardatabase("best");
                    _cleardatabase("byrating");
                    _cleardatabase("abyssbest");
                    _cleardatabase("LastQuote");
                    _cleardb.Enabled = false;
                }
                return "";
            }
            catch(System.Exception exception)
            {
                ShowError(exception,"_cleardb_click");
                return "";
            }
        }
        /// <summary>
        /// Re-entry markers of the same kind as err_updatelastquote, where zero means no failure is
        /// pending and a positive value names the step being resumed.
        /// </summary>
        private int err_button28_click=0;
        private int err_mnaddquote_click=0;
        private int err_changerating=0;
        private int err_getkey=0;
        private int err_getimei=0;
        private int err_getresponse=0;
        private int err_test=0;
        private int err_addquote=0;
        #endregion
    }
}
