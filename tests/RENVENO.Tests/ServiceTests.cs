/*
 * Runs the built RENVENO.exe end to end under mono-service and checks what it writes and logs.
 * StartService copies the binaries into the test's folder, writes a data.xml that points at its in
 * and out folders and a free port, and starts the service with its event log sent to the log
 * folder. Tests feed DISPLAY XML either as files in the in folder or through Post, then read the
 * results back through Written, Logged and WaitFor. Stop kills the pid in the lock file, and
 * Dispose kills whatever still runs and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace RENVENO.Tests
{
    // Each test starts the built RENVENO.exe under mono-service, as the README does, in a folder of
    // its own with its own data.xml, port and event log.
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// This is the reply to a well-formed post holding one DISPLAY, even when its id is
        /// rejected, so the reply alone does not prove that a file was written.
        /// </summary>
        private const string Received = "Basic: XML Data received and transformed. Number of DISPLAY elements: 1";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "renveno-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The port is picked at construction, so the port-in-use test can take it before the
        /// service starts.
        /// </summary>
        private readonly int port = FreePort();
        /// <summary>
        /// Either process may stay null, and Dispose skips those.
        /// </summary>
        private Process service, cloud;

        public ServiceTests()
        {
            // in feeds folder mode, out is copy_path, and log receives the event log files through
            // MONO_EVENTLOG_TYPE, which Start sets.
            foreach (string folder in new[] { "in", "out", "log" }) Directory.CreateDirectory(Path.Combine(dir, folder));
        }

        // Once a display is written, the stop comes while the listener waits for a request, or
        // during the delay between polls.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StopsWhenItsLockFileProcessIsKilled(bool usePost)
        {
            string display = Display("5", "C3", "Caisse 1", "MAX");
            // The file is written before the service starts, so in folder mode the first poll
            // finds it; in post mode the same XML is also posted.
            File.WriteAllText(Path.Combine(dir, "in", "display.xml"), display);
            StartService(usePost);
            if (usePost) Post(display);
            // Waiting for the save makes the stop come after real work.
            WaitFor(() => Logged("Data saved to") > 0);
            Stop();
            Assert.Equal(1, Logged("Service is stopping..."));
            // Any log entry containing Error fails the test, so stopping must not surface as an
            // error.
            Assert.Equal(0, Logged("Error"));
        }

        [Fact]
        public void PortInUseIsLoggedAndTheServiceStillStops()
        {
            // Binding the service's port on loopback first makes its HTTP listener fail to start.
            TcpListener taken = new TcpListener(IPAddress.Loopback, port);
            taken.Start();
            StartService(usePost: true);
            WaitFor(() => Logged("Error starting HTTP listener") > 0);
            // Stop still asserts exit code 0, so the listener failure must not break the shutdown.
            Stop();
            taken.Stop();
        }

        [Fact]
        public void PostedDisplayBecomesDisplayFile()
        {
            StartService(usePost: true);
            Assert.Equal(Received, Post(Display("7", "A12", "Caisse 3", "MAX")));
            XElement item = Written("7");
            // These are the expected values for id 7, ticket A12, label Caisse 3 and size MAX.
            Assert.Equal("27", item.Element("id").Value);
            Assert.Equal("A12", item.Element("ticket_number").Value);
            Assert.Equal("Caisse 3", item.Element("targetLocationLabel").Value);
            Assert.Equal("1", item.Element("structureId").Value);
        }

        [Fact]
        public void FolderModeWritesEachDisplayFileOnceAndSkipsOtherRoots()
        {
            File.WriteAllText(Path.Combine(dir, "in", "display.xml"), Display("5", "C3", "Caisse 1", "MAX"));
            // A root other than DISPLAY and a truncated DISPLAY must both give no output.
            File.WriteAllText(Path.Combine(dir, "in", "other.xml"), "<other id=\"9\"/>");
            File.WriteAllText(Path.Combine(dir, "in", "half.xml"), "<DISPLAY id=\"6\"><fields>");
            StartService(usePost: false);
            // The third poll starts once two whole passes are done.
            WaitFor(() => Logged("Running ProcessAndSendFiles") >= 3);
            Assert.Equal(new[] { "DISPLAY_5.xml" }, Directory.GetFiles(Path.Combine(dir, "out")).Select(Path.GetFileName));
            Assert.Equal("25", Written("5").Element("id").Value);
            // A single save across at least two passes shows that an unchanged file is not written
            // again.
            Assert.Equal(1, Logged("Data saved to"));
        }

        [Fact]
        public void SlotAlternatesOnChangeAndStaysOnUnchangedData()
        {
            StartService(usePost: true);
            Post(Display("3", "B7", "", "NOR"));
            // The repeat is unchanged data, so the count of Data saved to stays at one below.
            Post(Display("3", "B7", "", "NOR"));
            XElement item = Written("3");
            Assert.Equal("23", item.Element("id").Value);
            // An empty station-label gives Guichet plus the id as targetLocationLabel, and
            // stationlabel stays empty.
            Assert.Equal("Guichet 3", item.Element("targetLocationLabel").Value);
            Assert.Equal("", item.Element("stationlabel").Value);
            Assert.Equal(1, Logged("Data saved to"));
            Post(Display("3", "B8", "", "NOR"));
            // After the ticket changes to B8, the expected id goes from 23 to 13.
            Assert.Equal("13", Written("3").Element("id").Value);
            // A DISPLAY with no ticket is unchanged when posted again.
            string noTicket = "<DISPLAY id=\"4\"><fields/><window><size>NOR</size></window></DISPLAY>";
            Post(noTicket);
            Post(noTicket);
            Assert.Equal("24", Written("4").Element("id").Value);
        }

        [Fact]
        public void SizeNorGivesZeroAndAnUnknownSizeMinusOne()
        {
            StartService(usePost: true);
            Post(Display("1", "A1", "Caisse 1", "NOR"));
            Post(Display("2", "A2", "Caisse 2", "BIG"));
            Assert.Equal("0", Written("1").Element("structureId").Value);
            Assert.Equal("-1", Written("2").Element("structureId").Value);
        }

        [Fact]
        public void InvalidIdMalformedXmlAndOtherRequestsWriteNothing()
        {
            StartService(usePost: true);
            // An id containing a slash still gets the normal reply, but it yields only a log entry
            // and no file.
            Assert.Equal(Received, Post(Display("7/8", "A1", "Caisse 1", "MAX")));
            HttpWebRequest get = WebRequest.CreateHttp("http://localhost:" + port + "/");
            // The timeout keeps a stalled listener from hanging the test.
            get.Timeout = 5000;
            WebException refused = Assert.Throws<WebException>(() => get.GetResponse());
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)refused.Response).StatusCode);
            Assert.Equal(1, Logged("Invalid DISPLAY id: 7/8"));
            // Unclosed XML gets this error reply instead of the normal one.
            Assert.Equal("Error processing the XML data.", Post("<DISPLAY id=\"9\">"));
            // The search is recursive, so a file that the slash id placed in a subfolder would
            // also fail the test.
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "out"), "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void ChangedDisplayIsUploadedToTheCloud()
        {
            StartService(usePost: true, sendOnCloud: true, cloudPort: StartCloud());
            Post(Display("7", "A12", "Caisse 3", "MAX"));
            // The service sends the file's text, so a byte order mark in copy_path is not carried.
            Assert.Equal(File.ReadAllText(Path.Combine(dir, "out", "DISPLAY_7.xml")),
                File.ReadAllText(Path.Combine(dir, "cloud", "token_evtavel_selnozo", "display", "DISPLAY_7.xml")));
        }

        [Fact]
        public void RefusedCloudLoginStoresNothingAndTheServiceGoesOn()
        {
            // CloudWebApiStub accepts only user renveno with password renveno, so this login is
            // refused.
            StartService(usePost: true, sendOnCloud: true, cloudPort: StartCloud(), password: "wrong");
            Post(Display("7", "A12", "Caisse 3", "MAX"));
            // The second post still gets the normal reply, which shows that the failed upload did
            // not stop the listener.
            Assert.Equal(Received, Post(Display("8", "A13", "Caisse 4", "MAX")));
            // CloudWebApiStub creates folders under its storage only when it stores a file.
            Assert.False(Directory.Exists(Path.Combine(dir, "cloud")));
        }

        private void StartService(bool usePost, bool sendOnCloud = false, int cloudPort = 0, string password = "renveno")
        {
            foreach (string file in new[] { "RENVENO.exe", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file));
            // The paths in, out and display are relative and resolve against dir, because
            // mono-service runs there through -d.
            new XElement("data",
                new XElement("folder_on_server", "display"),
                new XElement("base_path", "in"),
                new XElement("use_post_function", usePost),
                new XElement("cloud_url", "http://localhost:" + cloudPort + "/"),
                new XElement("user", "renveno"),
                new XElement("password", password),
                new XElement("port", port),
                new XElement("copy_path", "out"),
                new XElement("must_send_on_cloud", sendOnCloud)).Save(Path.Combine(dir, "data.xml"));
            // --no-daemon keeps the service a child process that the test can wait on, and -l
            // names the lock file whose pid Stop kills.
            service = Start("mono-service", $"--no-daemon -d:{dir} -l:{dir}/lock RENVENO.exe");
            // Standard output is redirected in Start, so reading it asynchronously keeps a full
            // pipe from blocking the service.
            service.BeginOutputReadLine();
        }

        // Kills the process in the lock file, which runs OnStop, and waits for a clean exit.
        private void Stop()
        {
            // Trim drops the line end so that kill gets a bare pid.
            Process.Start("kill", File.ReadAllText(Path.Combine(dir, "lock")).Trim()).WaitForExit();
            Assert.True(service.WaitForExit(15000));
            Assert.Equal(0, service.ExitCode);
        }

        private int StartCloud()
        {
            int cloudPort = FreePort();
            // It is started with user and password renveno and stores files under dir/cloud.
            cloud = Start("mono", $"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CloudWebApiStub.exe")} {cloudPort} renveno renveno {dir}/cloud");
            // Its first line says it listens.
            cloud.StandardOutput.ReadLine();
            return cloudPort;
        }

        private Process Start(string program, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            // The variable is set for both processes, so every event log entry lands as a file
            // under log, where Logged reads it.
            info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(dir, "log");
            return Process.Start(info);
        }

        private string Post(string xml)
        {
            // Up to 50 failed attempts, 200 ms apart, are retried; when the 51st fails, the filter
            // is false and the WebException reaches the test.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/xml; charset=UTF8";
                        return client.UploadString("http://localhost:" + port + "/", xml);
                    }
                }
                // Until the service's listener is up.
                catch (WebException) when (attempt < 50)
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// The values go into the XML unescaped, so callers must pass XML-safe text.
        /// </summary>
        private static string Display(string id, string ticket, string label, string size) =>
            $"<DISPLAY id=\"{id}\"><fields><ticket>{ticket}</ticket><station-label>{label}</station-label></fields><window><size>{size}</size></window></DISPLAY>";

        /// <summary>
        /// Load throws when DISPLAY_id.xml is missing, which fails the calling test.
        /// </summary>
        private XElement Written(string id) => XDocument.Load(Path.Combine(dir, "out", "DISPLAY_" + id + ".xml")).Root.Element("item");

        // Each event log entry is a file whose last line is the message.
        private int Logged(string message) =>
            Directory.GetFiles(Path.Combine(dir, "log"), "*.log", SearchOption.AllDirectories).Count(file => File.ReadAllText(file).Contains(message));

        private static void WaitFor(Func<bool> condition)
        {
            // With 100 tries 200 ms apart, the wait gives up after about 20 seconds, and the final
            // check makes a condition that never holds fail the assertion.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(200);
            Assert.True(condition());
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back and released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        public void Dispose()
        {
            // Only processes still running are killed; the service is normally gone already after
            // Stop.
            foreach (Process process in new[] { service, cloud }.Where(process => process != null && !process.HasExited))
            {
                process.Kill();
                process.WaitForExit();
            }
            // The folder is deleted after the processes are gone, removing the copied binaries,
            // logs and outputs.
            Directory.Delete(dir, true);
        }
    }
}
