/*
 * Turns a downloaded HTML page held in var_result into quotes, keeping four parallel lists
 * (_quoteslist, _numberslist, _ratingslist, _datelist) at matching indices, and then updates the
 * form. The value of var_choosen picks which text markers are searched for each quote's number,
 * rating and date. var_srch picks whether a leading entry is dropped. Checkboxes on the form turn
 * on three optional steps: writing a cache file, filtering out numbers already stored in
 * numbers.dat, and a database write. Every file is opened under the htStreams key "c1" and closed
 * and removed before that key is used again.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Dbasic
{
    public partial class b4p
    {
        /// <summary>
        /// Returns an empty string on every path except a search that finds nothing, which returns
        /// the message box result code as text. Any exception is passed to ShowError and an empty
        /// string is returned.
        /// </summary>
        private string _thread_threadevent()
        {
            // Text positions are held as strings and converted back with int.Parse(…, cul) each
            // time they are used; the recurring x==""?"0":x pattern makes an empty string count as
            // 0.
            string l_r = "";
            string l_number = "";
            string l_rating = "";
            string l_start = "";
            string l_end = "";
            string l_pos1 = "";
            string l_pos2 = "";
            string l_datepos = "";
            string l_dateend = "";
            string l_date = "";
            string l_spanpos = "";
            string l_spanend = "";
            string l_spantag = "";
            string l_tag = "";
            string l_tmp = "";
            string l_line = "";
            double l_i;
            double l_j;
            double l_n1;
            double l_n2;
            double l_fn1;
            double l_step;
            string l_switch;
            try
            {
                // A rating-only refresh: the labels show the rating at index var_counter, the flag
                // is cleared, and no page parsing happens.
                if(CompareEqual(var_rate, "true"))
                {
                    var_rate = "false";
                    _apprrating.Text = "Rating: "+_ratingslist[int.Parse(var_counter==""?"0":var_counter,cul)].ToString();
                    _rating.Text = _ratingslist[int.Parse(var_counter==""?"0":var_counter, cul)].ToString();
                    return "";
                }
                // l_tag is where each search for the next block starts. It begins at 0 and moves
                // to the end of each parsed block.
                l_tag = "0";
                // An empty page skips all parsing and goes to the branch that clears the display.
                if(var_result.Length > 0)
                {
                    // This uses var_mpnum from the previous page; the branches below may replace
                    // it and write the label again.
                    _pagecounter.Text = _choosepage.Value.ToString(cul)+"/"+var_mpnum;
                    if(CompareEqual(var_choosen, "byrating"))
                    {
                        // The offset 33 is the length of this marker, so the page count is the
                        // text from just after "/byrating/" up to the next
                        // quote-and-angle-bracket.
                        l_pos1 = var_result.IndexOf("<span>…</span><a href="+System.Convert.ToChar(34).ToString(cul)+"/byrating/", 0).ToString(cul);
                        if(!CompareEqual(l_pos1, "-1"))
                        {
                            l_pos2 = var_result.IndexOf(System.Convert.ToChar(34).ToString(cul)+">", int.Parse(l_pos1==""?"0":l_pos1,cul)).ToString(cul);
                            var_mpnum = Other.SubString(var_result, int.Parse(l_pos1==""?"0":l_pos1, cul)+33, int.Parse(l_pos2==""?"0":l_pos2, cul)-int.Parse(l_pos1==""?"0":l_pos1, cul)-33);
                            // The page selector's Maximum only grows here. A count smaller than
                            // the current Maximum leaves the selector unchanged.
                            if(int.Parse(var_mpnum==""?"0":var_mpnum, cul) >= _choosepage.Maximum)
                            {
                                _choosepage.Maximum = int.Parse(var_mpnum==""?"0":var_mpnum, cul);
                                _pagecounter.Text = _choosepage.Value.ToString(cul)+"/"+var_mpnum;
                            }
                        }
                    }
                    else
                    {
                        if(CompareEqual(var_choosen, "last") || CompareEqual(var_choosen, "abyssbest"))
                        {
                            // The offset 22 used below is the length of this marker. The page
                            // count is the text between it and the next "</span><a href=".
                            l_pos1 = var_result.IndexOf("Страницы:</span><span>", 0).ToString(cul);
                            if(!CompareEqual(l_pos1, "-1"))
                            {
                                l_pos2 = var_result.IndexOf("</span><a href=", int.Parse(l_pos1==""?"0":l_pos1, cul)).ToString(cul);
                                var_mpnum = Other.SubString(var_result, int.Parse(l_pos1==""?"0":l_pos1, cul)+22, int.Parse(l_pos2==""?"0":l_pos2, cul)-int.Parse(l_pos1==""?"0":l_pos1, cul)-22);
                                // In these modes the selector moves to the last page, so the
                                // counter reads "N/N". For example, a count of 40 sets Maximum and
                                // Value to 40.
                                _choosepage.Maximum = int.Parse(var_mpnum==""?"0":var_mpnum, cul);
                                _pagecounter.Text = var_mpnum+"/"+var_mpnum;
                                _choosepage.Value = int.Parse(var_mpnum==""?"0":var_mpnum, cul);
                            }
                        }
                        else
                        {
                            if(CompareEqual(var_choosen, "add"))
                            {
                                // "add" mode: the reply text sits between this 46-character marker
                                // and "</b></p>". It is shown in a message box, the mode is
                                // cleared, and no quotes are parsed.
                                l_pos1 = var_result.IndexOf("<p style="+System.Convert.ToChar(34).ToString(cul)+"margin: 0 0 10px 0; padding: 0;"+System.Convert.ToChar(34).ToString(cul)+"><b>", 0).ToString(cul);
                                l_start = var_result.IndexOf("</b></p>", int.Parse(l_pos1==""?"0":l_pos1, cul)).ToString(cul);
                                l_r = Other.SubString(var_result, int.Parse(l_pos1==""?"0":l_pos1, cul)+46, int.Parse(l_start==""?"0":l_start, cul)-int.Parse(l_pos1==""?"0":l_pos1, cul)-46);
                                _panel12.Visible = false;
                                MessageBox.Show(l_r, "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                                var_choosen = "";
                                return "";
                            }
                        }
                    }
                    // Each pass takes one "<div>…</div>" block as a quote. For the chosen mode it
                    // then reads that quote's fields by searching forward from the end of the
                    // previous block. The loop stops at the first marker that is missing.
                    while(true)
                    {
                        l_pos1 = var_result.IndexOf("<div>", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                        if(CompareEqual(l_pos1, "-1"))
                        {
                            break;
                        }
                        l_end = var_result.IndexOf("</div>", int.Parse(l_pos1==""?"0":l_pos1, cul)).ToString(cul);
                        // The offset 5 skips "<div>", so var_quote is the inner text of the block.
                        var_quote = Other.SubString(var_result, int.Parse(l_pos1==""?"0":l_pos1, cul)+5, int.Parse(l_end==""?"0":l_end, cul)-int.Parse(l_pos1==""?"0":l_pos1, cul)-5);
                        var_quote = var_quote.Replace("<br>","\r\n");
                        var_quote = var_quote.Replace("<br />","\r\n");
                        // Line breaks are turned into CRLF before entity decoding, so any encoded
                        // "&lt;br&gt;" stays literal text.
                        var_quote = System.Web.HttpUtility.HtmlDecode(var_quote);
                        // Number, date and rating are each searched from l_tag and not from the
                        // div. The first match after the previous block is taken as belonging to
                        // this quote.
                        if(CompareEqual(var_choosen, "last") || CompareEqual(var_choosen, "random") || CompareEqual(var_choosen, "best") || CompareEqual(var_choosen, "byrating"))
                        {
                            l_start = var_result.IndexOf("\t<a href="+System.Convert.ToChar(34).ToString(cul)+"/quote/", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_start, "-1"))
                            {
                                break;
                            }
                            l_pos2 = var_result.IndexOf(System.Convert.ToChar(34).ToString(cul)+">", int.Parse(l_start==""?"0":l_start, cul)).ToString(cul);
                            // The offset 17 is the length of the tab plus the "/quote/" link
                            // start. The number is the text up to the closing quote of the href.
                            l_number = Other.SubString(var_result, int.Parse(l_start==""?"0":l_start, cul)+17, int.Parse(l_pos2==""?"0":l_pos2, cul)-int.Parse(l_start==""?"0":l_start, cul)-17);
                            l_datepos = var_result.IndexOf("утверждена 2", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_datepos, "-1"))
                            {
                                break;
                            }
                            l_dateend = var_result.IndexOf("</div>", int.Parse(l_datepos==""?"0":l_datepos, cul)).ToString(cul);
                            // The offset 11 skips the date word and its space but keeps the
                            // trailing "2", so the date starts with that character. " в " is
                            // collapsed to a single space.
                            l_date = Other.SubString(var_result, int.Parse(l_datepos==""?"0":l_datepos, cul)+11, int.Parse(l_dateend==""?"0":l_dateend, cul)-int.Parse(l_datepos==""?"0":l_datepos, cul)-11).Replace(" в "," ");
                            // The rating span is found by an id built from the number. For
                            // example, number 12345 gives <span id="v12345">, and the rating is
                            // the text inside it.
                            l_spantag = "<span id="+System.Convert.ToChar(34).ToString(cul)+"v"+l_number+System.Convert.ToChar(34).ToString(cul)+">";
                            l_spanpos = var_result.IndexOf(l_spantag, int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_spanpos, "-1"))
                            {
                                break;
                            }
                            l_spanend = var_result.IndexOf("</span>", int.Parse(l_spanpos==""?"0":l_spanpos, cul)).ToString(cul);
                            l_rating = Other.SubString(var_result, int.Parse(l_spanpos==""?"0":l_spanpos, cul)+l_spantag.Length, int.Parse(l_spanend==""?"0":l_spanend, cul)-int.Parse(l_spanpos==""?"0":l_spanpos, cul)-l_spantag.Length);
                            // The three 16-character prefixes exclude blocks that begin with a
                            // script or iframe tag. When a block is excluded, none of the four
                            // lists grows, so the lists stay aligned.
                            if(!(Other.SubString(var_quote, 0, 16) == "<script language") && !(Other.SubString(var_quote, 0, 16) == "<center><script ") && !(Other.SubString(var_quote, 0, 16) == "<center><iframe "))
                            {
                                _quoteslist.Add(var_quote);
                                _numberslist.Add(l_number);
                                _ratingslist.Add(l_rating);
                                _datelist.Add(l_date);
                            }
                        }
                        // "abysstop": the rating is the text of the next plain "<span>" (offset
                        // 6). The date follows the 10-character word-and-space marker. There is no
                        // number, so "---" is stored.
                        if(CompareEqual(var_choosen, "abysstop"))
                        {
                            l_spanpos = var_result.IndexOf("<span>", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_spanpos, "-1"))
                            {
                                break;
                            }
                            l_spanend = var_result.IndexOf("</span>", int.Parse(l_spanpos==""?"0":l_spanpos, cul)).ToString(cul);
                            l_rating = Other.SubString(var_result, int.Parse(l_spanpos==""?"0":l_spanpos, cul)+6, int.Parse(l_spanend==""?"0":l_spanend, cul)-int.Parse(l_spanpos==""?"0":l_spanpos, cul)-6);
                            l_datepos = var_result.IndexOf("добавлена 2", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_datepos, "-1"))
                            {
                                break;
                            }
                            l_dateend = var_result.IndexOf("</div>", int.Parse(l_datepos==""?"0":l_datepos, cul)).ToString(cul);
                            l_date = Other.SubString(var_result, int.Parse(l_datepos==""?"0":l_datepos, cul)+10, int.Parse(l_dateend==""?"0":l_dateend, cul)-int.Parse(l_datepos==""?"0":l_datepos, cul)-10);
                            if(!(Other.SubString(var_quote, 0, 16) == "<script language") && !(Other.SubString(var_quote, 0, 16) == "<center><script ") && !(Other.SubString(var_quote, 0, 16) == "<center><iframe "))
                            {
                                _quoteslist.Add(var_quote);
                                _ratingslist.Add(l_rating);
                                _datelist.Add(l_date);
                                _numberslist.Add("---");
                            }
                        }
                        // "abyss": the number lies between the 18-character "/abyss/" link marker
                        // and "/rulez". When var_srch is "abyss", this lookup is skipped and "---"
                        // is stored instead. The rating is always "---" in this mode.
                        if(CompareEqual(var_choosen, "abyss"))
                        {
                            if(!CompareEqual(var_srch, "abyss"))
                            {
                                l_start = var_result.IndexOf("[ <a href="+System.Convert.ToChar(34).ToString(cul)+"/abyss/", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                                if(CompareEqual(l_start, "-1"))
                                {
                                    break;
                                }
                                l_pos2 = var_result.IndexOf("/rulez", int.Parse(l_start==""?"0":l_start, cul)).ToString(cul);
                                l_number = Other.SubString(var_result, int.Parse(l_start==""?"0":l_start, cul)+18, int.Parse(l_pos2==""?"0":l_pos2, cul)-int.Parse(l_start==""?"0":l_start, cul)-18);
                            }
                            l_datepos = var_result.IndexOf("добавлена 2", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_datepos, "-1"))
                            {
                                break;
                            }
                            l_dateend = var_result.IndexOf("</div>", int.Parse(l_datepos==""?"0":l_datepos, cul)).ToString(cul);
                            l_date = Other.SubString(var_result, int.Parse(l_datepos==""?"0":l_datepos, cul)+10, int.Parse(l_dateend==""?"0":l_dateend, cul)-int.Parse(l_datepos==""?"0":l_datepos, cul)-10);
                            if(!(Other.SubString(var_quote, 0, 16) == "<script language") && !(Other.SubString(var_quote, 0, 16) == "<center><script ") && !(Other.SubString(var_quote, 0, 16) == "<center><iframe "))
                            {
                                _quoteslist.Add(var_quote);
                                if(!CompareEqual(var_srch, "abyss"))
                                {
                                    _numberslist.Add(l_number);
                                }
                                else
                                {
                                    _numberslist.Add("---");
                                }
                                _datelist.Add(l_date);
                                _ratingslist.Add("---");
                            }
                        }
                        if(CompareEqual(var_choosen, "abyssbest"))
                        {
                            // "abyssbest": the number lies between three tabs plus "<b>" (offset
                            // 6) and "</b> ". The date starts after "(" plus the word and space
                            // (offset 11) and ends at ")".
                            l_start = var_result.IndexOf("\t\t\t<b>", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_start, "-1"))
                            {
                                break;
                            }
                            l_pos2 = var_result.IndexOf("</b> ", int.Parse(l_start==""?"0":l_start, cul)).ToString(cul);
                            l_number = Other.SubString(var_result, int.Parse(l_start==""?"0":l_start, cul)+6, int.Parse(l_pos2==""?"0":l_pos2, cul)-int.Parse(l_start==""?"0":l_start, cul)-6);
                            l_datepos = var_result.IndexOf("(сохранена 2", int.Parse(l_tag==""?"0":l_tag, cul)).ToString(cul);
                            if(CompareEqual(l_datepos, "-1"))
                            {
                                break;
                            }
                            l_dateend = var_result.IndexOf(")", int.Parse(l_datepos==""?"0":l_datepos, cul)).ToString(cul);
                            l_date = Other.SubString(var_result, int.Parse(l_datepos==""?"0":l_datepos, cul)+11, int.Parse(l_dateend==""?"0":l_dateend, cul)-int.Parse(l_datepos==""?"0":l_datepos, cul)-11).Replace(" в "," ");
                            if(!(Other.SubString(var_quote, 0, 16) == "<script language") && !(Other.SubString(var_quote, 0, 16) == "<center><script ") && !(Other.SubString(var_quote, 0, 16) == "<center><iframe "))
                            {
                                _quoteslist.Add(var_quote);
                                _numberslist.Add(l_number);
                                _datelist.Add(l_date);
                                _ratingslist.Add("---");
                            }
                        }
                        // The next pass starts at this block's "</div>", so the same div is never
                        // read twice.
                        l_tag = l_end;
                    }
                    // In these modes the first parsed block is dropped from all four lists. With
                    // nothing parsed, the user is told no quotes were found and the screen is left
                    // unchanged.
                    if(CompareEqual(var_choosen, "abyss") || CompareEqual(var_choosen, "abyssbest"))
                    {
                        if((_quoteslist.Count > 0))
                        {
                            _datelist.RemoveAt(0);
                            _ratingslist.RemoveAt(0);
                            _numberslist.RemoveAt(0);
                            _quoteslist.RemoveAt(0);
                        }
                        else
                        {
                            MessageBox.Show("Таких цитат не найдено", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            return "";
                        }
                    }
                    // A search result also drops its first entry from all four lists, or reports
                    // that nothing was found.
                    if(CompareEqual(var_srch, "search"))
                    {
                        if((_quoteslist.Count > 0))
                        {
                            _datelist.RemoveAt(0);
                            _ratingslist.RemoveAt(0);
                            _numberslist.RemoveAt(0);
                            _quoteslist.RemoveAt(0);
                        }
                        else
                        {
                            return ((int)MessageBox.Show("Таких цитат не найдено", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)).ToString(cul);
                        }
                    }
                    // When var_down is "false", the last entries are removed from each list until
                    // exactly five quotes remain. For example, 12 parsed quotes are cut to indices
                    // 0–4.
                    if(CompareEqual(var_down, "false") && _quoteslist.Count > 5)
                    {
                        while(_quoteslist.Count.ToString(cul) != "5")
                        {
                            if((_quoteslist.Count > 0))
                            {
                                _quoteslist.RemoveAt(_quoteslist.Count-1);
                            }
                            if((_numberslist.Count > 0))
                            {
                                _numberslist.RemoveAt(_numberslist.Count-1);
                            }
                            if((_ratingslist.Count > 0))
                            {
                                _ratingslist.RemoveAt(_ratingslist.Count-1);
                            }
                            if((_datelist.Count > 0))
                            {
                                _datelist.RemoveAt(_datelist.Count-1);
                            }
                        }
                    }
                    // The cache file is overwritten on every run. Each quote is written followed
                    // by a line of ten "=" signs.
                    if(_storecache.Checked)
                    {
                        this.htStreams.Add("c1", new CStreamWriter(Path.Combine(b4pdir, "cache.txt"), false, Encoding.UTF8));
                        l_start = "0";
                        // l_start is kept equal to l_j and is what actually indexes the list.
                        for(l_j=int.Parse(l_start==""?"0":l_start, cul); l_j<=_quoteslist.Count-1; l_j=l_j+1)
                        {
                            ((StreamWriter)this.htStreams["c1"]).WriteLine(_quoteslist[int.Parse(l_start==""?"0":l_start, cul)].ToString()+"\r\n==========");
                            l_start = (l_j+1).ToString(cul);
                        }
                        if(this.htStreams.Contains("c1"))
                        {
                            ((IStream)this.htStreams["c1"]).Close();
                            this.htStreams.Remove("c1");
                            System.GC.Collect();
                        }
                    }
                    // "Only new" filtering for the "last" mode compares this page's numbers with
                    // those saved by the previous run.
                    if(CompareEqual(var_choosen, "last") && _onlynew.Checked)
                    {
                        if(File.Exists(Path.Combine(b4pdir, "numbers.dat")))
                        {
                            this.htStreams.Add("c1", new CStreamReader(Path.Combine(b4pdir, "numbers.dat"), Encoding.UTF8));
                            l_tmp = ((StreamReader)this.htStreams["c1"]).ReadLine();
                            // A null from ReadLine is turned into the "@eof@" sentinel that ends
                            // the read loop.
                            l_line = l_tmp == null ? "@eof@" : l_tmp;
                            while(!CompareEqual(l_line, "@eof@"))
                            {
                                // _oldnumlist is only appended to here, so it keeps whatever it
                                // already held before this read.
                                _oldnumlist.Add(l_line);
                                l_tmp = ((StreamReader)this.htStreams["c1"]).ReadLine();
                                l_line = l_tmp == null ? "@eof@" : l_tmp;
                            }
                            if(this.htStreams.Contains("c1"))
                            {
                                ((IStream)this.htStreams["c1"]).Close();
                                this.htStreams.Remove("c1");
                                System.GC.Collect();
                            }
                            // numbers.dat is rewritten with all of this page's numbers before
                            // filtering, so the next run compares against the full page and not
                            // only the quotes that were new.
                            this.htStreams.Add("c1", new CStreamWriter(Path.Combine(b4pdir, "numbers.dat"), false, Encoding.UTF8));
                            l_start = "0";
                            for(l_i=int.Parse(l_start==""?"0":l_start, cul); l_i<=_numberslist.Count-1; l_i=l_i+1)
                            {
                                ((StreamWriter)this.htStreams["c1"]).WriteLine(_numberslist[int.Parse(l_start==""?"0":l_start, cul)].ToString());
                                l_start = (l_i+1).ToString(cul);
                            }
                            if(this.htStreams.Contains("c1"))
                            {
                                ((IStream)this.htStreams["c1"]).Close();
                                this.htStreams.Remove("c1");
                                System.GC.Collect();
                            }
                            // The lists are walked from the last index down to the first, so a
                            // removal never shifts an index still to be visited. For example, with
                            // numbers [105,104,103] and a saved [104,103,102], only 105 and its
                            // quote, date and rating remain.
                            l_start = _numberslist.Count.ToString(cul);
                            l_n1 = 1;
                            l_n2 = int.Parse(l_start==""?"0":l_start, cul);
                            l_step = -1;
                            for(; l_step > 0 ? l_n2 <= l_n1 : l_n2 >= l_n1; l_n2=l_n2+l_step)
                            {
                                if(_oldnumlist.IndexOf(_numberslist[int.Parse(l_start==""?"0":l_start, cul)-1].ToString()) != -1)
                                {
                                    // The match is also removed from _oldnumlist, so a duplicate
                                    // number on the page removes only as many entries as the saved
                                    // file held.
                                    _oldnumlist.Remove(_numberslist[int.Parse(l_start==""?"0":l_start, cul)-1].ToString());
                                    _numberslist.RemoveAt(int.Parse(l_start==""?"0":l_start, cul)-1);
                                    _quoteslist.RemoveAt(int.Parse(l_start==""?"0":l_start, cul)-1);
                                    _datelist.RemoveAt(int.Parse(l_start==""?"0":l_start, cul)-1);
                                    _ratingslist.RemoveAt(int.Parse(l_start==""?"0":l_start, cul)-1);
                                }
                                l_start = (l_n2+l_step).ToString(cul);
                            }
                        }
                        else
                        {
                            // Without a saved file, every number is written and nothing is
                            // filtered, so all quotes count as new.
                            this.htStreams.Add("c1", new CStreamWriter(Path.Combine(b4pdir, "numbers.dat"), false, Encoding.UTF8));
                            l_start = "0";
                            for(l_fn1=int.Parse(l_start==""?"0":l_start, cul); l_fn1<=_numberslist.Count-1; l_fn1=l_fn1+1)
                            {
                                ((StreamWriter)this.htStreams["c1"]).WriteLine(_numberslist[int.Parse(l_start==""?"0":l_start, cul)].ToString());
                                l_start = (l_fn1+1).ToString(cul);
                            }
                            if(this.htStreams.Contains("c1"))
                            {
                                ((IStream)this.htStreams["c1"]).Close();
                                this.htStreams.Remove("c1");
                                System.GC.Collect();
                            }
                        }
                    }
                    // When quotes remain, the three rating buttons, the page button and the
                    // navigation controls are set for the mode, and entry 0 is shown.
                    if((_quoteslist.Count > 0))
                    {
                        l_switch = var_choosen;
                        // "abysstop" turns off the three rating buttons. It turns off the page
                        // button only when there is no search text.
                        if(l_switch == "abysstop")
                        {
                            _rulez.Enabled = false;
                            _suxx.Enabled = false;
                            _bayan.Enabled = false;
                            if(var_srch.Length.ToString(cul)=="0")
                            {
                                _btnpage.Enabled = false;
                            }
                        }
                        else
                        {
                            // Among these modes, paging is enabled only for byrating, last and
                            // abyssbest, which are the ones that read a page count above. The
                            // rating buttons are enabled for all of them.
                            if(l_switch == "abyss" || l_switch == "random" || l_switch == "best" || l_switch == "byrating" || l_switch == "last" || l_switch == "abyssbest")
                            {
                                if(CompareEqual(var_choosen, "byrating") || CompareEqual(var_choosen, "last") || CompareEqual(var_choosen, "abyssbest"))
                                {
                                    _btnpage.Enabled = true;
                                }
                                else
                                {
                                    _btnpage.Enabled = false;
                                }
                                _rulez.Enabled = true;
                                _suxx.Enabled = true;
                                _bayan.Enabled = true;
                            }
                        }
                        // Any search text turns off paging, whatever was set above. An "abyss"
                        // search also turns off the rating buttons.
                        if((var_srch.Length > 0))
                        {
                            if(CompareEqual(var_srch, "abyss"))
                            {
                                _rulez.Enabled = false;
                                _suxx.Enabled = false;
                                _bayan.Enabled = false;
                            }
                            _btnpage.Enabled = false;
                        }
                        _apprdate.Text = "Date: "+_datelist[0].ToString();
                        _apprnumber.Text = "Number: "+_numberslist[0].ToString();
                        _apprrating.Text = "Rating: "+_ratingslist[0].ToString();
                        _rating.Text = _ratingslist[0].ToString();
                        _number.Text = _numberslist[0].ToString();
                        // The counter shows var_counter+1 over the list size. For example,
                        // var_counter "0" with 12 quotes gives "1\12".
                        _qcounter.Text = (int.Parse(var_counter==""?"0":var_counter, cul)+1).ToString(cul)+"\\"+_quoteslist.Count.ToString(cul);
                        _nextquote.Enabled = true;
                        _prevquote.Enabled = true;
                        _btninfo.Enabled = true;
                        _mainscreen.Text = _quoteslist[0].ToString();
                    }
                    else
                    {
                        // No quotes remain after parsing or filtering: the display is cleared and
                        // a message says there are no new quotes.
                        _qcounter.Text = "";
                        _nextquote.Enabled = false;
                        _prevquote.Enabled = false;
                        _btninfo.Enabled = false;
                        _mainscreen.Text = "";
                        _rating.Text = "";
                        _apprnumber.Text = "";
                        _apprdate.Text = "";
                        _number.Text = "";
                        _panel12.Visible = false;
                        MessageBox.Show("Новых цитат нет", "", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    }
                }
                else
                {
                    // An empty page clears the same controls without showing a message.
                    _qcounter.Text = "";
                    _nextquote.Enabled = false;
                    _prevquote.Enabled = false;
                    _btninfo.Enabled = false;
                    _mainscreen.Text = "";
                    _rating.Text = "";
                    _apprnumber.Text = "";
                    _apprdate.Text = "";
                    _number.Text = "";
                    _panel12.Visible = false;
                }
                if(_chkusedb.Checked)
                {
                    _lblstate.Text = "     Запись в базу...";
                    // Refresh repaints the panel so the status text is visible while the database
                    // calls run.
                    _panel12.Refresh();
                    _databaseevent();
                    _updatelastquote();
                    _timer4.Enabled = false;
                    _panel12.Visible = false;
                }
                else
                {
                    // The timer stops and the status panel is hidden whether or not the database
                    // step ran.
                    _timer4.Enabled = false;
                    _panel12.Visible = false;
                }
                // The download button is re-enabled only when the method reaches its end. Early
                // returns and exceptions skip this line.
                _btndownload.Enabled = true;
                return "";
            }
            catch(Exception e)
            {
                ShowError(e, "_thread_threadevent");
                return "";
            }
        }
    }
}
