/*
 * Static helpers for the plain-text data files that the rest of the program reads and writes:
 * copying a file, listing a folder, parsing comma-separated "name, number" lists and key/value
 * settings, reading three-line TLE files, reading the web source list, and seeding the ProgramData
 * folders and configuration files from embedded resources. Writers and setup methods return a bool
 * that is true on failure and false on success. Readers catch their own I/O errors and return
 * null, an empty collection or whatever was read before the error. Paths are built by joining
 * backslash-separated folder names onto a data path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace TleTools
{
    /// <summary>
    /// Files
    /// </summary>
    public static class Files
    {

        /// <summary>
        ///  copyFileToDirectory:  copies a file to a new folder
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="directoryPath"></param>
        public static bool CopyFileToDirectory(string filePath, string directoryPath)
        {
            // Inverted flag: true is returned only when the copy throws.
            bool error = false;

            // The name is everything after the last backslash, so "C:\a\b.txt" gives "b.txt"; with
            // no backslash LastIndexOf gives -1, +1 is 0, and the whole string is used.
            string fileName = filePath.Substring(filePath.LastIndexOf(@"\") + 1);
            string destinationPath = Path.Combine(directoryPath, fileName);

            try
            {
                // Passing true overwrites a file of the same name already in the destination
                // folder.
                File.Copy(filePath, destinationPath, true);
            }
            catch 
            {                
                // Every exception, including a missing source or folder, is reduced to this flag.
                error = true;
            }

            return error;

        }
        /// <summary>
        /// returnListOfFilesFromPath:  return a List<string> of all the files in the specified path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<string> ReturnListOfFilesFromPath (string path)
        {
            string[] stringFilesList = null;

            List<string> selectedFilesList = new List<string>();

            // GetFiles returns full paths of files in the top folder only, not subfolders, and
            // throws if the folder is missing, which this method does not catch.
            stringFilesList = Directory.GetFiles(path);
            selectedFilesList = stringFilesList.ToList<string>();

            return selectedFilesList;
        }

        /// <summary>
        /// returnNoradStringArrayFromList : make a string array from norad numbers in the List<NameNoradData> nameNoradList
        /// </summary>
        /// <param name="nameNoradList"></param>
        /// <returns></returns>

        public static string[] ReturnNoradStringArrayFromList(List<NameNoradData> nameNoradList)
        {
            string[] noradStringArray = null;

            List<string> noradStringList = new List<string>();

            // Order and duplicates are kept, so index i of the array matches entry i of the list.
            foreach (NameNoradData nameNorad in nameNoradList)
            {
                noradStringList.Add(nameNorad.noradNumber);
            }

            noradStringArray = noradStringList.ToArray();

            return noradStringArray;
        }

        /// <summary>
        /// returnNameNoradListFromFile:  return a List<NameNorad> with the data from a source file with 
        /// a comma separated list of NAME, NORAD number
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>

        public static List<NameNoradData> ReturnNameNoradListFromFile(string filePath)
        {
            List<NameNoradData> nameNoradList = new List<NameNoradData>();

            // NameNoradData is a struct, so each Add stores a copy and reusing this one variable
            // does not make entries share values.
            NameNoradData nameNorad;

            string satelliteName = null;
            string noradNumber = null;
            string line = null;

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    while ((line = sr.ReadLine()) != null)
                    {

                        // Lines of five characters or fewer after trimming are skipped, so "A,123"
                        // is dropped.
                        if (line.Trim().Length > 5)
                        {
                            if (line.Contains(","))
                            {
                                line = line.Trim();

                                // Only the first comma splits: "ISS (ZARYA), 25544" gives name
                                // "ISS (ZARYA)", the tail ", 25544", and after dropping the comma
                                // and trimming, "25544".
                                satelliteName = line.Substring(0, line.IndexOf(",")).Trim();
                                noradNumber = line.Substring(line.IndexOf(","), (line.Length - line.IndexOf(","))).Trim();
                                noradNumber = noradNumber.Substring(1).Trim();

                                nameNorad.satName = satelliteName;
                                nameNorad.noradNumber = noradNumber;

                                nameNoradList.Add(nameNorad);
                            }
                        }

                    }
                    sr.Close();
                }
            }

            catch (Exception)
            {
                // Any error throws away the entries read so far and returns null rather than a
                // partial list, so callers must test for null.
                nameNoradList = null;
            }

            return nameNoradList;
        }

        /// <summary>
        /// writeNameNoradListToFile:  write a List<NameNorad> to a file
        /// </summary>
        /// <param name="nameNoradList"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool WriteNameNoradListToFile(List<NameNoradData> nameNoradList, string filePath)
        {
            bool error = false;

            string str = null;

            try
            {
                // This constructor replaces an existing file rather than appending.
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    foreach (NameNoradData nameNorad in nameNoradList)
                    {
                        // Writes the "name, number" form the reader above parses; a name
                        // containing a comma would be split at that comma when read back.
                        str = nameNorad.satName + ", " + nameNorad.noradNumber;
                        writer.WriteLine(str);
                    }
                    writer.Close();
                }
            }
            catch
            {
                error = true;
            }

            // When a write fails part way, the lines already written may stay in the file.
            return error;
        }

        /// <summary>
        /// returnNameNorad:  return a List<NameNorad> from a List<TleData> 
        /// </summary>
        /// <param name="tleList"></param>
        /// <returns></returns>
        public static List<NameNoradData> ReturnNameNoradList(List<TleData> tleList)
        {
            List<NameNoradData> nameNoradList = new List<NameNoradData>();
            NameNoradData nameNorad;

            foreach (TleData tle in tleList)
            {
                nameNorad.satName = tle.satName.Trim();
                nameNorad.noradNumber = tle.line1.Trim().Substring(2,5);
                nameNoradList.Add(nameNorad);
                
            }
            return nameNoradList;
        }

        /// <summary>
        /// returnTleDataList:  return a List<TleData> from a file in TLE format
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>

        public static List<TleData> ReturnTleDataList(string filePath)
        {
            List<TleData> tleDataList = new List<TleData>();

            int numberChecked = 0;
            int arrayIndex = 0;
            bool error = false;

            string[] lines = null;

            tleDataList.Clear();

            try
            {
                // On a read error the method returns an empty list instead of throwing.
                lines = File.ReadAllLines(filePath);
            }
            catch
            {
                error = true;
                numberChecked = -1;
            }

            if (!error)
            {

                // Only truly empty lines are removed; whitespace-only lines survive here but are
                // skipped by the length test below without advancing the group position.
                lines = lines.Where(x => !string.IsNullOrEmpty(x)).ToArray(); //removes empty lines from source file

                TleData tleData;

                tleData.satName = null;
                tleData.line1 = null;
                tleData.line2 = null;

                bool bad = false;

                foreach (string line in lines)
                {
                    bad = false;

                    if (line.Trim().Length > 1)
                    {
                        if (arrayIndex == 0)
                        {
                            // A line that fails its slot's length test still advances arrayIndex,
                            // leaving that field null so the whole group is dropped; a
                            // two-character name such as "AB" does this.
                            if (line.Trim().Length > 2)
                            {
                                tleData.satName = line.Trim();
                            }
                        }

                        if (arrayIndex == 1)
                        {
                            if (line.Trim().Length > 10)
                            {
                                tleData.line1 = line.Trim();

                            }
                        }

                        if (arrayIndex == 2)
                        {
                            if (line.Trim().Length > 10)
                            {
                                tleData.line2 = line.Trim();
                            }
                        }

                        arrayIndex++;

                        if (arrayIndex >= 3)
                        {
                            arrayIndex = 0;

                            // All three fields must have been set within this group for it to be
                            // added.
                            if ((tleData.satName != null) & (tleData.line1 != null) & (tleData.line2 != null))  //found 3 lines in a row not null
                            {
                                if (!bad)
                                {
                                    tleDataList.Add(tleData);
                                    numberChecked++;
                                }

                            }
                            else
                            {
                                bad = true;
                            }

                            // Clearing the fields keeps a value from this group from filling an
                            // empty slot in the next one.
                            tleData.satName = null;
                            tleData.line1 = null;
                            tleData.line2 = null;
                        }
                    }
                }
            }
            // A trailing group of fewer than three lines is never added.
            return tleDataList;
        }

        /// <summary>
        /// readDictionaryFromFile:  load data from a comma separated file from a source file into a string dictionary
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ReadDictionaryFromFile(string filePath)
        {
            Dictionary<string, string> sorceDataDictionary = new Dictionary<string, string>();

            string line = null;
            string key = null;
            string value = null;

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {

                    while ((line = sr.ReadLine()) != null)
                    {
                        // A line with no comma is skipped, so the lines after it are still read.
                        if (line.Trim().Length > 5 && line.Contains(","))
                        {
                            // "Sort, True" gives key "Sort" and value "True"; only the first comma
                            // splits, so a value may itself contain commas.
                            key = line.Substring(0, (line.IndexOf(",")));
                            value = line.Substring(line.IndexOf(","), (line.Length - line.IndexOf(",")));
                            value = value.Substring(1).Trim();

                            // A key given twice takes the later value.
                            sorceDataDictionary[key.Trim()] = value.Trim();
                        }
                    }
                    sr.Close();
                }
            }

            catch (Exception)
            {
            }

            // A missing or unreadable file yields an empty dictionary, and an error mid-file
            // yields the pairs read before it.
            return sorceDataDictionary;

        }
        /// <summary>
        ///  writeDictionaryToFile:  write a string dictionary to a comma separated file
        /// </summary>
        /// <param name="dictionary"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool WriteDictionaryToFile(Dictionary<string, string> dictionary, string filePath)
        {
            bool error = false;

            string str = null;

            try
            {
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    foreach (KeyValuePair<string, string> dataSet in dictionary)
                    {
                        // Pairs are written in the dictionary's enumeration order in the "key,
                        // value" form ReadDictionaryFromFile reads back, provided keys hold no
                        // comma.
                        str = dataSet.Key + ", " + dataSet.Value;
                        writer.WriteLine(str);
                    }
                    writer.Close();
                }
            }
            catch
            {
                error = true;
            }

            return error;
        }

        /// <summary>
        /// returnWebDataSourceList
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static List<WebSourcesData> ReturnWebDataSourceList(string dataPath)
        {
            // One struct variable is reused; Add stores a copy of it, so later lines do not
            // overwrite earlier entries.
            WebSourcesData webData = new WebSourcesData();

            string line = "";

            List<WebSourcesData> webSourceList = new List<WebSourcesData>();

            int i = 0;

            try
            {
                // The list always comes from Configuration\WebDataSources.txt under dataPath,
                // which InitProgramDataFiles seeds.
                using (StreamReader sr = new StreamReader(dataPath + @"\Configuration\WebDataSources.txt"))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Lines starting with "-" are treated as comments; lines without the two
                        // commas, blank ones among them, are skipped.
                        if (line.IndexOf(",") < line.LastIndexOf(",") && line.Substring(0, 1) != "-")
                        {
                            // The URL is taken untrimmed, so spaces before the first comma stay in
                            // it.
                            string tempUrl = line.Substring(0, line.IndexOf(","));
                            webData.webUrl = tempUrl;

                            // Expects "url, file, check": the file name lies between the first and
                            // last comma.
                            string tempFileName = line.Substring(line.IndexOf(",") + 1, line.LastIndexOf(",") - line.IndexOf(",") - 1);
                            // "U, list.txt, checked" gives URL "U", local file dataPath +
                            // "\SatData\WebLists\list.txt" and check "checked".
                            webData.localFileName = dataPath + @"\SatData\WebLists\" + tempFileName.Trim();

                            string checkItem = line.Substring(line.LastIndexOf(",") + 1);
                            webData.check = checkItem.Trim();

                            i++;

                            webSourceList.Add(webData);
                        }

                    }
                    sr.Close();
                }
            }

            catch (Exception)
            {
            }

            // On a read error the sources parsed before it are still returned, so a missing file
            // gives an empty list.
            return webSourceList;

        }

        /// <summary>
        /// initProgramDataFiles
        /// </summary>
        /// <param name="dataPath"></param>
        /// <returns></returns>
        public static bool InitProgramDataFiles(string dataPath)
        {

           
            try
            {
                // CreateDirectory does nothing for a folder that already exists, so calling this
                // on every start does not fail on an existing tree.
                Directory.CreateDirectory(dataPath + @"\SatData\");
                Directory.CreateDirectory(dataPath + @"\SatData\WebLists\");
                Directory.CreateDirectory(dataPath + @"\SatData\SpaceTrackTleLists\");
                Directory.CreateDirectory(dataPath + @"\SatData\SpaceTrackLists\");
                Directory.CreateDirectory(dataPath + @"\SatData\TleLists\");
                Directory.CreateDirectory(dataPath + @"\Configuration\");
                Directory.CreateDirectory(dataPath + @"\LogFiles\");
            }

            catch (Exception)
            {
                // Folders are created first because the files written next go into Configuration;
                // a failure here stops before any file is written.
                return true;
            }

            try
            {
                // CreateFileFromResources writes only a missing file, so an edited
                // WebDataSources.txt or Options.txt is kept across starts.
                if (CreateFileFromResources(dataPath + @"\Configuration\WebDataSources.txt", "TleTools.Resources.WebDataSources.txt"))
                    return true;
            }
            catch (Exception )
            {
                return true;
            }

            try
            {
                if (CreateFileFromResources(dataPath + @"\Configuration\Options.txt", "TleTools.Resources.Options.txt"))
                    return true;
            }
            catch (Exception)
            {
                return true;
            }

            // False means every folder exists and both configuration files are present.
            return false;

        }

        /// <summary>
        /// createFile
        /// </summary>
        /// <param name="dataFilePath"></param>
        /// <param name="resourcesPath"></param>
        /// <returns></returns>
        public static bool CreateFileFromResources(string dataFilePath, string resourcesPath)
        {
            bool result = false;

            // An existing file is left untouched and the method returns false.
            if (!File.Exists(dataFilePath))
            {
                // GetManifestResourceStream returns null for an unknown resource name, and the
                // StreamReader below then throws outside this method's try, leaving
                // InitProgramDataFiles to catch it.
                Stream ioStream = Assembly.GetExecutingAssembly().
                    GetManifestResourceStream(resourcesPath);

                string content = null;

                using (StreamReader reader = new StreamReader(ioStream))
                {
                    content = reader.ReadToEnd();
                }

                // Both CRLF and LF endings split lines, empty lines are dropped, and WriteLine
                // rewrites each line with the platform newline.
                string[] lines = content.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    using (StreamWriter sw = new StreamWriter(dataFilePath))
                    {
                        foreach (string line in lines)
                        {
                            sw.WriteLine(line);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Write failures are printed to the console and returned as true.
                    result = true;
                    Console.WriteLine("initProgramDataFiles() {0} {1}  {2}",
                        "CreateFileFromResources Exception for ", resourcesPath, ex);
                }
            }
            return result;
        }


    }
}
