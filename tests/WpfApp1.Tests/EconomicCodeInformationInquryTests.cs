/*
 * Runs the economic code lookup against the tax information stub, started once for this test class
 * and shared through IClassFixture. TaxInfoStub picks a free loopback port, starts
 * TaxInfoService.dll under dotnet with that URL as prefix, and waits for the stub's first output
 * line. Each test sets TAXINFO_URL, then checks the return code and title: 0 and the whole title
 * for a held number, -1 and an empty title for an unknown one, -2 and an empty title when nothing
 * listens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using WpfApp1;
using Xunit;

namespace WpfApp1.Tests
{
    /// <summary>
    /// Starts the tax information stub on a free loopback port for the lookup tests.
    /// </summary>
    public sealed class TaxInfoStub : IDisposable
    {
        private readonly Process process;

        public string Url { get; }

        public TaxInfoStub()
        {
            // Url has no trailing slash; the "/" is added only for the listener prefix, which
            // HttpListener requires to end in a slash.
            Url = $"http://127.0.0.1:{FreePort()}";
            process = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "TaxInfoService.dll"), Url + "/" },
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            // The stub prints its first line once it listens.
            process.StandardOutput.ReadLine();
        }

        public static int FreePort()
        {
            // Port 0 makes the system assign an unused port, which LocalEndpoint then reports;
            // stopping the listener frees that port for the caller to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The stub serves requests in an endless loop and never exits by itself, so it has to
            // be killed.
            process.Kill();
            process.Dispose();
        }
    }

    // One class, since TAXINFO_URL is process-wide.
    public class EconomicCodeInformationInquryTests : IClassFixture<TaxInfoStub>
    {
        private readonly TaxInfoStub stub;

        public EconomicCodeInformationInquryTests(TaxInfoStub stub)
        {
            this.stub = stub;
        }

        [Fact]
        public void HeldNumber_GivesWholeTitle()
        {
            Environment.SetEnvironmentVariable("TAXINFO_URL", stub.Url);
            int result = EconomicCodeInformationInqury.InquryEconomicCodeInformation("10100000001", out string title);
            Assert.Equal(0, result);
            Assert.Equal("شرکت نمونه پارس", title);
        }

        [Fact]
        public void UnknownNumber_GivesNotFound()
        {
            Environment.SetEnvironmentVariable("TAXINFO_URL", stub.Url);
            int result = EconomicCodeInformationInqury.InquryEconomicCodeInformation("99999999999", out string title);
            Assert.Equal(-1, result);
            Assert.Equal("", title);
        }

        [Fact]
        public void ClosedPort_GivesNoConnection()
        {
            // A port just freed by FreePort has no listener, so the lookup cannot connect.
            Environment.SetEnvironmentVariable("TAXINFO_URL", $"http://127.0.0.1:{TaxInfoStub.FreePort()}");
            int result = EconomicCodeInformationInqury.InquryEconomicCodeInformation("10100000001", out string title);
            Assert.Equal(-2, result);
            Assert.Equal("", title);
        }
    }
}
