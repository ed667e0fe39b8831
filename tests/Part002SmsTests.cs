/*
 * Starts a separate gateway executable under mono on a free loopback port and waits until it
 * answers HTTP. Each test then calls ControllerSmsGatewayStatic.Send with one fixed message and
 * gateway settings built for that test. The gateway writes each accepted message as a file in the
 * per-instance outbox, which the tests read back. Dispose kills the process and deletes the
 * outbox.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.milato.cs4outlook.controllers;
using com.milato.cs4outlook.models.main.dataobjects;
using com.milato.cs4outlook.models.sms.dataobjects;
using Xunit;

namespace tests
{
    /// <summary>The transfer password sent as a text message through the configured HTTP gateway (its stand-in on a free port).</summary>
    // The process environment is shared: Part003Tests ends the processes started while it names its folder there.
    [Collection("Outlook stand-in process")]
    public class Part002SmsTests : IDisposable
    {
        private readonly string outbox = Path.Combine(Path.GetTempPath(), "t002sms-" + Guid.NewGuid().ToString("N"));
        private readonly Process gateway;
        private readonly string url;

        public Part002SmsTests()
        {
            // Binding to port 0 makes the system pick a free port. The listener is stopped at once
            // so the gateway can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            url = "http://127.0.0.1:" + port + "/send";
            string exe = Path.Combine(Root(), "stubs", "SmsGatewayStandIn", "bin", "Debug", "net48", "SmsGatewayStandIn.exe");
            gateway = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + outbox + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            // Retries every 100 ms while no connection is made (no response), for up to 300 tries.
            // Any HTTP response, even an error status, ends the wait. After the last try the first
            // filter no longer matches, so the exception leaves the constructor.
            for (int i = 0; ; i++)
                try { new WebClient().DownloadString(url); break; }
                catch (WebException e) when (e.Response == null && i < 300) { Thread.Sleep(100); }
                catch (WebException e) when (e.Response != null) { break; }
        }

        public void Dispose()
        {
            try { gateway.Kill(); gateway.WaitForExit(5000); } catch (Exception) { }
            try { Directory.Delete(outbox, true); } catch (Exception) { }
        }

        private static string Root(string dir = null)
        {
            dir = dir ?? AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries' folder to the first folder that holds suite.slnx,
            // which is the base for the gateway's path.
            return File.Exists(Path.Combine(dir, "suite.slnx")) ? dir : Root(Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)));
        }

        /// <summary>
        /// Each parameter is "name=value" split on '='. For "to={RecipientNumber}" the name is "to"
        /// and the value is "{RecipientNumber}"; a value holding another '=' would keep only the
        /// text before it.
        /// </summary>
        private SmsGatewaySettings Settings(string requestType, params string[] parameters) => new SmsGatewaySettings
        {
            GatewayUrl = url, RequestType = requestType, ContentType = "application/json", Encoding = "utf-8",
            ResponseType = "JSON", ResponseRegEx = "^OK$",
            JsonPropertySet = new JsonPropertySet { ResponsePropertyName = "status", ErrorPropertyName = "error" },
            Parameters = parameters.Select(p => p.Split('=')).Select(p => new ParameterSet { ParameterName = p[0], ParameterValue = p[1] }).ToList()
        };

        private static readonly SmsGatewayMessageObj Message = new SmsGatewayMessageObj("Alice", "+4911", "alice@example.com", "bob@example.org", "+49 170 1234",
            "31.12.2030", "20301231-ABC", "t1", "http://127.0.0.1", "Report", "s3cret pw");

        [Fact]
        public void PasswordMessageIsFilledFromTheTransferAndTakenByTheGateway()
        {
            // The placeholders are filled from Message: {RecipientNumber} becomes "+49 170 1234",
            // {EmailSubject} becomes "Report", {TrackingId} becomes "20301231-ABC" and {Password}
            // becomes "s3cret pw", as the outbox lines show.
            var response = ControllerSmsGatewayStatic.Send(Message, Settings("POST", "to={RecipientNumber}", "text=Password for {EmailSubject} ({TrackingId}): {Password}"));

            Assert.True(response.Success);
            var sent = File.ReadAllLines(Directory.GetFiles(outbox).Single());
            Assert.Contains("to: +49 170 1234", sent);
            Assert.Contains("text: Password for Report (20301231-ABC): s3cret pw", sent);
        }

        [Fact]
        public void GatewayRefusalIsReportedWithItsErrorText()
        {
            // GET, the parameters in the query; the gateway answers 400 with its error in JSON
            var response = ControllerSmsGatewayStatic.Send(Message, Settings("GET", "to={RecipientNumber}"));

            Assert.False(response.Success);
            Assert.Equal("ERROR", response.Result);
            Assert.Equal("missing parameter 'text'", response.ErrorMessage);
            // The refusal writes nothing; not even the outbox folder exists.
            Assert.False(Directory.Exists(outbox));
        }
    }
}
