// Stand-in for the HTTP library (HTTP.dll): System.Net.HttpWebRequest and its response.
using System.IO;
using System.Net;
using System.Text;

namespace HTTP
{
    public class WebRequest
    {
        // The underlying request; the Door library reaches it by this field name.
        public HttpWebRequest req;
        private Stream requestStream;

        public WebRequest(string url)
        {
            req = (HttpWebRequest)System.Net.WebRequest.Create(url);
        }

        public string Method
        {
            get { return req.Method; }
            set { req.Method = value; }
        }

        // In milliseconds, for the whole request and for each read or write.
        public int TimeOut
        {
            get { return req.Timeout; }
            set { req.Timeout = value; req.ReadWriteTimeout = value; }
        }

        public string UserAgent
        {
            get { return req.UserAgent; }
            set { req.UserAgent = value; }
        }

        public string ContentType
        {
            get { return req.ContentType; }
            set { req.ContentType = value; }
        }

        public string Accept
        {
            get { return req.Accept; }
            set { req.Accept = value; }
        }

        public long ContentLength
        {
            get { return req.ContentLength; }
            set { req.ContentLength = value; }
        }

        public void AddHeader(string name, string value)
        {
            req.Headers.Add(name, value);
        }

        public void SetProxy(string host, int port, bool bypassLocal)
        {
            req.Proxy = new WebProxy(host, port) { BypassProxyOnLocal = bypassLocal };
        }

        public void SetProxy2(string host, int port, bool bypassLocal, string login, string password)
        {
            req.Proxy = new WebProxy(host, port) { BypassProxyOnLocal = bypassLocal, Credentials = new NetworkCredential(login, password) };
        }

        public Stream GetStream()
        {
            return requestStream = req.GetRequestStream();
        }

        // Closes the request stream, if one was opened, and waits for the response.
        public object GetResponse()
        {
            if (requestStream != null)
            {
                requestStream.Close();
                requestStream = null;
            }
            return req.GetResponse();
        }
    }

    public class WebResponse
    {
        private readonly Encoding encoding;

        public WebResponse(int codePage)
        {
            encoding = Encoding.GetEncoding(codePage);
        }

        // The System.Net.WebResponse from WebRequest.GetResponse.
        public object Value { get; set; }

        // The whole body, decoded with the code page.
        public string GetString()
        {
            using (var reader = new StreamReader(((System.Net.WebResponse)Value).GetResponseStream(), encoding))
                return reader.ReadToEnd();
        }

        public void Close()
        {
            (Value as System.Net.WebResponse)?.Close();
        }
    }
}
