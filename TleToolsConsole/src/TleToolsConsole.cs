/*
 * Runs one unattended batch that refreshes satellite two-line element (TLE) sets. It prepares the
 * program data folders and loads key/value options. Then, for each list file in
 * SatData\SpaceTrackLists, it validates the names and NORAD numbers, downloads matching TLEs from
 * Space Track, renames them with the list's names, optionally sorts and propagation-checks them,
 * and writes the result to SatData\TleLists, from where it can be copied to up to four folders and
 * uploaded by FTP. Two static strings carry state through the whole run: okLogString is the full
 * report, and errorLogString collects only problems and stays null until the first one. At the end
 * the report may be emailed, is saved to LogFiles\LogFile.txt and shown on the console, and the
 * errors may be appended to an events log.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace TleTools
{
    /// <summary>
    /// Holds the console entry point, the shared run state as static fields, and the propagation
    /// check that Main calls for each downloaded set.
    /// </summary>
    internal class TleToolsConsole
    {
        /// <summary>
        /// Processes every list file in one pass. Most failures are caught, turned into log lines
        /// and end only the current file or step, so control still reaches the log writing at the
        /// end.
        /// </summary>
        static void Main(string[] args)
        {
            // The same title text opens the report header built in showMessage, which later also
            // serves as the email subject and the events log entry.
            string showWindowTitleString = "TLE Tools v0.9";

            // window size must be 100 characters wide to display all info
            Console.WindowWidth = 100;
            Console.Title = showWindowTitleString + "  73 de LORSAREL";

            // Shown while the run works; Console.Clear near the end replaces it with the finished
            // report.
            Console.WriteLine("\r\n" + "  ----- WORKING PLEASE WAIT -----\r\n");
            // Set only when the options file looks incomplete; it then skips every download, copy,
            // FTP and email step.
            bool errorFlag = false;

            // Setup folders and config file on first run
            if (Files.InitProgramDataFiles(dataPath) == true)
            {
                // InitProgramDataFiles returning true means failure; the ok log takes the message
                // from the error log once its header has been written below.
                string temp = "-- ERROR --  (InitProgramDataFiles(dataPath))" + "\r\n" + "\r\n";
                // errorLogString is still null here, and appending to a null string in C# yields
                // just the appended text.
                errorLogString += temp;
            }

            // Read credentials and where to store TLE data
            string showMessage = showWindowTitleString + " (" + DateTime.Now.ToString("M/d/yyyy h:mm tt") + " Local" +
                                 ") (" + DateTime.UtcNow.ToString("M/d/yyyy H:mm UTC") + ")";
            // Assignment, not append, so the log always starts with this header line, followed by
            // the errors found so far.
            okLogString = showMessage;
            // The result is the title with local and UTC times, then 'Program Data Path:
            // C:\ProgramData\TleTools', a blank line, and any setup error text.
            okLogString = okLogString + "\r\n" + "Program Data Path:  " + dataPath + "\r\n" + "\r\n" + errorLogString;

            // Options maps setting names to raw string values. Flags are parsed with bool.Parse at
            // each use, so each flag value must read true or false, in any letter case.
            Options = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\Options.txt");
            // Fewer than ten entries is taken as a missing or broken options file; only the count
            // is checked, not which keys are present.
            if (Options.Count < 10)
            {
                string temp = "-- ERROR -- Files.ReadDictionaryFromFile()" + "\r\n" + "\r\n";
                // The header is already in the ok log, so this error line appears after the data
                // path and any setup error.
                okLogString += temp;
                errorLogString += temp;

                errorFlag = true;
            }

            // With a bad options file this whole block is skipped, and control goes straight to
            // writing LogFile.txt.
            if (errorFlag == false)
            {
                // Update TLE Collection from Space Track
                if (bool.Parse(Options["Space Track Update"]) == true)
                {
                    // noradList is refilled per file with the trimmed numbers that pass both
                    // checks; the request itself is built later from a fresh read of the file.
                    List<string> noradList = new List<string>();
                    string temp = null;

                    // The Space Track password is decrypted once for all files. If
                    // StringEncrypt.Decrypt throws, no list file is processed and one error is
                    // logged at the end of this branch.
                    bool passwordConvertError = false;
                    string spacePassword = null;
                    try
                    {
                        spacePassword = StringEncrypt.Decrypt(Options["Space Track Password"].Trim());
                    }
                    catch
                    {
                        passwordConvertError = true;
                    }

                    if (passwordConvertError == false)
                    {
                        // Get list of set files from folder SpaceTrackLists
                        spaceTrackFilesList =
                            Files.ReturnListOfFilesFromPath(dataPath + @"\SatData\SpaceTrackLists");

                        // Each entry is a full path. Files are handled independently, so an error
                        // in one file only stops that file's steps.
                        foreach (string fileNameIn in spaceTrackFilesList)
                        {
                            Console.Write("  " + fileNameIn + "\r\n");

                            // The list lives outside the loop, so it is emptied before each file.
                            noradList.Clear();

                            // Per-file flags: sizeError marks the current entry as invalid,
                            // spaceError marks that any entry in this file failed,
                            // spaceErrorFileDisplayedFlag makes the file path appear once in the
                            // error log, and fileWriteError marks a missing, short or unsaved
                            // Space Track result.
                            bool sizeError = false;
                            bool spaceError = false;
                            bool spaceErrorFileDisplayedFlag = false;
                            bool fileWriteError = false;
                            // The ok log lists every file path before its results, whether or not
                            // the file succeeds.
                            okLogString = okLogString + fileNameIn + "\r\n";

                            // Read the file into get the noradList
                            int fileNameStartIndex = fileNameIn.LastIndexOf(@"\");
                            string fileName = fileNameIn.Substring(fileNameStartIndex + 1);
                            spaceTrackNameNoradList = Files.ReturnNameNoradListFromFile(fileNameIn);
                            // A null list skips the file with no error line, leaving only its path
                            // in the ok log.
                            if (spaceTrackNameNoradList != null)
                            {
                                foreach (NameNoradData nameNoradData in spaceTrackNameNoradList)
                                {
                                    sizeError = false;
                                    // A NORAD number must be exactly five characters after
                                    // trimming. So '25544' passes, while '7530' fails and would
                                    // need to be written as '07530'.
                                    if (nameNoradData.noradNumber.Trim().Length != 5)
                                    {
                                        // Writes the file path as a heading in the error log
                                        // before this file's first error only.
                                        if (spaceErrorFileDisplayedFlag == false)
                                            errorLogString = errorLogString + fileNameIn + "\r\n";

                                        temp = "  -- ERROR -- NORAD NUMBER: " + nameNoradData.noradNumber +
                                               " Length not equal 5  SAT: " + nameNoradData.satName + "\r\n";
                                        okLogString += temp;
                                        errorLogString += temp;
                                        sizeError = true;

                                        spaceError = true;
                                        spaceErrorFileDisplayedFlag = true;
                                    }

                                    // Only entries of the right length get the integer check, so
                                    // one entry produces at most one error line.
                                    if (sizeError == false)
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 is used only for its exception. Text
                                            // such as '2554A' throws a FormatException, which is
                                            // logged as not a valid integer; the parsed value is
                                            // discarded.
                                            Convert.ToInt32(nameNoradData.noradNumber.Trim());
                                        }
                                        catch
                                        {
                                            if (spaceErrorFileDisplayedFlag == false)
                                                errorLogString = errorLogString + fileNameIn + "\r\n";

                                            temp = "  -- ERROR -- NORAD NUMBER: " + nameNoradData.noradNumber +
                                                   " Not a valid integer  SAT: " + nameNoradData.satName + "\r\n";
                                            okLogString += temp;
                                            errorLogString += temp;
                                            sizeError = true;

                                            spaceError = true;
                                            spaceErrorFileDisplayedFlag = true;
                                        }
                                    }

                                    if (sizeError == false) noradList.Add(nameNoradData.noradNumber.Trim());
                                }

                                // A single bad entry blocks the whole file: no request is sent,
                                // and the 'NORAD number error(s)' line is logged instead.
                                if (spaceError == false)
                                {
                                    // Re-read the name/NORAD list from file for the Space Track fetch method
                                    List<NameNoradData> nameNoradDataList = new List<NameNoradData>();
                                    nameNoradDataList = Files.ReturnNameNoradListFromFile(fileNameIn);

                                    // Convert nameNoradDataList to noradList required for Space Track TLE getter
                                    string[] noradArrayIn = null;
                                    // Builds the array of catalog numbers sent in the Space Track
                                    // request.
                                    noradArrayIn = Files.ReturnNoradStringArrayFromList(nameNoradDataList);

                                    int fileNameFromArrayStartIndex = fileNameIn.LastIndexOf(@"\");
                                    // fileNameFromArray is the text after the last backslash, so
                                    // '...\SpaceTrackLists\Weather.txt' gives 'Weather.txt'. It
                                    // names the raw download in SpaceTrackTleLists and the final
                                    // file in TleLists, and every copy and FTP target.
                                    string fileNameFromArray = fileNameIn.Substring(fileNameFromArrayStartIndex + 1);

                                    Console.Write("  Submitting List to https://www.space-track.org" + "\r\n");
                                    string tleString = null;

                                    // Submit noradArrayIn to Space Track and get back Space Track tles, returned as a string
                                    SpaceTrack spaceTrack = new SpaceTrack();
                                    // Passes a range from 14 days before now to now, both in UTC,
                                    // with the plain user name and the decrypted password; the
                                    // result comes back as one string of TLE text.
                                    tleString = spaceTrack.GetSpaceTrack(noradArrayIn, DateTime.UtcNow.AddDays(-14),
                                                                         DateTime.UtcNow, Options["Space Track User Name"],
                                                                         spacePassword);
                                    // A null result, or one of 100 characters or fewer, counts as
                                    // a failed download and writes no file. A longer one is saved
                                    // raw to SpaceTrackTleLists, replacing any earlier file of
                                    // that name. Each failure leads to the 'Space Track Error'
                                    // line below.
                                    if (tleString != null)
                                        if (tleString.Length > 100)
                                            try
                                            {
                                                System.IO.File.WriteAllText(
                                                    dataPath + @"\SatData\SpaceTrackTleLists\" + fileNameFromArray, tleString);
                                            }
                                            catch
                                            {
                                                temp = "  -- ERROR -- File Write Error for " + dataPath + @"\SatData\SpaceTrackTleLists\" +
                                                       fileNameFromArray + "\r\n";
                                                errorLogString += temp;
                                                okLogString += temp;
                                                fileWriteError = true;
                                            }
                                        else
                                            fileWriteError = true;
                                    else
                                        fileWriteError = true;

                                    if (fileWriteError == false)
                                    {
                                        List<TleData> spaceTrackTleDataCollection = new List<TleData>();
                                        // Reads the saved raw download back as TleData entries, so
                                        // the parsing is done from the file rather than from
                                        // tleString in memory.
                                        spaceTrackTleDataCollection = Files.ReturnTleDataList(dataPath +
                                                                                              @"\SatData\SpaceTrackTleLists\" +
                                                                                              fileNameFromArray);
                                        // This first sort orders the sets by the names Space Track
                                        // returned. The names are replaced below, so the sort
                                        // after the renaming loop decides the final order.
                                        if (bool.Parse(Options["Sort"]) == true)
                                            spaceTrackTleDataCollection.Sort(
                                                delegate(TleData s1, TleData s2) { return s1.satName.CompareTo(s2.satName); });

                                        // Collects the catalog numbers actually returned, so the
                                        // requested list can be checked against them.
                                        List<string> spaceTrackNoradList = new List<string>();
                                        foreach (TleData tleData in spaceTrackTleDataCollection)
                                        {
                                            string spaceTrackNoradNumberString = tleData.line1.Trim().Substring(2, 5).Trim();
                                            spaceTrackNoradList.Add(spaceTrackNoradNumberString);
                                        }

                                        bool noradError = false;
                                        // Every requested number missing from the response gets
                                        // its own error line, but the file is still written with
                                        // whatever sets did come back.
                                        foreach (NameNoradData nameNoradDataBeingProcessed in nameNoradDataList)
                                        {
                                            // Files.ReturnNameNoradListFromFile trims noradNumber,
                                            // so an entry with padding spaces matches here too.
                                            if (spaceTrackNoradList.Exists(x => x ==
                                                                                nameNoradDataBeingProcessed.noradNumber) == false)
                                            {
                                                temp = "  -- ERROR -- " + nameNoradDataBeingProcessed.satName + " [" +
                                                       nameNoradDataBeingProcessed.noradNumber +
                                                       "] - No TLE data returned from Space Track.\r\n";
                                                okLogString += temp;
                                                errorLogString += temp;
                                                noradError = true;
                                            }
                                        }

                                        // The success summary is written only when every requested
                                        // number came back.
                                        if (noradError == false)
                                            okLogString = okLogString + "  TLE data sets downloaded from Space Track for all " +
                                                          nameNoradDataList.Count + " satellites.\r\n";

                                        // Replace name and write tle lines back to spaceTrackTleDataCollection
                                        TleData newTleInfo;
                                        // TleData is a value type here, since newTleInfo is filled
                                        // field by field with no constructor call. Editing a copy
                                        // would not reach the list, so the rebuilt value is stored
                                        // back at index i. Removing and inserting at the same
                                        // index keeps Count and the loop position unchanged.
                                        for (int i = 0; i < spaceTrackTleDataCollection.Count; i++)
                                        {
                                            // Get the norad number from the list returned from Space Track to match with the
                                            // norad number in the name/NORAD list
                                            string spaceTrackNoradNumberString = spaceTrackTleDataCollection[i].line1.Trim()
                                                                                                                .Substring(2, 5).
                                                                                                                Trim();

                                            // Find the entry in nameNoradDataList with the matching NORAD number,
                                            // then take its name to amend in the write out data
                                            if (nameNoradDataList.Exists(x => x.noradNumber == spaceTrackNoradNumberString))
                                            {
                                                // Exists has just confirmed a match, so Find returns
                                                // a real entry; if the list holds the same number
                                                // twice, the first entry's name is used.
                                                NameNoradData nameNoradData = nameNoradDataList.Find(x => x.noradNumber.Equals(spaceTrackNoradNumberString));
                                                // Entries lacking a name or number leave the Space
                                                // Track name in place.
                                                if (nameNoradData.satName != null & nameNoradData.noradNumber != null)
                                                {
                                                    // The list's trimmed name replaces the name from
                                                    // Space Track; both element lines are kept
                                                    // unchanged.
                                                    newTleInfo.satName = nameNoradData.satName.Trim();
                                                    newTleInfo.line1 = spaceTrackTleDataCollection[i].line1;
                                                    newTleInfo.line2 = spaceTrackTleDataCollection[i].line2;

                                                    // Remove the item at index location i where name and TLE will be inserted
                                                    spaceTrackTleDataCollection.RemoveAt(i);
                                                    spaceTrackTleDataCollection.Insert(i, newTleInfo);
                                                }
                                            }
                                        }

                                        if (bool.Parse(Options["Sort"]) == true)
                                            spaceTrackTleDataCollection.Sort(
                                                delegate(TleData s1, TleData s2) { return s1.satName.CompareTo(s2.satName); });

                                        if (bool.Parse(Options["TLE Check"]) == true)
                                        {
                                            double tleCheckOffset = 0;
                                            Console.Write("  TLE Check" + "\r\n");
                                            int checkOkCount = 0;
                                            int checkFailCount = 0;
                                            // Failing sets are collected here and handled after
                                            // the loop, because removing items from a List while a
                                            // foreach enumerates it throws
                                            // InvalidOperationException.
                                            List<TleData> checkFailTleList = new List<TleData>();
                                            foreach (TleData tleData in spaceTrackTleDataCollection)
                                            {
                                                DateTime dateTime = DateTime.UtcNow;
                                                // The offset, in days, is read and parsed on every
                                                // pass. With an offset of 2, each set is propagated
                                                // to the instant two days from now in UTC.
                                                tleCheckOffset = Convert.ToDouble(Options["TLE Check Offset"]);
                                                dateTime = dateTime.AddDays(tleCheckOffset);

                                                // CheckTle returns true on a problem, so false here
                                                // counts as a passing set.
                                                bool result = CheckTle(tleData, dateTime);
                                                if (result == false)
                                                {
                                                    checkOkCount++;
                                                }
                                                else
                                                {
                                                    // Each failing set is named in both logs along with
                                                    // the offset used.
                                                    temp = "  -- " + tleData.satName +
                                                           " Problem detected in TLE Check (offset +" + tleCheckOffset +
                                                           " day(s))\r\n";
                                                    okLogString += temp;
                                                    errorLogString += temp;
                                                    checkFailCount++;

                                                    // Failures are kept as the failing sets, so removal
                                                    // below spares a good set that shares the name.
                                                    checkFailTleList.Add(tleData);
                                                }
                                            }

                                            // With deletion on, each failed set is removed from
                                            // the list that is written out; otherwise failures are
                                            // only reported and are still written.
                                            if (bool.Parse(Options["Delete Bad TLEs"]) == true)
                                            {
                                                // Delete bad TLEs
                                                if (checkFailTleList.Count > 0)
                                                    foreach (TleData failedTle in checkFailTleList)
                                                    {
                                                        temp = "  -- " + failedTle.satName + " Removed from TLE list." + "\r\n";
                                                        okLogString += temp;
                                                        errorLogString += temp;
                                                        // Remove compares the struct's field values and
                                                        // takes out only the first set equal to the failed
                                                        // one.
                                                        spaceTrackTleDataCollection.Remove(failedTle);
                                                    }
                                            }
                                            else
                                            {
                                                // Error reporting on bad TLEs
                                                if (checkFailTleList.Count > 0)
                                                    foreach (TleData failedTle in checkFailTleList)
                                                    {
                                                        temp = "  -- " + failedTle.satName + " NOT removed from TLE list." + "\r\n";
                                                        okLogString += temp;
                                                        errorLogString += temp;
                                                    }
                                            }

                                            // The denominator is the number of requested entries,
                                            // not the number returned. For example, 12 requested,
                                            // 11 returned and 1 failing gives '10 of 12'.
                                            if (checkFailCount > 0)
                                                okLogString = okLogString + "  TLE Check: " + checkOkCount + " of " +
                                                              nameNoradDataList.Count +
                                                              " TLE data sets OK (offset +" + tleCheckOffset + " day(s))" +
                                                              "\r\n";
                                            else
                                            {
                                                // When no set was checked, because none came back,
                                                // no check summary is written.
                                                if (checkOkCount > 0)
                                                    okLogString = okLogString + "  TLE Check: All " + checkOkCount +
                                                                  " TLE data sets OK (offset +" + tleCheckOffset + " day(s))" +
                                                                  "\r\n";
                                            }
                                        }
                                        else
                                            okLogString = okLogString + "\r\n" + "TLE Check: OFF" + "\r\n";

                                        // write the TLE data back out to file
                                        if (Web.WriteTleDataSourceFile(spaceTrackTleDataCollection, dataPath + @"\SatData\TleLists\" + fileNameFromArray) == true)
                                        {
                                            // The error log records the SpaceTrackTleLists source
                                            // path first and then the TleLists path that failed.
                                            // Copy and FTP are skipped, since they would send a
                                            // stale or missing file.
                                            temp = "  -- ERROR -- file write error for" + "\r\n" + "  " + dataPath + @"\SatData\TleLists\" + fileNameFromArray + "\r\n";
                                            errorLogString = errorLogString + dataPath + @"\SatData\SpaceTrackTleLists\" + fileNameFromArray + "\r\n" + temp + "\r\n";
                                            okLogString += temp;
                                            continue;
                                        }
                                        else
                                        {
                                            // On success the ok log records the output path,
                                            // followed by a confirmation line.
                                            okLogString = okLogString + "  " + dataPath + @"\SatData\TleLists\" + fileNameFromArray + "\r\n";
                                            okLogString = okLogString + "  File Written OK" + "\r\n";
                                        }

                                        // File Copy
                                        if (bool.Parse(Options["File Copy"]) == true)
                                        {
                                            bool fileCopyError = false;
                                            // Every copy target gets the file just written to
                                            // TleLists, not the raw download.
                                            string fileCopyFromString = (dataPath + @"\SatData\TleLists\" + fileNameFromArray).Trim();
                                            string fileCopyToString = null;

                                            // Each of the four copy paths is optional: a null
                                            // value, or one of two characters or fewer after
                                            // trimming, is skipped. A backslash is added only when
                                            // the path does not end in one, so 'D:\Tle' and
                                            // 'D:\Tle\' both give 'D:\Tle\Weather.txt'.
                                            if (Options["File Copy Path 1"] != null)
                                                if (Options["File Copy Path 1"].Trim().Length > 2)
                                                {
                                                    if (Options["File Copy Path 1"].Substring(Options["File Copy Path 1"].Trim().Length - 1) != @"\")
                                                        fileCopyToString = Options["File Copy Path 1"] + @"\" + fileNameFromArray;
                                                    else
                                                        fileCopyToString = Options["File Copy Path 1"] + fileNameFromArray;
                                                    try
                                                    {
                                                        // The third argument allows overwriting an existing
                                                        // file at the target. Any exception, such as a
                                                        // missing folder, is logged as a copy error for this
                                                        // target only.
                                                        File.Copy(fileCopyFromString, fileCopyToString, true);
                                                    }
                                                    catch
                                                    {
                                                        fileCopyError = true;
                                                    }

                                                    if (fileCopyError == true)
                                                    {
                                                        okLogString = okLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                        errorLogString = errorLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                    }
                                                    else
                                                    {
                                                        okLogString = okLogString + "  File Copy OK TO: " + fileCopyToString + "\r\n";
                                                    }
                                                }

                                            // Same rules as path 1, for the second target.
                                            if (Options["File Copy Path 2"] != null)
                                                if (Options["File Copy Path 2"].Trim().Length > 2)
                                                {
                                                    if (Options["File Copy Path 2"].Substring(Options["File Copy Path 2"].Trim().Length - 1) != @"\")
                                                        fileCopyToString = Options["File Copy Path 2"] + @"\" + fileNameFromArray;
                                                    else
                                                        fileCopyToString = Options["File Copy Path 2"] + fileNameFromArray;
                                                    // The flag is reset for each target, so an earlier
                                                    // failure is not reported again here.
                                                    fileCopyError = false;
                                                    try
                                                    {
                                                        File.Copy(fileCopyFromString, fileCopyToString, true);
                                                    }
                                                    catch
                                                    {
                                                        fileCopyError = true;
                                                    }

                                                    if (fileCopyError == true)
                                                    {
                                                        okLogString = okLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                        errorLogString = errorLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                    }
                                                    else
                                                    {
                                                        okLogString = okLogString + "  File Copy OK TO: " + fileCopyToString + "\r\n";
                                                    }
                                                }

                                            if (Options["File Copy Path 3"] != null)
                                                if (Options["File Copy Path 3"].Trim().Length > 2)
                                                {
                                                    if (Options["File Copy Path 3"].Substring(Options["File Copy Path 3"].Trim().Length - 1) != @"\")
                                                        fileCopyToString = Options["File Copy Path 3"] + @"\" + fileNameFromArray;
                                                    else
                                                        fileCopyToString = Options["File Copy Path 3"] + fileNameFromArray;
                                                    // Reset so that only this target's own result is
                                                    // reported.
                                                    fileCopyError = false;
                                                    try
                                                    {
                                                        File.Copy(fileCopyFromString, fileCopyToString, true);
                                                    }
                                                    catch
                                                    {
                                                        fileCopyError = true;
                                                    }

                                                    if (fileCopyError == true)
                                                    {
                                                        okLogString = okLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                        errorLogString = errorLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                    }
                                                    else
                                                    {
                                                        okLogString = okLogString + "  File Copy OK TO: " + fileCopyToString + "\r\n";
                                                    }
                                                }

                                            if (Options["File Copy Path 4"] != null)
                                                if (Options["File Copy Path 4"].Trim().Length > 2)
                                                {
                                                    if (Options["File Copy Path 4"].Substring(Options["File Copy Path 4"].Trim().Length - 1) != @"\")
                                                        fileCopyToString = Options["File Copy Path 4"] + @"\" + fileNameFromArray;
                                                    else
                                                        fileCopyToString = Options["File Copy Path 4"] + fileNameFromArray;
                                                    // Reset so that only this target's own result is
                                                    // reported.
                                                    fileCopyError = false;
                                                    try
                                                    {
                                                        File.Copy(fileCopyFromString, fileCopyToString, true);
                                                    }
                                                    catch
                                                    {
                                                        fileCopyError = true;
                                                    }

                                                    if (fileCopyError == true)
                                                    {
                                                        okLogString = okLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                        errorLogString = errorLogString + "  -- ERROR -- File Copy TO: " + fileCopyToString + "\r\n";
                                                    }
                                                    else
                                                    {
                                                        okLogString = okLogString + "  File Copy OK TO: " + fileCopyToString + "\r\n";
                                                    }
                                                }
                                        }

                                        // FTP Upload
                                        if (bool.Parse(Options["FTP"]) == true)
                                        {
                                            Console.Write("  FTP Upload" + "\r\n" + "\r\n");
                                            string ftpDestination = null;
                                            // Same trailing-separator rule as the copy paths,
                                            // using a forward slash for FTP.
                                            if (Options["FTP Destination"].Trim().EndsWith("/") == false)
                                                ftpDestination = Options["FTP Destination"] + @"/" + fileNameFromArray;
                                            else
                                                ftpDestination = Options["FTP Destination"] + fileNameFromArray;

                                            // Uploads the same TleLists file that the copies used.
                                            string fileCopyFromString =
                                                (dataPath + @"\SatData\TleLists\" + fileNameFromArray).Trim();
                                            // The ok log records the full upload target before the
                                            // result line.
                                            okLogString = okLogString + "  " + ftpDestination + "\r\n";

                                            bool passwordConvertFtpError = false;
                                            string ftpPassword = null;
                                            try
                                            {
                                                // The FTP password is decrypted separately for each
                                                // list file; a decrypt failure skips only this
                                                // file's upload.
                                                ftpPassword = StringEncrypt.Decrypt(Options["FTP Password"].Trim());
                                            }
                                            catch
                                            {
                                                passwordConvertFtpError = true;
                                            }

                                            if (passwordConvertFtpError == false)
                                            {
                                                string ftpReturnStatus = Web.FtpToServer(fileCopyFromString, ftpDestination,
                                                                                         Options["FTP User Name"].Trim(),
                                                                                         ftpPassword);

                                                // Web.FtpToServer returns a status as text. Only the
                                                // name of FtpStatusCode.ClosingData, the 226 reply
                                                // sent after a completed transfer, counts as
                                                // success; any other text is logged with the target.
                                                if (ftpReturnStatus != System.Net.FtpStatusCode.ClosingData.ToString())
                                                {
                                                    okLogString = okLogString + "  -- ERROR -- FTP TRANSFER (response.StatusCode: " +
                                                                  ftpReturnStatus + ")" + "\r\n";
                                                    // The error log gets the destination first, so the
                                                    // status line that follows can be traced to it.
                                                    errorLogString = errorLogString + "  " + ftpDestination + "\r\n";
                                                    errorLogString = errorLogString +
                                                                     "  -- ERROR -- FTP TRANSFER (response.StatusCode: " +
                                                                     ftpReturnStatus + ")" + "\r\n";
                                                }
                                                else
                                                    okLogString = okLogString + "  FTP Upload OK  (response.StatusCode: " +
                                                                  ftpReturnStatus + ")" + "\r\n";
                                            }
                                            else
                                            {
                                                temp = "  -- ERROR -- FTP Password Decrypt Error" + "\r\n" + "\r\n";
                                                okLogString += temp;
                                                errorLogString += temp;
                                            }
                                        }
                                        else
                                            okLogString += "  FTP: OFF" + "\r\n";
                                    }
                                    else
                                    {
                                        // Reached when the download was null, too short or could
                                        // not be saved.
                                        temp = "  -- ERROR -- Space Track Error and will not be processed." + "\r\n";
                                        okLogString += temp;
                                        errorLogString += temp;
                                    }
                                }
                                else
                                {
                                    temp = "  -- ERROR -- NORAD number error(s) and will not be processed." + "\r\n";
                                    okLogString += temp;
                                    errorLogString += temp;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Logged once for the whole run, since a failed decrypt skips every list
                        // file.
                        temp = "  -- ERROR -- Space Track Password Error and will not be processed." + "\r\n" + "\r\n";
                        okLogString += temp;
                        errorLogString += temp;
                    }
                }
                else
                {
                    string temp = "  SpaceTrack Update: OFF" + "\r\n";
                    okLogString += temp;
                }

                // Email results if desired.
                if (bool.Parse(Options["Email"]) == true)
                {
                    // Email is sent by default. With 'Email Only Errors' on, it is dropped only if
                    // errorLogString is still null, meaning no error of any step has been recorded
                    // so far.
                    bool emailErrorsOnlyEmailToSend = true;
                    if (bool.Parse(Options["Email Only Errors"]) == true)
                        if (errorLogString == null)
                        {
                            emailErrorsOnlyEmailToSend = false;
                            okLogString += "Email Errors Only: ON - No Errors - No email sent." + "\r\n";
                        }

                    if (emailErrorsOnlyEmailToSend == true)
                    {
                        Console.Write("\r\n" + "  Sending Email" + "\r\n" + "\r\n");

                        bool passwordConvertError = false;
                        string emailPassword = null;
                        try
                        {
                            // The email password is decrypted only when an email is actually going
                            // to be sent.
                            emailPassword = StringEncrypt.Decrypt(Options["Email Password"].Trim());
                        }
                        catch
                        {
                            passwordConvertError = true;
                        }

                        if (passwordConvertError == false)
                        {
                            // The subject is the header line and the body is the full ok log as it
                            // stands. A true result from Web.SendEmail is handled as a failed
                            // send, and lines added after this point, such as log-file errors, are
                            // not in the email.
                            if (Web.SendEmail(showMessage.Trim(), okLogString, Options["SMTP Server"], Options["Email Address"],
                                              Options["Email User Name"], emailPassword) == true)
                            {
                                okLogString += "  -- ERROR -- Unable to send email." + "\r\n";
                                errorLogString += "  -- ERROR -- Unable to send email." + "\r\n";
                            }
                            else
                                okLogString += "  Email Sent OK" + "\n";
                        }
                        else
                        {
                            // A decrypt failure leaves the email unsent and is recorded in both
                            // logs.
                            string temp = "  -- ERROR -- Email Password Decrypt Error" + "\r\n" + "\r\n";
                            okLogString += temp;
                            errorLogString += temp;
                        }
                    }
                }
                else
                    okLogString += "  Email: OFF" + "\r\n";
            }

            try
            {
                // The StreamWriter path constructor replaces any existing LogFile.txt, so it holds
                // only the latest run's report.
                StreamWriter sw = new StreamWriter(dataPath + @"\LogFiles\LogFile.txt");
                sw.WriteLine(okLogString);
                sw.Close();
            }
            catch
            {
                // The note still shows on the console, because the report is printed after this
                // step.
                okLogString += "  -- ERROR -- LogFile.txt file write error. ";
                errorLogString += "  -- ERROR -- LogFile.txt file write error. ";
            }

            // Clears the 'WORKING' message so the console ends showing the finished report.
            Console.Clear();
            Console.WriteLine(okLogString);

            // Write event to file
            // A short options file may lack Advanced; its error is then in LogFile.txt only.
            if (Options.ContainsKey("Advanced") && bool.Parse(Options["Advanced"]) == true)
            {
                // AppendText creates EventsLog.txt if needed and adds to its end, so each run adds
                // one entry: the header line, followed by the errors when there were any.
                try
                {
                    using (StreamWriter w = File.AppendText(dataPath + @"\LogFiles\EventsLog.txt"))
                    {
                        // Append event to file
                        if (errorLogString != null)
                        {
                            w.WriteLine(showMessage + "\r\n" + errorLogString);
                        }
                        else
                        {
                            w.WriteLine(showMessage);
                        }
                    }
                }
                catch
                {
                    okLogString += "  -- ERROR -- EventsLog.txt file write error. ";
                    errorLogString += "  -- ERROR -- EventsLog.txt file write error. ";
                }
            }
        }

        /// <summary>
        /// Root of all program data; every config, list, output and log path is built by appending
        /// a backslash-prefixed subpath to it.
        /// </summary>
        private static string dataPath = "C:\\ProgramData\\TleTools";
        /// <summary>
        /// Filled once in Main from Options.txt and read by key throughout; looking up a key that
        /// is not present makes the Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, string> Options = new Dictionary<string, string>();
        /// <summary>
        /// Full run report built by string concatenation; it starts null and is overwritten with
        /// the header after setup.
        /// </summary>
        private static string okLogString = null;
        /// <summary>
        /// Errors only, and null until the first error is appended; the email and event log steps
        /// test for null to tell whether any error occurred.
        /// </summary>
        private static string errorLogString = null;
        private List<TleData> tleDataList = new List<TleData>();
        private List<TleData> tleDataListErrors = new List<TleData>();

        // Web data sources as List
        private static List<WebSourcesData> webDataSourceList = new List<WebSourcesData>();

        // Space Track File List
        private static List<string> spaceTrackFilesList = new List<string>();

        // Space Track File noradList List
        private static List<NameNoradData> spaceTrackNameNoradList = new List<NameNoradData>();

        // Pass TLE to Zeptomoby orbit propagation and return TRUE to indicate error if found
        public static bool CheckTle(TleData tleInfo, DateTime dateTime)
        {
            // False means no problem; the method reports failure only through exceptions.
            bool checkStatus = false;
            try
            {
                // Parsing the two lines, building the orbit and propagating can each throw, and an
                // exception of any type makes the method return true.
                Zeptomoby.OrbitTools.Tle tle = new Zeptomoby.OrbitTools.Tle(tleInfo.satName, tleInfo.line1, tleInfo.line2);

                Zeptomoby.OrbitTools.Orbit orbit = new Zeptomoby.OrbitTools.Orbit(tle);
                // Minutes between the set's epoch and dateTime, negative for a time before the
                // epoch; GetPosition takes the time since epoch in minutes.
                double tSince = orbit.TPlusEpoch(dateTime).TotalMinutes;

                Zeptomoby.OrbitTools.EciTime eci = orbit.GetPosition(tSince);
                // Converting the position to geodetic coordinates is part of the check. The
                // latitude read is not used further, so only the absence of an exception matters.
                Zeptomoby.OrbitTools.GeoTime geo = new Zeptomoby.OrbitTools.GeoTime(eci);
                double lat = geo.LatitudeRad;
            }
            catch
            {
                checkStatus = true;
            }

            return checkStatus;
        }
    }
}
