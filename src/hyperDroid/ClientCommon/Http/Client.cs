/*
 * Sends the installer's HTTP requests and returns each response body as text. Every public call
 * builds its request through CreateRequest, which sets method, timeout, optional gzip decoding and
 * extra headers; a body is then written with WriteBody and the reply read with ReadResponse. Post
 * sends URL-encoded form fields, while HTTPGaeFileUploader assembles a whole multipart body in
 * memory first, so its length is known before sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace BrilaLix.hyperDroid.ClientCommon.Http
{
    /// <summary>
    /// The HTTP calls of the installer: a GET, a form POST, and the multipart upload of a file.
    /// Errors are thrown to the caller, which logs them.
    /// </summary>
    public static class Client
    {
        /// <summary>
        /// Sixty seconds, used by Post and the uploader; only Get takes its timeout from the
        /// caller.
        /// </summary>
        private const int DEFAULT_TIMEOUT_MS = 60000;

        /// <summary>
        /// vmName goes with the request as the "vmname" header, for the server to tell the
        /// engine instances apart.
        /// </summary>
        public static string Get(string url, Dictionary<string, string> headers, bool gzip, int timeoutMs, string vmName)
        {
            HttpWebRequest request = CreateRequest(url, "GET", headers, gzip, timeoutMs);
            // Set after the caller's headers, so it replaces any "vmname" entry they hold.
            request.Headers["vmname"] = vmName;
            return ReadResponse(request);
        }

        public static string Post(string url, Dictionary<string, string> fields)
        {
            HttpWebRequest request = CreateRequest(url, "POST", null, false, DEFAULT_TIMEOUT_MS);
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in fields)
            {
                // Pairs are joined with "&" after the first; keys and values are URL-encoded and a
                // null value is sent as empty, so {a: "x y", b: null} becomes "a=x+y&b=".
                body.AppendFormat("{0}{1}={2}", body.Length == 0 ? "" : "&",
                    HttpUtility.UrlEncode(field.Key), HttpUtility.UrlEncode(field.Value ?? ""));
            }
            request.ContentType = "application/x-www-form-urlencoded";
            WriteBody(request, Encoding.UTF8.GetBytes(body.ToString()));
            return ReadResponse(request);
        }

        /// <summary>
        /// Posts the fields and the file as one multipart/form-data form, the file under the name
        /// "file"; a non-empty errors text is sent as the field "errors". Returns the response.
        /// </summary>
        public static string HTTPGaeFileUploader(string url, Dictionary<string, string> fields,
            Dictionary<string, string> headers, string filePath, string contentType, bool gzip, string errors)
        {
            HttpWebRequest request = CreateRequest(url, "POST", headers, gzip, DEFAULT_TIMEOUT_MS);
            // The "N" format gives 32 hex digits without dashes, so the boundary is ten dashes
            // followed by those random digits.
            string boundary = "----------" + Guid.NewGuid().ToString("N");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            // A copy, so adding "errors" leaves the caller's dictionary unchanged; an "errors" key
            // already in fields is replaced.
            Dictionary<string, string> allFields = new Dictionary<string, string>(fields);
            if (!string.IsNullOrEmpty(errors))
            {
                allFields["errors"] = errors;
            }
            using (MemoryStream body = new MemoryStream())
            {
                foreach (KeyValuePair<string, string> field in allFields)
                {
                    WriteText(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n",
                        boundary, field.Key, field.Value));
                }
                // The file part comes after all text fields; only its file name, not its folder,
                // is sent.
                WriteText(body, string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
                    boundary, Path.GetFileName(filePath), contentType));
                byte[] file = File.ReadAllBytes(filePath);
                body.Write(file, 0, file.Length);
                // The closing delimiter is the boundary followed by two dashes.
                WriteText(body, string.Format("\r\n--{0}--\r\n", boundary));
                // The body is buffered whole, so it can be written with an exact ContentLength.
                WriteBody(request, body.ToArray());
            }
            return ReadResponse(request);
        }

        private static HttpWebRequest CreateRequest(string url, string method, Dictionary<string, string> headers, bool gzip, int timeoutMs)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = timeoutMs;
            if (gzip)
            {
                // Lets the framework decode gzip or deflate replies before ReadResponse reads
                // them.
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    request.Headers[header.Key] = header.Value;
                }
            }
            return request;
        }

        private static void WriteText(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteBody(HttpWebRequest request, byte[] body)
        {
            // HttpWebRequest needs ContentLength before the request stream is opened; closing the
            // stream completes the body.
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
        }

        private static string ReadResponse(HttpWebRequest request)
        {
            // GetResponse throws a WebException for error statuses, so only successful bodies are
            // returned.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
