using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CamScan;
using CloudServer;
using Xunit;

namespace CamScan.Tests
{
    /// <summary>
    /// CloudHelper against the file server stand-in, a fresh one on a free local port for each test.
    /// </summary>
    public class CloudHelperTests : IDisposable
    {
        private readonly FileServer server;
        private readonly string url;

        public CloudHelperTests()
        {
            // Port 0 makes the OS pick a free port. The listener is stopped at once so that
            // FileServer can bind the same port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new FileServer(port, "scan@example.com", "secret");
            server.Start();
            url = "http://127.0.0.1:" + port + "/api2/";
        }

        public void Dispose()
        {
            // Each test has its own server, and stopping it here frees the port.
            server.Stop();
        }

        [Fact]
        public void UploadFlow_StoresTheFileOnTheServer()
        {
            string path = Path.Combine(Path.GetTempPath(), "cloud_" + Guid.NewGuid().ToString("N") + ".jpg");
            // The file is uploaded and then compared byte for byte, so any change to these bytes
            // on the way fails the test.
            byte[] data = { 0xFF, 0xD8, 0x00, 0x0D, 0x0A, 0x2D, 0x2D, 0xFF, 0xD9 };
            File.WriteAllBytes(path, data);
            try
            {
                // PingApi is the only call that is given the server url, so each test calls it
                // before anything else.
                Assert.True(CloudHelper.PingApi(url));
                Assert.True(CloudHelper.GetToken("scan@example.com", "secret"));
                List<ListLibsInfo> libs = CloudHelper.ListLibs();
                Assert.Single(libs);

                CloudHelper.UploadFile(libs[0].id, path);

                // The server stores the file under its bare name with a leading "/", that is, at
                // the root of the first library.
                Assert.Equal(data, server.Repos[libs[0].id].Files["/" + Path.GetFileName(path)]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CreateAndDeleteAccount_TargetTheNamedUser()
        {
            Assert.True(CloudHelper.PingApi(url));
            Assert.True(CloudHelper.GetToken("scan@example.com", "secret"));

            Assert.True(CloudHelper.CreateAccount());
            // CreateAccount takes no arguments, so this token comes from the account that it
            // creates by itself.
            Assert.True(CloudHelper.GetToken("second.user@company.example", "<password>"));

            CloudHelper.DeleteAccount("second.user@company.example");
            // Once the account is deleted, the same credentials give no token.
            Assert.False(CloudHelper.GetToken("second.user@company.example", "<password>"));
        }

        [Fact]
        public void GetToken_WrongPassword_IsFalse()
        {
            Assert.True(CloudHelper.PingApi(url));
            Assert.False(CloudHelper.GetToken("scan@example.com", "wrong"));
        }

        [Fact]
        public void CallsWithoutATokenOfTheServer_AreRefused()
        {
            // this server has issued no token yet
            Assert.True(CloudHelper.PingApi(url));
            Assert.False(CloudHelper.AuthPingApi());
            // When the call is refused, ListLibs gives null and not an empty list.
            Assert.Null(CloudHelper.ListLibs());
        }
    }
}
