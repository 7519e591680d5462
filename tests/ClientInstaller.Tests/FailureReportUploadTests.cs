/*
 * Tests the multipart upload used to send a failure report, against a local HttpListener that
 * captures one request and answers "stored". The listener runs on a background task while the
 * upload call blocks on this thread. Content type and body are then checked for each form field
 * and for the attached log file.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BrilaLix.ClientInstaller;
using BrilaLix.hyperDroid.ClientCommon.Http;
using Xunit;

namespace ClientInstaller.Tests
{
    public class FailureReportUploadTests : InstallerTestBase
    {
        [Fact]
        public async Task MultipartPostCarriesTheFieldsAndTheFile()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped so
            // HttpListener can take that port.
            TcpListener portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();
            // HttpListener prefixes must end with a slash, so the URL ends with "/stats/".
            string url = string.Format("http://localhost:{0}/stats/", port);
            string logFile = Path.Combine(mWorkDir, "ClientInstaller.log");
            WriteFile(logFile, "the installer's log");
            // The fields as ReportInstallFailure.ReportFailure gathers them.
            Dictionary<string, string> inputData = ReportInstallFailure.GetUserData();
            inputData.Add("install_status", "FAILED");
            inputData.Add("failure_reason", "ENGINE_INSTALL_FAILED");

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // GetContext blocks until a request arrives, so the server runs on its own task
                // while the upload call below waits for the reply.
                Task<string> received = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string contentTypeAndBody = context.Request.ContentType + "\n" + body;
                    byte[] reply = Encoding.UTF8.GetBytes("stored");
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    // Closing the response ends it, so the uploader's read of "stored" can
                    // complete.
                    context.Response.Close();
                    return contentTypeAndBody;
                });

                string response = Client.HTTPGaeFileUploader(url, inputData, null, logFile, "text/plain", false, "");

                Assert.Equal("stored", response);
                // The request is awaited only after the upload has returned, by which time the
                // server task has finished.
                string request = await received;
                Assert.StartsWith("multipart/form-data; boundary=", request);
                // Each form field is a part whose header is followed by a blank line, then the
                // value, then CRLF before the next boundary.
                Assert.Contains("name=\"install_status\"\r\n\r\nFAILED\r\n", request);
                Assert.Contains("name=\"failure_reason\"\r\n\r\nENGINE_INSTALL_FAILED\r\n", request);
                // user_time is not added here; it comes from the fields GetUserData gathers.
                Assert.Contains("name=\"user_time\"", request);
                // The file part takes its filename from the path's file name and its content type
                // from the "text/plain" argument.
                Assert.Contains("name=\"file\"; filename=\"ClientInstaller.log\"\r\nContent-Type: text/plain\r\n\r\nthe installer's log\r\n", request);
            }
        }
    }
}
