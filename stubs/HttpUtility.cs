// Stand-in for the SynqIt HttpUtility library (Synq.HTTP): System.Net.WebUtility.
using System.Net;

namespace SynqIt
{
    public class HttpUtility
    {
        public static string HtmlDecode(string text)
        {
            return WebUtility.HtmlDecode(text);
        }

        public static string UrlEncode(string text)
        {
            return WebUtility.UrlEncode(text);
        }
    }
}
