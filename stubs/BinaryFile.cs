// Stand-in for the BinaryFile library (BinaryFile.dll): writes bytes to a stream.
using System.IO;
using System.Text;

namespace BinaryFile
{
    public class BinaryFile
    {
        private readonly Stream stream;

        public BinaryFile(Stream stream, bool b)
        {
            this.stream = stream;
        }

        public byte[] StringToBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public void WriteBytes(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
