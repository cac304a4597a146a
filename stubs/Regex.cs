// Stand-in for the Regex library (Regex.dll): System.Text.RegularExpressions.Regex.
namespace Regex
{
    public class Regex
    {
        private readonly System.Text.RegularExpressions.Regex regex;

        public Regex(string pattern)
        {
            regex = new System.Text.RegularExpressions.Regex(pattern);
        }

        public string Replace(string input, string replacement)
        {
            return regex.Replace(input, replacement);
        }
    }
}
