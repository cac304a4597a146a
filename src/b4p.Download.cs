/*
 * Handlers and helpers behind the quote-download screen. The section combo box, or a search mode
 * picked in one of the find handlers, decides the address that _download_click builds; it then
 * copies the proxy settings and starts the "GetResponse" routine on _thread. _encode turns search
 * text into query-string form, and _createdatabase opens Quotes.sl3, creating its tables when the
 * file is absent. The methods pass state through shared fields such as var_srch, var_choosen,
 * var_chold and var_texttofind, and the remaining handlers toggle panels, enable proxy fields and
 * scroll the settings panels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
namespace Dbasic{
public partial class b4p{
/// <summary>
/// Appends the encoded form of var_text to the shared var_texttofind and returns it; on an
/// exception it shows the error and returns an empty string.
/// </summary>
string  _encode(string var_text){
string var_txt = "";
string var_e = "";
string var_p = "";
string var_st = "";
string var_u = "";
try{
// This list and the next are read as parallel arrays: the letter at position n of var_rus is
// replaced by "%" plus the entry at position n of var_hex, so both lists must keep the same count
// and order.
var_txt = "А,Б,В,Г,Д,Е,Ё,Ж,З,И,Й,К,Л,М,Н,О,П,Р,С,Т,У,Ф,Х,Ц,Ч,Ш,Щ,Ъ,Ы,Ь,Э,Ю,Я,а,б,в,г,д,е,ё,ж,з,и,й,к,л,м,н,о,п,р,с,т,у,ф,х,ц,ч,ш,щ,ъ,ы,ь,э,ю,я,@";
var_e = "C0,C1,C2,C3,C4,C5,A8,C6,C7,C8,C9,CA,CB,CC,CD,CE,CF,D0,D1,D2,D3,D4,D5,D6,D7,D8,D9,DA,DB,DC,DD,DE,DF,E0,E1,E2,E3,E4,E5,B8,E6,E7,E8,E9,EA,EB,EC,ED,EE,EF,F0,F1,F2,F3,F4,F5,F6,F7,F8,F9,FA,FB,FC,FD,FE,FF,40";
var_rus=var_txt.Split(',');
var_hex=var_e.Split(',');
var_p = "0";
double var_s=var_text.Length-1;
// Walks every character of the input, from index 0 to Length-1; an empty input skips the loop.
for(double var_pos=double.Parse(var_p,cul) ; var_pos<=var_s ; var_pos=var_pos+1)
{
var_st = "0";
double var_j=((Array)var_rus).GetLength(0);
// Runs one step past the last index, to the letter count itself, so that a character matching no
// letter reaches the fallback below.
for(double var_idx=double.Parse(var_st,cul) ; var_idx<=var_j ; var_idx=var_idx+1)
{
// This check has to come before the array lookup, because an index equal to the count would be out
// of range; for example, a space matches no letter and is appended as HttpUtility.UrlEncode(" "),
// which is "+".
if(CompareEqual(var_idx.ToString(cul),((Array)var_rus).GetLength(0).ToString(cul)))
{
var_texttofind=var_texttofind+System.Web.HttpUtility.UrlEncode((var_text[int.Parse(var_pos.ToString(cul))]).ToString(cul));
break;
}
// The first matching letter wins, and the break stops the scan so that each input character adds
// exactly one piece.
if(CompareEqual((var_text[int.Parse(var_pos.ToString(cul))]).ToString(cul),(((var_u=((string[])var_rus)[int.Parse(var_idx.ToString(cul))])==null?"":var_u))))
{
var_texttofind=var_texttofind+"%"+(((var_u=((string[])var_hex)[int.Parse(var_idx.ToString(cul))])==null?"":var_u));
break;
}
}}
// When nothing has been accumulated, the input itself is returned unchanged.
if(var_texttofind.Length.ToString(cul)=="0")
var_texttofind=var_text;
return var_texttofind;
}
catch(Exception e){ShowError(e,"_encode");
return "";}
}
/// <summary>
/// Shows a pending message in the rating label and sets the action and rate fields before starting
/// the "ChangeRating" routine on _thread.
/// </summary>
string  _rulez_click(){
try{
 _apprrating.Text = "Rating: обновление...";
var_act = "rulez";
var_rate = "true";
 _thread.Start("ChangeRating");
return "";}
catch(Exception e){ShowError(e,"_rulez_click");
return "";}
}
/// <summary>
/// Sets the search mode to "search" and toggles the find panel, moving focus to the text box when
/// the panel opens; _download_click later turns this mode into a search of the main section.
/// </summary>
string  _apprfind_click(){
try{
var_srch = "search";
if(_findpanel.Visible)
{
 _findpanel.Visible=false;
}
else
{
 _findpanel.Visible=true;
 _txtfind.Focus();
}
return "";}
catch(Exception e){ShowError(e,"_apprfind_click");
return "";}
}
/// <summary>
/// Only shows a notice that the program must be restarted; the checkbox setting itself is not
/// applied here.
/// </summary>
string  _chkusedb_click(){
try{
 MessageBox.Show("Для принятия изменений потребуется перезапуск программы!","",MessageBoxButtons.OK,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
return "";}
catch(Exception e){ShowError(e,"_chkusedb_click");
return "";}
}
/// <summary>
/// In both branches, a new connection, reader and command are created and re-registered under their
/// names before the database is opened.
/// </summary>
string  _createdatabase(){
string var_sql = "";
try{
bool var_fileexists = File.Exists(Path.Combine(b4pdir,"Quotes.sl3"));
if(!var_fileexists)
{
// Removing the old entry before adding the new one keeps a single entry per name in htControls.
htControls.Remove("_connect");
 _connect=new B4PSQL.Connection();
htControls.Add("_connect",this._connect);
if(!(CEnhancedObject.htShemotAzamim.Contains(this._connect)))
 CEnhancedObject.htShemotAzamim.Add(this._connect,"_connect");
htControls.Remove("_reader");
 _reader=new B4PSQL.DataReader();
htControls.Add("_reader",this._reader);
if(!(CEnhancedObject.htShemotAzamim.Contains(this._reader)))
 CEnhancedObject.htShemotAzamim.Add(this._reader,"_reader");
htControls.Remove("_command");
 // The command is built from the connection's Value, so it has to be created after _connect.
 _command=new B4PSQL.Command("",_connect.Value);
htControls.Add("_command",this._command);
if(!(CEnhancedObject.htShemotAzamim.Contains(this._command)))
 CEnhancedObject.htShemotAzamim.Add(this._command,"_command");
 // Opening the missing file is expected to create it; the tables are then added: seven quote
 // tables with the same Text, Date, Rating and Number columns, plus LastQuote.
 _connect.Open("Data Source = "+b4pdir+"\\Quotes.sl3");
var_sql = "CREATE TABLE if not exists last (Text TEXT, Date VARCHAR(30), Rating VARCHAR(5), Number VARCHAR(8))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
var_sql = "CREATE TABLE if not exists abyss (Text TEXT, Date VARCHAR(30), Rating VARCHAR(5), Number VARCHAR(8))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
var_sql = "CREATE TABLE if not exists abysstop (Text TEXT, Date VARCHAR(30), Rating VARCHAR(5), Number VARCHAR(8))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
var_sql = "CREATE TABLE if not exists random (Text TEXT, Date VARCHAR(30), Rating VARCHAR(5), Number VARCHAR(8))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
var_sql = "CREATE TABLE if not exists best (Text TEXT, Date VARCHAR(30), Rating VARCHAR(5), Number VARCHAR(8))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
var_sql = "CREATE TABLE if not exists byrating (Text TEXT, Date VARCHAR(30), Rating VARCHAR(5), Number VARCHAR(8))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
// LastQuote has its own layout, with a quote number, the chosen section and a counter.
var_sql = "CREATE TABLE if not exists LastQuote (QuoteNumber VARCHAR(8), Choosen VARCHAR(10), Counter VARCHAR(4))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
var_sql = "CREATE TABLE if not exists abyssbest (Text TEXT, Date VARCHAR(30), Rating VARCHAR(5), Number VARCHAR(8))";
 _command.CommandText=var_sql;
 _command.ExecuteNonQuery();
}
else
{
htControls.Remove("_connect");
 _connect=new B4PSQL.Connection();
htControls.Add("_connect",this._connect);
if(!(CEnhancedObject.htShemotAzamim.Contains(this._connect)))
 CEnhancedObject.htShemotAzamim.Add(this._connect,"_connect");
htControls.Remove("_reader");
 _reader=new B4PSQL.DataReader();
htControls.Add("_reader",this._reader);
if(!(CEnhancedObject.htShemotAzamim.Contains(this._reader)))
 CEnhancedObject.htShemotAzamim.Add(this._reader,"_reader");
htControls.Remove("_command");
 _command=new B4PSQL.Command("",_connect.Value);
htControls.Add("_command",this._command);
if(!(CEnhancedObject.htShemotAzamim.Contains(this._command)))
 CEnhancedObject.htShemotAzamim.Add(this._command,"_command");
 // When the file already exists, no tables are created; it is only opened.
 _connect.Open("Data Source = "+b4pdir+"\\Quotes.sl3");}
return "";}
catch(Exception e){ShowError(e,"_createdatabase");
return "";}
}
/// <summary>
/// Enables the proxy server, port, login and password fields and their four labels when the box is
/// checked, and disables them when it is unchecked.
/// </summary>
string  _chkproxy_click(){
try{
if(_chkproxy.Checked)
{
 _txtproxyserver.Enabled=true;
 _nmproxyport.Enabled=true;
 _txtproxylogin.Enabled=true;
 _txtproxypass.Enabled=true;
 _label32.Enabled=true;
 _label33.Enabled=true;
 _label34.Enabled=true;
 _label35.Enabled=true;
}
else
{
 _txtproxyserver.Enabled=false;
 _nmproxyport.Enabled=false;
 _txtproxylogin.Enabled=false;
 _txtproxypass.Enabled=false;
 _label32.Enabled=false;
 _label33.Enabled=false;
 _label34.Enabled=false;
 _label35.Enabled=false;
}
return "";}
catch(Exception e){ShowError(e,"_chkproxy_click");
return "";}
}
string  _abyssbestfind_click(){
try{
var_srch = "abyssbest";
if(_findpanel.Visible)
{
 _findpanel.Visible=false;
}
else
{
 _findpanel.Visible=true;
 _txtfind.Focus();
}
return "";}
catch(Exception e){ShowError(e,"_abyssbestfind_click");
return "";}
}
string  _gorandom_click(){
try{
 // Index 4 is the "random" case in _download_click.
 _combobox1.SelectedIndex=4;
 _download_click();
return "";}
catch(Exception e){ShowError(e,"_gorandom_click");
return "";}
}
string  _sb_valuechanged(){
try{
 // Each panel's Top is set to the negative scroll value, so a value of 40 moves all three panels
 // up by 40 pixels.
 _panelgeneral.Top=-_sb.Value;
 _panelconnection.Top=-_sb.Value;
 _aboutpanel.Top=-_sb.Value;
 _panelgeneral.Refresh();
 _panelconnection.Refresh();
 _aboutpanel.Refresh();
return "";}
catch(Exception e){ShowError(e,"_sb_valuechanged");
return "";}
}
string  _btnpage_click(){
try{
 _pagepanel.Visible=!_pagepanel.Visible;
return "";}
catch(Exception e){ShowError(e,"_btnpage_click");
return "";}
}
string  _goabyssbest_click(){
try{
 // Index 3 is the "abyssbest" case in _download_click.
 _combobox1.SelectedIndex=3;
 _download_click();
return "";}
catch(Exception e){ShowError(e,"_goabyssbest_click");
return "";}
}
string  _abyssfind_click(){
try{
var_srch = "abyss";
if(_findpanel.Visible)
{
 _findpanel.Visible=false;
}
else
{
 _findpanel.Visible=true;
 _txtfind.Focus();
}
return "";}
catch(Exception e){ShowError(e,"_abyssfind_click");
return "";}
}
string  _mainscreen_gotfocus(){
try{
var_focus = "fMainScreen";
return "";}
catch(Exception e){ShowError(e,"_mainscreen_gotfocus");
return "";}
}
/// <summary>
/// Locks the navigation buttons, shows the loading panel, starts timer4 and clears the four result
/// lists before choosing the address.
/// </summary>
string  _download_click(){
try{
 _lblstate.Text = "         Загрузка...";
 _prevquote.Enabled=false;
 _nextquote.Enabled=false;
 _btninfo.Enabled=false;
 _btndownload.Enabled=false;
 _btnpage.Enabled=false;
 _panel12.Visible=true;
 _timer4.Enabled=true;
 _quoteslist.Clear();
 _numberslist.Clear();
 _ratingslist.Clear();
 _datelist.Clear();
var_counter = "0";
// Keeps the previous section, so the paged cases below can tell whether the same section was
// chosen again.
var_chold = var_choosen;
// Section mode applies only when no search mode is set and the current section is not "add";
// otherwise the search branch builds the address.
if(CompareEqual(var_srch,"")&&!CompareEqual(var_choosen,"add"))
{
bool flag=false;
// The string form of an int is never empty, so the check at the end always ends the loop after one
// pass; an index such as -1 matches no case and leaves var_url as it was.
for(string i=_combobox1.SelectedIndex.ToString(cul);true;i="0")
{
if(i=="0")
{
 _pagepanel.Visible=false;
var_choosen = "last";
// A page number is added only when "last" was already the current section; for example, choosing
// it twice with page 5 adds "index/5".
if(CompareEqual(var_chold,var_choosen))
{
var_url = "http://bash.org.ru/index/"+ _choosepage.Value.ToString(cul);
}
else
{
var_url = "http://bash.org.ru/";
}
flag=true;
}
else
if(i=="1")
{
var_url = "http://bash.org.ru/abyss";
 _pagepanel.Visible=false;
var_choosen = "abyss";
flag=true;
}
else
if(i=="2")
{
var_url = "http://bash.org.ru/abysstop";
 _pagepanel.Visible=false;
var_choosen = "abysstop";
flag=true;
}
else
if(i=="3")
{
 _pagepanel.Visible=false;
var_choosen = "abyssbest";
if(CompareEqual(var_chold,var_choosen))
{
var_url = "http://bash.org.ru/abyssbest/"+ _choosepage.Value.ToString(cul);
}
else
{
var_url = "http://bash.org.ru/abyssbest";
}
flag=true;
}
else
if(i=="4")
{
var_url = "http://bash.org.ru/random";
 _pagepanel.Visible=false;
var_choosen = "random";
flag=true;
}
else
if(i=="5")
{
var_url = "http://bash.org.ru/best";
 _pagepanel.Visible=false;
var_choosen = "best";
flag=true;
}
else
if(i=="6")
{
// Unlike the other cases, "byrating" leaves the page panel's visibility as it is.
var_choosen = "byrating";
if(CompareEqual(var_chold,var_choosen))
{
var_url = "http://bash.org.ru/byrating/"+ _choosepage.Value.ToString(cul);
}
else
{
var_url = "http://bash.org.ru/byrating";
}
flag=true;
}
if(flag||i!="") break;
}
}
else
{
if(CompareEqual(var_srch,"abyss"))
{
 _combobox1.SelectedIndex=1;
// var_texttofind is expected to hold the output of _encode; each search mode also moves the combo
// box to its matching section.
var_url = "http://bash.org.ru/"+var_srch+"?text="+var_texttofind;
var_choosen = "abyss";
}
else
if(CompareEqual(var_srch,"search"))
{
 _combobox1.SelectedIndex=0;
var_url = "http://bash.org.ru/?text="+var_texttofind;
var_choosen = "last";
}
else
if(CompareEqual(var_srch,"abyssbest"))
{
 _combobox1.SelectedIndex=3;
var_url = "http://bash.org.ru/abyssbest?text="+var_texttofind;
var_choosen = "abyssbest";
}
}
// A proxy is used only if it is checked and a server name is set. Server and port are copied
// whenever it is used; login details only when a login is entered, otherwise they are left unchanged.
if(_chkproxy.Checked&&(_txtproxyserver.Text.Length>0))
{
var_useproxy = "true";
var_proxyserver = _txtproxyserver.Text;
var_proxyport = _nmproxyport.Value.ToString(cul);
if(_txtproxylogin.Text.Length>0)
{
var_proxyauth = "true";
var_proxylogin = _txtproxylogin.Text;
var_proxypass = _txtproxypass.Text;
}
else
{
var_proxyauth = "false";
}
}
else
{
var_useproxy = "false";
var_proxyauth = "false";
}
 // The proxy and address fields are all set before the background routine is started.
 _thread.Start("GetResponse");
return "";}
catch(Exception e){ShowError(e,"_download_click");
return "";}
}
}}
