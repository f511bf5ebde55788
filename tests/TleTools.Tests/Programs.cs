/*
 * Runs the built console program and a local Space-Track server as child processes under mono, so
 * tests can check what a run writes. Programs finds the repository root, picks a loopback port,
 * and starts a server, polling until it accepts connections. SpaceTrackFixture writes three
 * element sets, with epochs worked out from the current time, to a temp file and serves them with
 * fixed credentials; disposing it ends the server and deletes the file. ConsoleUser gives each
 * user a fresh root folder and runs the console once on construction. UseSpaceTrack has to come
 * before Run, because Run passes the saved URL in SPACETRACK_URL.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace TleTools.Tests
{
    /// <summary>
    /// The built programs in the repository's bin folder, and the servers the console jobs talk to.
    /// </summary>
    public static class Programs
    {
        /// <summary>
        /// Static fields initialize in text order, and Bin reads Root, so Root must stay above Bin.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly string Bin = Path.Combine(Root, "bin");

        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries' folder, which assumes they sit somewhere below the
            // folder holding TleTools.sln.
            while (!File.Exists(Path.Combine(dir.FullName, "TleTools.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        public static int FreePort()
        {
            // Port 0 makes the system choose a free port, and the listener is stopped so the
            // server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts a server and waits until it takes connections on the port; disposing it ends it.
        /// </summary>
        public static IDisposable StartServer(string fileName, string arguments, int port)
        {
            Server server = new Server(Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }));
            // 150 tries at 100 ms each gives the server about 15 seconds plus connect time.
            for (int i = 0; i < 150; i++)
            {
                try
                {
                    // The connection only probes the port; returning from inside the using still
                    // closes it.
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return server;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            // Ends a server that never listened, so it does not outlive the failed test.
            server.Dispose();
            throw new InvalidOperationException(fileName + " " + arguments + " did not start");
        }

        private sealed class Server : IDisposable
        {
            private readonly Process process;

            public Server(Process process)
            {
                this.process = process;
            }

            public void Dispose()
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    // Waiting makes sure the process has ended before callers delete files it may
                    // hold.
                    process.WaitForExit();
                }
                process.Dispose();
            }
        }

        /// <summary>
        /// A TLE epoch (yyddd.dddddddd) the given days before now.
        /// </summary>
        public static string Epoch(double daysAgo)
        {
            DateTime time = DateTime.UtcNow.AddDays(-daysAgo);
            // The year keeps two digits and the day of year counts from 1, which matches the Tle
            // reader's AddDays(day - 1). For example, 06:00 UTC on day 36 of a year ending in 24
            // gives "24" + "036.25000000". The 14 characters fill columns 19 to 32 after the
            // 18-character line-1 prefix.
            return (time.Year % 100).ToString("00") +
                   (time.DayOfYear + time.TimeOfDay.TotalDays).ToString("000.00000000", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The Space-Track stand-in, serving element sets with epochs inside the last 14 days.
    /// </summary>
    public sealed class SpaceTrackFixture : IDisposable
    {
        public const string UserName = "tle-user";
        public const string Password = "tle-password";

        public static readonly string[] Iss =
        {
            "0 ISS (ZARYA)",
            "1 25544U 98067A   " + Programs.Epoch(1) + "  .00016717  00000-0  10270-3 0  9990",
            "2 25544  51.6416 247.4627 0006703 130.5360 325.0288 15.50377579 12345"
        };

        public static readonly string[] Oscar7 =
        {
            "0 AO-07",
            "1 07530U 74089B   " + Programs.Epoch(2) + " -.00000035  00000-0  10000-3 0  9990",
            "2 07530 101.9800 300.0000 0012000 200.0000 160.0000 12.53660000 12345"
        };

        // Its mean motion grows fast enough to bring the perigee below the Earth's radius within
        // two days, not within a few hours.
        public static readonly string[] Decaying =
        {
            "0 DECAYING",
            "1 99001U 26001A   " + Programs.Epoch(0.5) + "  .50000000  00000-0  10000-3 0  9990",
            "2 99001  51.6000 100.0000 0001000  90.0000 270.0000 16.00000000 00010"
        };

        /// <summary>
        /// GetTempFileName creates an empty file, which WriteAllLines then overwrites.
        /// </summary>
        private readonly string dataFile = Path.GetTempFileName();
        private readonly IDisposable server;

        public string Url { get; private set; }

        public SpaceTrackFixture()
        {
            File.WriteAllLines(dataFile, Iss);
            File.AppendAllLines(dataFile, Oscar7);
            File.AppendAllLines(dataFile, Decaying);

            int port = Programs.FreePort();
            Url = "http://127.0.0.1:" + port;
            // Quotes keep paths with spaces intact, and the server takes its address, data file,
            // user name and password in that order.
            server = Programs.StartServer("mono", "\"" + Path.Combine(Programs.Bin, "SpaceTrackServer.exe") + "\" 127.0.0.1:" + port +
                                          " \"" + dataFile + "\" " + UserName + " " + Password, port);
        }

        public void Dispose()
        {
            server.Dispose();
            File.Delete(dataFile);
        }
    }

    /// <summary>
    /// One user of TleToolsConsole.exe, run as the README says: under mono with the winpaths
    /// library and a fresh WINPATHS_ROOT. The constructor makes the first run.
    /// </summary>
    public sealed class ConsoleUser : IDisposable
    {
        /// <summary>
        /// The "N" format drops hyphens, and each instance gets its own root, so parallel users
        /// never share data.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "tletools-" + Guid.NewGuid().ToString("N"));
        public readonly string FirstLog;
        private string spaceTrackUrl = "http://127.0.0.1:9";

        public ConsoleUser()
        {
            // Run, and so the constructor, asserts that the exit code is 0 and then reads the
            // LogFile.txt that the run wrote. SetOptions and UseSpaceTrack rely on the folders and
            // Options.txt being present.
            FirstLog = Run();
        }

        public string DataPath
        {
            get { return Path.Combine(Root, "C", "ProgramData", "TleTools"); }
        }

        public string OptionsFile
        {
            get { return Path.Combine(DataPath, "Configuration", "Options.txt"); }
        }

        /// <summary>
        /// Runs the console to its end and returns the LogFile.txt it wrote.
        /// </summary>
        public string Run()
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Programs.Bin, "TleToolsConsole.exe") + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.EnvironmentVariables["TERM"] = "dumb";
            // The preloaded library and WINPATHS_ROOT place the program's C:\ProgramData\TleTools
            // under Root, which is the folder DataPath names.
            info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(Programs.Bin, "libwinpaths.so");
            info.EnvironmentVariables["WINPATHS_ROOT"] = Root;
            info.EnvironmentVariables["SPACETRACK_URL"] = spaceTrackUrl;

            using (Process process = Process.Start(info))
            {
                process.StandardOutput.ReadToEnd();
                // Both streams are drained before WaitForExit, and the stderr text becomes the
                // assertion message when the exit code is not 0.
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, errors);
            }
            return File.ReadAllText(Path.Combine(DataPath, "LogFiles", "LogFile.txt"));
        }

        /// <summary>
        /// Sets options as the Options window saves them, passwords encrypted.
        /// </summary>
        public void SetOptions(params string[] keysAndValues)
        {
            var options = Files.ReadDictionaryFromFile(OptionsFile);
            // Arguments alternate key and value, so an odd count throws when the last key is read.
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                string key = keysAndValues[i];
                // Keys ending in "Password" are stored encrypted, the way the console expects to
                // read them back.
                options[key] = key.EndsWith("Password") ? StringEncrypt.Encrypt(keysAndValues[i + 1]) : keysAndValues[i + 1];
            }
            Files.WriteDictionaryToFile(options, OptionsFile);
        }

        /// <summary>
        /// Points the console at the stand-in with the right account and writes a Space Track list.
        /// </summary>
        public void UseSpaceTrack(SpaceTrackFixture spaceTrack, string listName, params string[] nameNoradLines)
        {
            spaceTrackUrl = spaceTrack.Url;
            SetOptions("Space Track User Name", SpaceTrackFixture.UserName, "Space Track Password", SpaceTrackFixture.Password);
            // WriteAllLines creates no folders, so SpaceTrackLists must already exist from an
            // earlier run.
            File.WriteAllLines(Path.Combine(DataPath, "SatData", "SpaceTrackLists", listName), nameNoradLines);
        }

        public string[] TleListNames(string listName)
        {
            // Only the satellite names of the parsed list are returned for comparison.
            return Files.ReturnTleDataList(TleListPath(listName)).ConvertAll(x => x.satName).ToArray();
        }

        public string TleListPath(string listName)
        {
            return Path.Combine(DataPath, "SatData", "TleLists", listName);
        }

        public void Dispose()
        {
            // Recursive delete removes everything the runs wrote under this user's root.
            Directory.Delete(Root, true);
        }
    }
}
