/*
 * Tests the update check and the date-format helpers by temporarily replacing process-wide state.
 * The update tests point the default web proxy at a loopback port, and the date test overwrites
 * the saved date format setting. Each test restores what it changed in a finally block, so a
 * failed assertion does not leak that state into later tests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Phistory.Tests
{
    public class UtilTests
    {
        [Theory]
        [InlineData("1.0.1", "1.0.1")]
        [InlineData("1.0.0", null)]
        [InlineData("0.9.10", null)]
        public void TheUpdateCheckOffersOnlyANewerVersion(string served, string expected)
        {
            // The theory data assume the running version is 1.0.0, so only the served "1.0.1"
            // counts as newer.
            Assert.Equal("1.0.0", Util.GetVersionString());
            // Port 0 lets the system choose a free port, which is then read back from
            // LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IWebProxy savedProxy = WebRequest.DefaultWebProxy;
            // The resource URL stays as it is; the request goes through this listener as a proxy.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            try
            {
                // The fake server runs on its own task because CheckLatestVersion waits for the
                // reply. The server keeps the request line, skips the headers up to the blank
                // line, and replies with served as the body. Content-Length is served.Length,
                // which matches the byte count because the text is ASCII.
                Task<string> request = Task.Run(() =>
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        string requestLine = reader.ReadLine();
                        while (reader.ReadLine() != "") { }
                        byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\nContent-Length: "
                            + served.Length + "\r\nConnection: close\r\n\r\n" + served);
                        stream.Write(response, 0, response.Length);
                        return requestLine;
                    }
                });

                Assert.Equal(expected, Util.CheckLatestVersion());
                // A request sent through a proxy carries the absolute URL in its request line.
                // Reading Result also waits for the server task to finish.
                Assert.Contains(Properties.Resources.LatestVersionURL, request.Result);
            }
            finally
            {
                WebRequest.DefaultWebProxy = savedProxy;
                listener.Stop();
            }
        }

        [Fact]
        public void TheUpdateCheckGivesNullWhenTheServerCannotBeReached()
        {
            // Starting and then stopping the listener yields a port that nothing listens on, so
            // the connection is refused and the check must return null.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            IWebProxy savedProxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
            try
            {
                Assert.Null(Util.CheckLatestVersion());
            }
            finally
            {
                WebRequest.DefaultWebProxy = savedProxy;
            }
        }

        [Theory]
        [InlineData("MM-dd-yyyy", "MM-dd", "MM-yyyy")]
        [InlineData("dd-MM-yyyy", "dd-MM", "MM-yyyy")]
        [InlineData("yyyy-MM-dd", "MM-dd", "yyyy-MM")]
        public void ShortDateFormatsFollowTheSetting(string setting, string monthDate, string yearMonth)
        {
            string saved = Properties.Settings.Default.dateFormat;
            Properties.Settings.Default.dateFormat = setting;
            try
            {
                // For example, with the setting "dd-MM-yyyy" the expected short forms are "dd-MM"
                // and "MM-yyyy", and the full form is the setting itself.
                Assert.Equal(monthDate, Util.GetMonthDateString());
                Assert.Equal(yearMonth, Util.GetYearMonthString());
                Assert.Equal(setting, Util.GetYearMonthDateString());
            }
            finally
            {
                Properties.Settings.Default.dateFormat = saved;
            }
        }
    }
}
