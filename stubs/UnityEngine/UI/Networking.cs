// Stands in for the Unity engine: UnityWebRequest (HTTP through HttpClient, file URLs read from disk), DownloadHandler, UnityWebRequestAsyncOperation.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];

        public byte[] data { get { return m_Data; } }

        // Decoded as UTF-8, as Unity does without a charset; a byte order mark stays in the text.
        public string text { get { return m_Data.Length > 0 ? Encoding.UTF8.GetString(m_Data) : ""; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_WebRequest;

        public override bool isDone { get { return m_WebRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        static HttpClient s_Client;

        string m_Url;
        string m_Method;
        byte[] m_Body;
        string m_ContentType;
        DownloadHandler m_DownloadHandler;
        bool m_IsDone;
        string m_Error;
        bool m_IsHttpError;
        bool m_IsNetworkError;

        // A partial URL is completed as Unity documents it for players: "//host/path" gets "http:",
        // "/path" gets "http://localhost".
        UnityWebRequest(string url, string method)
        {
            if (url.StartsWith("//"))
                url = "http:" + url;
            else if (url.StartsWith("/"))
                url = "http://localhost" + url;
            m_Url = url;
            m_Method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "GET");
            request.m_DownloadHandler = new DownloadHandler();
            return request;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.m_DownloadHandler = new DownloadHandler();
            if (formData != null)
            {
                request.m_Body = formData.data;
                request.m_ContentType = formData.headers["Content-Type"];
            }
            return request;
        }

        public string url { get { return m_Url; } }
        public DownloadHandler downloadHandler { get { return m_DownloadHandler; } }
        public bool isDone { get { return m_IsDone; } }
        public string error { get { return m_Error; } }
        public bool isHttpError { get { return m_IsHttpError; } }
        public bool isNetworkError { get { return m_IsNetworkError; } }

        // The request runs to its end here; the operation is done when this returns.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.m_WebRequest = this;
            if (m_IsDone)
                return operation;
            byte[] received = new byte[0];
            try
            {
                if (m_Url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    received = File.ReadAllBytes(FilePathFromUrl(m_Url));
                }
                else
                {
                    received = SendHttp();
                }
            }
            catch (Exception e)
            {
                // The error is the exception's own message, unlike Unity, whose network errors use
                // its own fixed descriptions such as "Cannot resolve destination host".
                m_Error = e.Message;
                m_IsNetworkError = true;
            }
            if (m_DownloadHandler != null)
                m_DownloadHandler.m_Data = received;
            m_IsDone = true;
            return operation;
        }

        byte[] SendHttp()
        {
            if (s_Client == null)
                s_Client = new HttpClient();
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(m_Method), new Uri(m_Url, UriKind.Absolute));
            if (m_Body != null)
            {
                message.Content = new ByteArrayContent(m_Body);
                if (m_ContentType != null)
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", m_ContentType);
            }
            using (HttpResponseMessage response = s_Client.Send(message))
            {
                MemoryStream body = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(body);
                int status = (int)response.StatusCode;
                if (status >= 400)
                {
                    m_IsHttpError = true;
                    m_Error = "HTTP/" + response.Version.ToString(2) + " " + status + " " + response.ReasonPhrase;
                }
                return body.ToArray();
            }
        }

        // "file:///" + "/home/a b/x" gives "file:////home/a b/x"; escapes such as %20 are decoded.
        static string FilePathFromUrl(string url)
        {
            string path = url.Substring("file:".Length).TrimStart('/');
            path = Uri.UnescapeDataString(path);
            if (!(path.Length > 1 && path[1] == ':'))
                path = "/" + path;
            return path;
        }

        // The request holds no connection once done; the received data stays readable.
        public void Dispose()
        {
        }

        // Unity's escaping of the UTF-8 bytes: space as '+', other reserved, control and non-ASCII bytes as %xx with lower-case hex.
        public static string EscapeURL(string s)
        {
            if (s == null)
                return null;
            if (s == "")
                return "";
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            const string hex = "0123456789abcdef";
            StringBuilder result = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == 32)
                    result.Append('+');
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                    result.Append('%').Append(hex[b >> 4]).Append(hex[b & 15]);
                else
                    result.Append((char)b);
            }
            return result.ToString();
        }

        // '+' becomes a space and %xx (either case) its byte; the bytes are then decoded as UTF-8.
        public static string UnEscapeURL(string s)
        {
            if (s == null)
                return null;
            if (s.IndexOf('%') < 0 && s.IndexOf('+') < 0)
                return s;
            byte[] input = Encoding.UTF8.GetBytes(s);
            MemoryStream output = new MemoryStream();
            for (int i = 0; i < input.Length; i++)
            {
                byte b = input[i];
                if (b == '+')
                    output.WriteByte(32);
                else if (b == '%' && i + 2 < input.Length && IsHex(input[i + 1]) && IsHex(input[i + 2]))
                {
                    output.WriteByte((byte)(HexValue(input[i + 1]) * 16 + HexValue(input[i + 2])));
                    i += 2;
                }
                else
                    output.WriteByte(b);
            }
            return Encoding.UTF8.GetString(output.ToArray());
        }

        static bool IsHex(byte b)
        {
            return (b >= '0' && b <= '9') || (b >= 'a' && b <= 'f') || (b >= 'A' && b <= 'F');
        }

        static int HexValue(byte b)
        {
            if (b <= '9')
                return b - '0';
            if (b <= 'F')
                return b - 'A' + 10;
            return b - 'a' + 10;
        }
    }
}
