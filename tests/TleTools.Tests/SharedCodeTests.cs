/*
 * Exercises the shared static helpers (Files, Web, StringEncrypt) against real files and a local
 * HTTP server. xUnit builds a new instance for each test, so each test gets its own temporary
 * folder, made in the constructor and deleted in Dispose. The tests cover reading TLE files in
 * three-line groups, round trips of name and NORAD lists and option dictionaries, parsing the web
 * source list, and downloading TLE lists. Each write helper here returns false when it succeeds
 * and true when it fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

namespace TleTools.Tests
{
    /// <summary>
    /// The shared code the desktop program's windows rest on, called as they call it.
    /// </summary>
    public sealed class SharedCodeTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form gives each test its own folder, so tests running at the same time
        /// never share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "tletools-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Keeps the fixture's two element lines but puts a known name on the first line, so the
        /// assertions can match names exactly.
        /// </summary>
        private static readonly string[] Iss = { "ISS (ZARYA)", SpaceTrackFixture.Iss[1], SpaceTrackFixture.Iss[2] };
        private static readonly string[] Oscar7 = { "AO-07", SpaceTrackFixture.Oscar7[1], SpaceTrackFixture.Oscar7[2] };

        public SharedCodeTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes subfolders and everything the test wrote.
            Directory.Delete(folder, true);
        }

        // The Space Track Lists window reads web lists and seeds its first list from Celestrak-Amateur.txt
        [Fact]
        public void TleFilesAreReadInThreesDroppingAnIncompleteGroup()
        {
            string file = Path.Combine(folder, "Celestrak-Amateur.txt");
            // Between the two valid groups go a blank line and a four-line block that does not
            // parse as TLE lines; the expected result shows both are dropped and reading picks up
            // again at AO-07.
            File.WriteAllLines(file, Iss.Concat(new[] { "", "BROKEN", "1 1", "2 2" }).Concat(Oscar7));

            List<TleData> tleList = Files.ReturnTleDataList(file);

            Assert.Equal(new[] { "ISS (ZARYA)", "AO-07" }, tleList.Select(x => x.satName));
            Assert.Equal(Oscar7[2], tleList[1].line2);
            // The NORAD number is kept as a string, so AO-07's leading zero survives as "07530".
            Assert.Equal(new[] { "25544", "07530" }, Files.ReturnNameNoradList(tleList).Select(x => x.noradNumber));
            // A missing file gives an empty list here, while the name/NORAD reader returns null
            // for the same case.
            Assert.Empty(Files.ReturnTleDataList(Path.Combine(folder, "missing.txt")));
        }

        // The Space Track Lists window's Save, read back by the window and by the console
        [Fact]
        public void NameNoradListsRoundTripThroughTheirFile()
        {
            string file = Path.Combine(folder, "List.txt");
            List<NameNoradData> list = new List<NameNoradData>
            {
                new NameNoradData { satName = "ISS (ZARYA)", noradNumber = "25544" },
                new NameNoradData { satName = "AO-07", noradNumber = "07530" }
            };

            // False means the write worked.
            Assert.False(Files.WriteNameNoradListToFile(list, file));
            // A blank line and a whitespace-padded line with no comma are appended; the next
            // assert shows the reader skips both.
            File.AppendAllText(file, "\n  x \n");

            // This passes only if NameNoradData compares by value, since the reader builds new
            // instances.
            Assert.Equal(list, Files.ReturnNameNoradListFromFile(file));
            Assert.Equal(new[] { "25544", "07530" }, Files.ReturnNoradStringArrayFromList(list));
            Assert.Null(Files.ReturnNameNoradListFromFile(Path.Combine(folder, "missing.txt")));
        }

        // File > Advanced and the Options window save Options.txt, which the console reads
        [Fact]
        public void OptionsRoundTripThroughTheirFile()
        {
            string file = Path.Combine(folder, "Options.txt");
            Dictionary<string, string> options = new Dictionary<string, string>
            {
                { "Advanced", "True" }, { "TLE Check Offset", "2" }, { "FTP Destination", "" }
            };

            Assert.False(Files.WriteDictionaryToFile(options, file));

            // The empty "FTP Destination" value must survive the round trip as an empty string.
            Assert.Equal(options, Files.ReadDictionaryFromFile(file));
            // The parent folder does not exist, so the write fails and returns true; the helper
            // does not create folders.
            Assert.True(Files.WriteDictionaryToFile(options, Path.Combine(folder, "missing", "Options.txt")));
        }

        // Update Web Lists and the Web Lists window read WebDataSources.txt
        [Fact]
        public void WebDataSourcesSkipCommentAndBlankLines()
        {
            // The code joins the folder and file name with a backslash, which on Linux is part of one file name.
            string dataPath = Path.Combine(folder, "TleTools");
            // The lines cover a "-" comment line, a blank line, and padded fields that should come
            // back trimmed.
            File.WriteAllLines(dataPath + @"\Configuration\WebDataSources.txt", new[]
            {
                "- URL, File Name, YES or NO",
                "http://example.test/amateur.txt, Celestrak-Amateur.txt, YES",
                "http://example.test/weather.txt,  Weather.txt , NO",
                "",
                "http://example.test/after-blank.txt, After.txt, YES"
            });

            // Takes the data root and builds both the Configuration path and the SatData\WebLists
            // paths from it.
            List<WebSourcesData> sources = Files.ReturnWebDataSourceList(dataPath);

            Assert.Equal(3, sources.Count);
            Assert.Equal("http://example.test/amateur.txt", sources[0].webUrl);
            Assert.Equal(dataPath + @"\SatData\WebLists\Celestrak-Amateur.txt", sources[0].localFileName);
            Assert.Equal("YES", sources[0].check);
            Assert.Equal(dataPath + @"\SatData\WebLists\Weather.txt", sources[1].localFileName);
            Assert.Equal("NO", sources[1].check);
            Assert.Equal("http://example.test/after-blank.txt", sources[2].webUrl);
        }

        // Update Web Lists downloads each web list, then writes it for the Space Track Lists window
        [Fact]
        public void WebListsAreDownloadedSkippingAllFileHeadersAndBlankLinesDroppingMalformedBlocksAndRefusingRedirects()
        {
            int port = Programs.FreePort();
            string url = "http://127.0.0.1:" + port + "/";
            string[] allFile = new[] { "Header line one", "Header line two" }.Concat(Iss).Concat(Oscar7).ToArray();
            // Junk lines sit between the two valid groups to test recovery after a malformed
            // block.
            string[] malformed = Iss.Concat(new[] { "NOT A TLE", "   ", "x 1", "y 2" }).Concat(Oscar7).ToArray();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serves one request at a time until the listener stops. /moved.txt redirects to
            // /sats.all, /sats.all returns the headed list, and any other path returns the
            // malformed list.
            Thread server = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        // Stop makes the blocked GetContext throw, and returning here ends the
                        // server thread.
                        return;
                    }
                    string path = context.Request.Url.AbsolutePath;
                    if (path == "/moved.txt")
                    {
                        context.Response.Redirect(url + "sats.all");
                        context.Response.Close();
                        continue;
                    }
                    // Lines are joined with CRLF, as downloaded TLE files often are.
                    byte[] body = Encoding.ASCII.GetBytes(string.Join("\r\n", path == "/sats.all" ? allFile : malformed));
                    // Only /chunked.txt is sent without a Content-Length, so the reader must
                    // handle both framings.
                    context.Response.SendChunked = path == "/chunked.txt";
                    if (!context.Response.SendChunked)
                        context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            server.Start();

            try
            {
                List<TleData> all = Web.LoadTleDataList(url + "sats.all");
                Assert.Equal(new[] { "ISS (ZARYA)", "AO-07" }, all.Select(x => x.satName));
                Assert.Equal(Iss[1], all[0].line1);

                Assert.Equal(new[] { "ISS (ZARYA)", "AO-07" }, Web.LoadTleDataList(url + "malformed.txt").Select(x => x.satName));
                Assert.Equal(new[] { "ISS (ZARYA)", "AO-07" }, Web.LoadTleDataList(url + "chunked.txt").Select(x => x.satName));
                // The redirect is not followed, so the result is empty even though its target
                // holds valid data.
                Assert.Empty(Web.LoadTleDataList(url + "moved.txt"));

                string file = Path.Combine(folder, "Celestrak-Amateur.txt");
                Assert.False(Web.WriteTleDataSourceFile(all, file));
                // Reading the written file back gives the same list, so the writer's format
                // matches Files' three-line reader.
                Assert.Equal(all, Files.ReturnTleDataList(file));
                Assert.True(Web.WriteTleDataSourceFile(all, Path.Combine(folder, "missing", "list.txt")));
            }
            finally
            {
                // Runs even when an assertion fails, freeing the port and ending the server
                // thread.
                listener.Stop();
            }
        }

        // The Options window stores passwords that the console decrypts
        [Fact]
        public void PasswordsRoundTripThroughStringEncrypt()
        {
            // The non-ASCII "ä" checks that the text encoding survives encryption and decryption.
            string stored = StringEncrypt.Encrypt("pässword 1");

            Assert.NotEqual("pässword 1", stored);
            Assert.Equal("pässword 1", StringEncrypt.Decrypt(stored));
        }
    }
}
