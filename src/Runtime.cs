// The program's own runtime beside the class b4p: the handler types of htSubs, the
// streams of htStreams, and the helpers that b4p reaches as Other.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;

namespace Dbasic
{
    public delegate string del0();
    public delegate string del1(string arg);
    public delegate string del2(string arg1, string arg2);

    /// <summary>A stream held in htStreams; CloseProgram closes whatever is still open.</summary>
    public interface IStream
    {
        void Close();
    }

    public class CStreamWriter : StreamWriter, IStream
    {
        public CStreamWriter(string path, bool append, Encoding encoding) : base(path, append, encoding) { }
    }

    public class CStreamReader : StreamReader, IStream
    {
        public CStreamReader(string path, Encoding encoding) : base(path, encoding) { }
    }

    public class CCompareNumbers
    {
    }

    public class Other
    {
        public Other(b4p program) { }

        /// <summary>A negative start throws; a count past the end of the text is cut to the end.</summary>
        public string SubString(string text, int start, int count)
        {
            return text.Substring(start, Math.Min(count, text.Length - start));
        }

        public string GetStringFromObject(object value)
        {
            return value == null ? "" : value.ToString();
        }

        public Bitmap GetBitmapFromResource(string name)
        {
            return new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
        }
    }
}
