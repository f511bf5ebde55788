/*
 * Runs the console program end to end, as a user would start it, and checks the log text each run
 * returns and the files it leaves in a per-test data folder. Each test builds a ConsoleUser in a
 * using block, so its setup is disposed when the test ends. xUnit builds one SpaceTrackFixture for
 * the class and hands it to every test through the constructor. A typical test points a list at
 * the local Space-Track server with UseSpaceTrack, changes Options.txt with SetOptions, calls Run
 * and matches fixed log lines; the FTP and email tests also start Python servers on local ports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace TleTools.Tests
{
    /// <summary>
    /// The console's jobs and the rules they rest on, through TleToolsConsole.exe as a user starts it.
    /// </summary>
    public class ConsoleJobsTests : IClassFixture<SpaceTrackFixture>
    {
        private readonly SpaceTrackFixture spaceTrack;

        public ConsoleJobsTests(SpaceTrackFixture spaceTrack)
        {
            this.spaceTrack = spaceTrack;
        }

        [Fact]
        public void FirstRunCreatesTheDataFoldersAndSeedsTheSettingsWithoutOverwritingThem()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                // No Run call comes before these checks, so building the ConsoleUser is enough to
                // create the folders and seed the files checked here.
                foreach (string folder in new[] { "SatData/WebLists", "SatData/SpaceTrackLists", "SatData/SpaceTrackTleLists",
                                                  "SatData/TleLists", "Configuration", "LogFiles" })
                {
                    Assert.True(Directory.Exists(Path.Combine(user.DataPath, folder)), folder);
                }

                string resources = Path.Combine(Programs.Root, "TleTools", "src", "Resources");
                foreach (string file in new[] { "Options.txt", "WebDataSources.txt" })
                {
                    // The seeded Options.txt and WebDataSources.txt must match the Resources
                    // copies line for line.
                    Assert.Equal(File.ReadAllLines(Path.Combine(resources, file)),
                                 File.ReadAllLines(Path.Combine(user.DataPath, "Configuration", file)));
                }

                user.SetOptions("Sort", "False");
                user.Run();
                // After a later run Sort is still False, so a run does not reseed Options.txt over
                // a value the user changed.
                Assert.Equal("False", Files.ReadDictionaryFromFile(user.OptionsFile)["Sort"]);
            }
        }

        // Also a number Space Track has no set for
        [Fact]
        public void UpdateWritesEachListWithTheSetsFromSpaceTrackUnderTheListsNames()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                user.UseSpaceTrack(spaceTrack, "Amateur.txt", "ISS, 25544", "OSCAR 7, 07530");
                // Mixed.txt is written directly in the "name, number" form and pairs a known
                // number with 99999, for which the server has no set.
                File.WriteAllLines(Path.Combine(user.DataPath, "SatData", "SpaceTrackLists", "Mixed.txt"),
                                   new[] { "ISS, 25544", "NOT THERE, 99999" });

                string log = user.Run();

                Assert.Contains("TLE data sets downloaded from Space Track for all 2 satellites.", log);
                Assert.Equal(new[] { "ISS", SpaceTrackFixture.Iss[1], SpaceTrackFixture.Iss[2],
                                     "OSCAR 7", SpaceTrackFixture.Oscar7[1], SpaceTrackFixture.Oscar7[2] },
                             File.ReadAllLines(user.TleListPath("Amateur.txt")));
                // The Space Track copy keeps the reply as sent: it opens with the server's own
                // name line, "0 AO-07", because number 07530 comes before 25544.
                Assert.StartsWith("0 AO-07", File.ReadAllText(Path.Combine(user.DataPath, "SatData", "SpaceTrackTleLists", "Amateur.txt")));

                Assert.Contains("NOT THERE [99999] - No TLE data returned from Space Track.", log);
                // Mixed.txt is still written with only ISS in it; the number without a set is
                // dropped, with the log line above, rather than stopping the list.
                Assert.Equal(new[] { "ISS" }, user.TleListNames("Mixed.txt"));
            }
        }

        [Fact]
        public void TleCheckFindsTheDecayingSetAndRemovesItOnlyWhenDeleteBadTlesIsOn()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                user.UseSpaceTrack(spaceTrack, "Check.txt", "ISS, 25544", "DECAYING, 99001");

                string log = user.Run();
                // The seeded options give a check offset of +2 days with Delete Bad TLEs on, so
                // the first run removes DECAYING.
                Assert.Contains("-- DECAYING Problem detected in TLE Check (offset +2 day(s))", log);
                Assert.Contains("-- DECAYING Removed from TLE list.", log);
                Assert.Contains("TLE Check: 1 of 2 TLE data sets OK (offset +2 day(s))", log);
                Assert.Equal(new[] { "ISS" }, user.TleListNames("Check.txt"));

                user.SetOptions("Delete Bad TLEs", "False");
                log = user.Run();
                Assert.Contains("-- DECAYING NOT removed from TLE list.", log);
                // With Delete Bad TLEs off the set stays, and the names come out DECAYING before
                // ISS, in the name order that Sort gives.
                Assert.Equal(new[] { "DECAYING", "ISS" }, user.TleListNames("Check.txt"));

                user.SetOptions("TLE Check Offset", "0");
                log = user.Run();
                // At offset 0 the same DECAYING set passes, so it fails only when checked two days
                // ahead.
                Assert.Contains("TLE Check: All 2 TLE data sets OK (offset +0 day(s))", log);
            }
        }

        [Fact]
        public void FileCopyCopiesTheListToEachPathAndReportsAFailingOne()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                user.UseSpaceTrack(spaceTrack, "Amateur.txt", "ISS, 25544");
                Directory.CreateDirectory(Path.Combine(user.Root, "C", "TleCopies", "One"));
                Directory.CreateDirectory(Path.Combine(user.Root, "C", "TleCopies", "Two"));
                // The C:\ paths are read back from Root/C, where this setup places them. Path 2
                // ends in a backslash, yet the log shows a single one before the file name. Path
                // 3's missing folder fails on its own while the other copies still succeed.
                user.SetOptions("File Copy Path 1", @"C:\TleCopies\One", "File Copy Path 2", @"C:\TleCopies\Two\",
                                "File Copy Path 3", @"C:\NoSuchFolder");

                string log = user.Run();

                string written = File.ReadAllText(user.TleListPath("Amateur.txt"));
                Assert.Contains(@"File Copy OK TO: C:\TleCopies\One\Amateur.txt", log);
                Assert.Equal(written, File.ReadAllText(Path.Combine(user.Root, "C", "TleCopies", "One", "Amateur.txt")));
                Assert.Contains(@"File Copy OK TO: C:\TleCopies\Two\Amateur.txt", log);
                Assert.Equal(written, File.ReadAllText(Path.Combine(user.Root, "C", "TleCopies", "Two", "Amateur.txt")));
                Assert.Contains(@"-- ERROR -- File Copy TO: C:\NoSuchFolder\Amateur.txt", log);
            }
        }

        [Fact]
        public void FtpUploadsTheListToTheServerAndReportsAnEmptyDestination()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                string ftpFolder = Path.Combine(user.Root, "ftp");
                Directory.CreateDirectory(ftpFolder);
                int port = Programs.FreePort();
                // pyftpdlib serves ftpFolder on the free port with write permission (-w) for one
                // account, whose credentials are then put in the options.
                using (Programs.StartServer("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + port +
                                                          " -u ftp-user -P ftp-password -w -d \"" + ftpFolder + "\"", port))
                {
                    user.UseSpaceTrack(spaceTrack, "Amateur.txt", "ISS, 25544");
                    user.SetOptions("FTP", "True", "FTP Destination", "ftp://127.0.0.1:" + port,
                                    "FTP User Name", "ftp-user", "FTP Password", "ftp-password");

                    string log = user.Run();

                    // ClosingData is the status expected after a good upload, and the file on the
                    // server must equal the local TLE list.
                    Assert.Contains("FTP Upload OK  (response.StatusCode: ClosingData)", log);
                    Assert.Equal(File.ReadAllText(user.TleListPath("Amateur.txt")),
                                 File.ReadAllText(Path.Combine(ftpFolder, "Amateur.txt")));

                    user.SetOptions("FTP Destination", "");
                    // An empty destination is logged as an error, with ERROR in place of a status
                    // code.
                    Assert.Contains("-- ERROR -- FTP TRANSFER (response.StatusCode: ERROR)", user.Run());
                }
            }
        }

        [Fact]
        public void EmailSendsTheLogAndOnlyErrorsSendsNothingWithoutErrors()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                string certificates = Path.Combine(Programs.Bin, "smtp-certs");
                // The script writes a certificate and key into smtp-certs, and WaitForExit holds
                // the test until it finishes, before the server below starts.
                Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(Programs.Root, "stubs", "smtp_certs.sh") + "\" \"" + certificates + "\"")
                              { UseShellExecute = false }).WaitForExit();
                string maildir = Path.Combine(user.Root, "mail");
                // The SMTP server gets port 25, the certificate and key, one user name and
                // password, and maildir as arguments; sent mail is read back from maildir/new.
                using (Programs.StartServer("/usr/bin/python3", "\"" + Path.Combine(Programs.Root, "stubs", "smtp_server.py") +
                                                           "\" \"" + Path.Combine(certificates, "localhost.pem") + "\" \"" +
                                                           Path.Combine(certificates, "localhost.key") + "\" mail-user mail-password \"" + maildir + "\"", 25))
                {
                    user.UseSpaceTrack(spaceTrack, "Amateur.txt", "ISS, 25544");
                    user.SetOptions("Email", "True", "SMTP Server", "localhost", "Email Address", "tle@localhost",
                                    "Email User Name", "mail-user", "Email Password", "mail-password");

                    string log = user.Run();
                    Assert.Contains("Email Sent OK", log);
                    // Single requires exactly one message, and it must carry the log, checked here
                    // by the File Written OK line.
                    string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(maildir, "new")).Single());
                    Assert.Contains("Subject: TLE Tools v0.9", mail);
                    Assert.Contains("File Written OK", mail);

                    user.SetOptions("Email Only Errors", "True");
                    log = user.Run();
                    Assert.Contains("Email Errors Only: ON - No Errors - No email sent.", log);
                    // Still one file, so the second run sent nothing.
                    Assert.Single(Directory.GetFiles(Path.Combine(maildir, "new")));
                }
            }
        }

        [Fact]
        public void LogFileHoldsTheLastRunAndTheEventsLogTheHistoryInAdvancedMode()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                string eventsLog = Path.Combine(user.DataPath, "LogFiles", "EventsLog.txt");
                Assert.False(File.Exists(eventsLog));

                user.SetOptions("Advanced", "True");
                user.Run();
                string log = user.Run();

                Assert.Single(log.Split('\n'), x => x.StartsWith("TLE Tools v0.9 ("));
                string[] events = File.ReadAllLines(eventsLog);
                Assert.Equal(2, events.Count(x => x.StartsWith("TLE Tools v0.9 (")));
                // Neither run is given UseSpaceTrack, and each logs the password error. The
                // returned log has one run header, so it holds only the last run, while EventsLog
                // keeps both headers and both errors.
                Assert.Equal(2, events.Count(x => x.Contains("-- ERROR -- Space Track Password Error")));
            }
        }

        [Fact]
        public void NoradNumberErrorsKeepTheWholeListFromSpaceTrack()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                user.UseSpaceTrack(spaceTrack, "Bad.txt", "ISS, 25544", "SHORT, 2554", "LETTERS, 2554A");

                string log = user.Run();

                // Both kinds of bad number are reported: 2554 has four digits and 2554A has a
                // letter.
                Assert.Contains("-- ERROR -- NORAD NUMBER: 2554 Length not equal 5  SAT: SHORT", log);
                Assert.Contains("-- ERROR -- NORAD NUMBER: 2554A Not a valid integer  SAT: LETTERS", log);
                Assert.Contains("-- ERROR -- NORAD number error(s) and will not be processed.", log);
                // The valid ISS entry does not save the list: neither the Space Track copy nor the
                // TLE list is written for Bad.txt.
                Assert.False(File.Exists(Path.Combine(user.DataPath, "SatData", "SpaceTrackTleLists", "Bad.txt")));
                Assert.False(File.Exists(user.TleListPath("Bad.txt")));
            }
        }

        [Fact]
        public void AWrongOrUnreadableSpaceTrackPasswordIsReported()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                user.UseSpaceTrack(spaceTrack, "Amateur.txt", "ISS, 25544");

                user.SetOptions("Space Track Password", "wrong");
                // A wrong password ends in the general Space Track error, and no TLE list is
                // written.
                Assert.Contains("-- ERROR -- Space Track Error and will not be processed.", user.Run());
                Assert.False(File.Exists(user.TleListPath("Amateur.txt")));

                var options = Files.ReadDictionaryFromFile(user.OptionsFile);
                options["Space Track Password"] = "not encrypted";
                Files.WriteDictionaryToFile(options, user.OptionsFile);
                // A stored value that is not in encrypted form gives the separate Password Error
                // message.
                Assert.Contains("-- ERROR -- Space Track Password Error and will not be processed.", user.Run());
            }
        }

        [Fact]
        public void AnOptionsFileOfFewerThanTenOptionsIsReportedAndNothingElseRuns()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                File.WriteAllLines(user.OptionsFile, new[] { "Advanced, False", "Space Track Update, True", "Email, True" });

                string log = user.Run();

                Assert.Contains("-- ERROR -- Files.ReadDictionaryFromFile()", log);
                // Nothing after the options check runs, so neither word appears anywhere in the
                // log, not even in the error line.
                Assert.DoesNotContain("Space Track", log);
                Assert.DoesNotContain("Email", log);

                File.WriteAllLines(user.OptionsFile, new[] { "Space Track Update, True" });
                Assert.Contains("-- ERROR -- Files.ReadDictionaryFromFile()", user.Run());
            }
        }

        [Fact]
        public void SortOrdersTheListByTheListsNamesAndOffKeepsSpaceTracksOrder()
        {
            using (ConsoleUser user = new ConsoleUser())
            {
                user.UseSpaceTrack(spaceTrack, "Sorted.txt", "ALPHA, 25544", "ZULU, 07530");

                user.Run();
                Assert.Equal(new[] { "ALPHA", "ZULU" }, user.TleListNames("Sorted.txt"));

                user.SetOptions("Sort", "False");
                user.Run();
                // ALPHA has number 25544 and ZULU has 07530. With Sort on the list is in name
                // order, ALPHA then ZULU; with Sort off it follows the server's number order, so
                // ZULU comes first.
                Assert.Equal(new[] { "ZULU", "ALPHA" }, user.TleListNames("Sorted.txt"));
            }
        }
    }
}
