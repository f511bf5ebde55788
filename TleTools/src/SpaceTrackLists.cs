/*
 * A WPF window for building space track lists. These are files of satellite name and NORAD number
 * pairs kept under SatData\SpaceTrackLists, and they are filled from downloaded TLE web lists kept
 * under SatData\WebLists. The constructor reads the options file, binds a two-column DataTable to
 * the grid and calls InitializeProgram, which fills the web list combo box and satellite list box
 * and then the track list combo box and table. Choosing a satellite in the list box appends it to
 * the table unless its NORAD number is already there, and saving validates every row before
 * writing the table to the selected file. The shared inInit flag silences table loads and
 * selection handlers while code refills controls, so it has to be set and cleared around each
 * refill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace TleTools {
    public partial class SpaceTrackLists : Window {
        //
        // Globals 
        //
        DataView SpaceTrackListDataView;

        /// <summary>
        /// Web sources read by UpdateWebLists; static, so every instance of the window shares the
        /// last list read.
        /// </summary>
        static List<WebSourcesData> webDataSourceList = new List<WebSourcesData>();
        /// <summary>
        /// Options file contents read in the constructor; UpdateWebLists reads its Sort entry and
        /// the help menu its Advanced entry, so both keys must exist or the dictionary indexer
        /// throws.
        /// </summary>
        static Dictionary<string, string> Options = new Dictionary<string, string>();

        /// <summary>
        /// Root data folder with no trailing separator; every path below appends a subfolder
        /// beginning with a backslash.
        /// </summary>
        string dataPath = @"C:\ProgramData\TleTools";
        Dictionary<string, string> options = new Dictionary<string, string>();
        /// <summary>
        /// Full paths of the files in the WebLists folder, in the same order as the WebListComboBox
        /// items, so LoadWebListSatsListBox indexes this list with the combo box's SelectedIndex.
        /// </summary>
        static List<string> webListsList = new List<string>();
        static List<NameNoradData> satNameNoradList = new List<NameNoradData>();
        /// <summary>
        /// Name and NORAD pairs last read from the selected track list file.
        /// </summary>
        List<NameNoradData> spaceTrackListsList = new List<NameNoradData>();

        List<TleData> satTleList = new List<TleData>();
        List<string> spaceTrackListComboBoxList = new List<string>();

        /// <summary>
        /// Backing data of the grid: one row per satellite, with SatName and NORAD string columns
        /// added in the constructor.
        /// </summary>
        DataTable SpaceTrackListTable = new DataTable("SpaceTrackList");

        /// <summary>
        /// okLogString collects the full download report that is shown to the user, while
        /// errorLogString collects only failures; errorLogString being non-null after an update
        /// selects the error icon.
        /// </summary>
        String okLogString = null;
        String errorLogString = null;
        String errorString = null;
        /// <summary>
        /// True while code refills controls; the selection handlers and
        /// LoadSpaceTrackListTableFromFile do nothing while it is set.
        /// </summary>
        bool inInit = true;

        // Constructor 
        public SpaceTrackLists() {
            // Sets the thread culture so that culture-sensitive conversions and the string
            // CompareTo used for sorting names give the same results on every machine.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

            InitializeComponent();

            SpaceTrackListsWindow.Title = "TLE Tools v0.9   Space Track Lists";
            SpaceTrackListsWindow.Background = Global.backgroundBrush;

            Options = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\Options.txt");


            // The grid binds to a DataView over the table, so rows added to or cleared from the
            // table show in the grid with no further code.
            SpaceTrackListTable.Columns.Add("SatName", typeof(string));
            SpaceTrackListTable.Columns.Add("NORAD", typeof(string));
            SpaceTrackListDataView = new DataView();
            SpaceTrackListDataView.Table = SpaceTrackListTable;
            SpaceTrackListDataGrid.ItemsSource = SpaceTrackListDataView;

            options = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\Options.txt");
            // The Advanced entry must read as a boolean such as "True" or "False", or
            // Convert.ToBoolean throws.
            if (Convert.ToBoolean(options["Advanced"])) {
                SpaceTrackListsWindow.Title = Global.titleStringAdvanced + "  Space Track Lists  73 de LORSAREL";
            }
            else {
                SpaceTrackListsWindow.Title = Global.titleStringBasic + "  Space Track Lists  73 de LORSAREL";
            }

            InitializeProgram();
            //
            // If no files found create from WebLists
            //
            List<string> spaceTrackListsLists = new List<string>();
            // If the SpaceTrackLists folder holds no file and the amateur web list exists, a track
            // list of the same name is seeded from that list's satellites and the combo box is
            // refilled to show it.
            spaceTrackListsLists = Files.ReturnListOfFilesFromPath(dataPath + @"\SatData\SpaceTrackLists\");
            if (spaceTrackListsLists.Count <= 0) {
                if (File.Exists(dataPath + @"\SatData\WebLists\Celestrak-Amateur.txt")) {
                    List<TleData> tleList = new List<TleData>();
                    tleList = Files.ReturnTleDataList(dataPath + @"\SatData\WebLists\Celestrak-Amateur.txt");
                    List<NameNoradData> nameNoradList = new List<NameNoradData>();
                    if (tleList.Count > 0) {
                        nameNoradList = Files.ReturnNameNoradList(tleList);
                    }
                    // An empty web list yields no pairs, so no empty track list file is written.
                    if (nameNoradList.Count > 0) {
                        Files.WriteNameNoradListToFile(nameNoradList, dataPath + @"\SatData\SpaceTrackLists\Celestrak-Amateur.txt");
                        InitializeSpaceTrackListComboBox();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the web list controls first, because InitializeSpaceTracksLists clears inInit when
        /// web lists exist. The track list combo box is filled next, and selecting its first item
        /// raises its handler. The table is then loaded explicitly. Each load clears the table
        /// first, so the rows are not doubled. inInit ends false in every case.
        /// </summary>
        private void InitializeProgram() {
            inInit = true;
            this.InitializeSpaceTracksLists(false);
            InitializeSpaceTrackListComboBox();
            LoadSpaceTrackListTableFromFile(dataPath + @"\SatData\SpaceTrackLists\" + SpaceTrackListComboBox.SelectedItem);
            inInit = false;
        }

        private void LoadSpaceTrackListTableFromFile(string filePath) {
            // Clearing the rows first makes the table hold exactly the contents of one file.
            if (!inInit) {
                SpaceTrackListTable.Rows.Clear();
                spaceTrackListsList = Files.ReturnNameNoradListFromFile(filePath);
                this.LoadSpaceTrackListTable(spaceTrackListsList);
            }
        }

        /// <summary>
        /// Fills the combo box with the file names in SpaceTrackLists and selects the first one,
        /// which raises SpaceTrackListComboBox_SelectionChanged. Returns false in every case.
        /// </summary>
        private bool InitializeSpaceTrackListComboBox() {
            bool retFlag = false;
            string text = null;
            spaceTrackListComboBoxList = Files.ReturnListOfFilesFromPath(dataPath + @"\SatData\SpaceTrackLists");
            SpaceTrackListComboBox.Items.Clear();
            if (spaceTrackListComboBoxList.Count > 0) {
                foreach (string file in spaceTrackListComboBoxList) {
                    // Keeps the text after the last backslash, for example
                    // "...\SpaceTrackLists\Weather.txt" gives "Weather.txt".
                    text = file.Substring((file.LastIndexOf(@"\") + 1)).Trim();
                    SpaceTrackListComboBox.Items.Add(text);
                }
                if (SpaceTrackListComboBox.Items.Count > 0) {
                    SpaceTrackListComboBox.SelectedIndex = 0;
                }
            }
            return retFlag;
        }

        /// <summary>
        /// Load the WeblistsComboBox and load the Sats selected in the ListBox
        /// </summary>
        private bool InitializeSpaceTracksLists(bool updateWebLists) {
            bool errorFlag = false;
            if (updateWebLists) {
                UpdateWebLists();
            }
            WebListComboBox.Items.Clear();
            LoadWebListComboBox();
            if (WebListComboBox.Items.Count > 0) {
                inInit = false;
                LoadWebListSatsListBox();
            }
            else {
                UpdateWebLists();
                if (WebListComboBox.Items.Count > 0) {
                    inInit = false;
                    LoadWebListSatsListBox();
                }
                else {
                    errorFlag = true;
                }
            }
            return errorFlag;
        }

        /// <summary>
        /// Edit the SpaceTrackList before WriteSpaceTrackListTableToFile()
        /// </summary>
        public bool CheckSpaceTrackListTable() {
            bool errorStatus = false;
            string errorString = null;

            foreach (DataRow row in SpaceTrackListTable.Rows) {
                if (row["SatName"].ToString().Trim().Length == 0) {
                    errorString += (row["SatName"].ToString() + "  " + row["NORAD"].ToString() + "  [NO SAT NAME]\n");
                }
                else if (row["NORAD"].ToString().Length != 5) {
                    errorString += (row["SatName"].ToString() + "  " + row["NORAD"].ToString() + "  [NORAD NUMBER LENGTH NOT EQUAL 5]\n");
                }
                else {
                    try {
                        // Only whether the conversion throws matters; the parsed value is not
                        // used.
                        Convert.ToInt32(row["NORAD"].ToString());
                    }
                    catch {
                        errorString += (row["SatName"].ToString() + "  " + row["NORAD"].ToString() + "  [INVALID NORAD NUMBER]\n");
                    }
                }
            }
            if (errorString != null) {
                MessageBox.Show(errorString + "\nFile will not be saved until all errors are fixed.", "Space Track List Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                errorStatus = true;
            }
            return errorStatus;
        }

        /// <summary>
        /// Save the SpaceTrackList to an external file. 
        /// </summary>
        public bool WriteSpaceTrackListTableToFile() {
            bool errorFlag = false;
            string fileName = null;

            if (!CheckSpaceTrackListTable()) {
                if (SpaceTrackListComboBox.Items.Count > 0) {
                    fileName = SpaceTrackListComboBox.SelectedItem.ToString();
                }
                else {
                    fileName = "NewList.txt";
                }
                try {
                    using (StreamWriter outputFile = new StreamWriter(dataPath + @"\SatData\SpaceTrackLists\" + fileName)) {
                        foreach (DataRow row in SpaceTrackListTable.Rows) {
                            outputFile.WriteLine(string.Join(", ", row.ItemArray));
                        }
                    }
                }
                catch {
                    errorFlag = true;
                    MessageBox.Show("Unable to write:\n\n" + dataPath + @"\SatData\SpaceTrackLists\" + fileName, "Space Track List Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            return errorFlag;
        }

        /// <summary>
        /// Appends rows without clearing the table; a null or empty list adds nothing.
        /// </summary>
        public void LoadSpaceTrackListTable(List<NameNoradData> satNameNoradList) {
            if (satNameNoradList != null) {
                if (satNameNoradList.Count > 0) {
                    foreach (NameNoradData sat in satNameNoradList) {
                        this.SpaceTrackListTableAddRow(sat.satName, sat.noradNumber);
                    }
                }
            }
        }
        /// <summary>
        /// Add a row to the SpaceTrackListTable.
        /// Called from LoadSpaceTrackListTable() && WebListSatsListBox_SelectionChanged().
        /// </summary>
        public void SpaceTrackListTableAddRow(string satName, string norad) {
            // NewRow only supplies the table's columns; the row joins the table and the grid when
            // Rows.Add runs.
            DataRow row = SpaceTrackListTable.NewRow();
            row["SatName"] = satName;
            row["NORAD"] = norad;
            SpaceTrackListTable.Rows.Add(row);
        }

        /// <summary>
        /// Resets errorLogString so that a non-null value afterwards means this run failed
        /// somewhere. For each source marked YES, a request is sent and its final address checked
        /// before the TLE data is downloaded. The report is then shown, and the web list combo box
        /// and satellite list box are reloaded. Returns false in every case.
        /// </summary>
        private bool UpdateWebLists() {
            bool errorStatus = false;
            errorLogString = null;
            webDataSourceList = Files.ReturnWebDataSourceList(dataPath);
            if (webDataSourceList.Count < 1) {
                okLogString += "-- ERROR --   files.LoadWebDataSourceList()\r\n\r\n";
                errorLogString += "-- ERROR --   files.LoadWebDataSourceList()\r\n\r\n";
            }
            if (webDataSourceList.Count > 0) {
                okLogString = @"Web List Download:" + "\r\n\r\n";

                foreach (WebSourcesData webSourcesDataElem in webDataSourceList) {
                    // Upper-casing makes "yes" and "Yes" count as enabled too.
                    if (webSourcesDataElem.check.ToUpper() == "YES") {
                        HttpWebResponse response = null;
                        string responseURI = null;
                        bool pingError = false;
                        try {
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(webSourcesDataElem.webUrl);
                            response = (HttpWebResponse)request.GetResponse();
                            // ResponseUri is the address after any redirects the request followed,
                            // so a source that lands on an error page is caught by the checks
                            // below.
                            responseURI = response.ResponseUri.ToString();
                            response.Close();
                        }
                        catch {
                            pingError = true;
                        }
                        if (!pingError) {
                            // A final address containing "404" or "redirect" counts as a failed
                            // source, and its file is not downloaded.
                            if (responseURI.Contains("404") || responseURI.Contains("redirect")) {
                                pingError = true;
                            }
                        }
                        if (!pingError) {
                            // The Sort option must parse as a boolean or Boolean.Parse throws.
                            DownloadWebData(webSourcesDataElem.webUrl, webSourcesDataElem.localFileName, Boolean.Parse(Options["Sort"]));
                        }
                        else {
                            okLogString = okLogString + "  ERROR - " + webSourcesDataElem.webUrl + "\r\n";
                            errorLogString = errorLogString + "  ERROR - " + webSourcesDataElem.webUrl + "\r\n";
                        }
                    }
                }
            }
            else {
                okLogString += "-- NOTICE -- source URLs in WebDataSources.txt.";
                errorLogString += "-- NOTICE -- source URLs in WebDataSources.txt.";
            }

            if (errorLogString != null) {
                MessageBox.Show(okLogString, "Update Web Lists", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else {
                MessageBox.Show(okLogString, "Update Web Lists", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            // inInit stays set while the combo box is refilled, so its selection changes do not
            // load the list box; the list box is then loaded once after the first item is
            // selected.
            inInit = true;
            LoadWebListComboBox();
            inInit = false;
            WebListComboBox.SelectedIndex = 0;
            LoadWebListSatsListBox();
            return errorStatus;
        }

        /// <summary>
        /// Downloads one source's TLE data. An empty result adds an error line to both logs.
        /// Otherwise an OK line is logged, the data is optionally sorted by name and written to
        /// fileName, and a true return from WriteTleDataSourceFile is logged as a write error.
        /// Returns false in every case.
        /// </summary>
        private bool DownloadWebData(string webUrl, string fileName, bool sort) {
            bool errorStatus = false;
            List<TleData> tleDataList = new List<TleData>();

            tleDataList = Web.LoadTleDataList(webUrl);
            if (tleDataList.Count < 1) {
                errorString = "  ERROR - " + webUrl + "\r\n";
                okLogString += errorString;
                errorLogString += errorString;
            }
            else {
                okLogString = okLogString + "  OK - " + webUrl + "\r\n";
                if (sort) {
                    tleDataList.Sort((s1, s2) => s1.satName.CompareTo(s2.satName));
                }
                if (Web.WriteTleDataSourceFile(tleDataList, fileName)) {
                    errorString = "Web.WriteTleDataSourceFile() Error writing File: " + fileName + "\r\n";
                    okLogString += errorString;
                    errorLogString += errorString;
                }
            }
            return errorStatus;
        }

        /// <summary>
        /// First deletes the local file of every source whose check value is exactly "NO". It then
        /// lists the WebLists folder into the combo box. When the folder is empty it warns that a
        /// download will run, which InitializeSpaceTracksLists then does.
        /// </summary>
        public bool LoadWebListComboBox() {
            bool errorStatus = false;
            string text = null;
            List<WebSourcesData> webSourcesDataList = new List<WebSourcesData>();

            webSourcesDataList = Files.ReturnWebDataSourceList(dataPath);
            foreach (WebSourcesData webList in webSourcesDataList) {
                if (File.Exists(webList.localFileName)) {
                    if (webList.check == "NO") {
                        File.Delete(webList.localFileName);
                    }
                }
            }
            WebListComboBox.Items.Clear();
            webListsList = Files.ReturnListOfFilesFromPath(dataPath + @"\SatData\WebLists\");
            if (webListsList.Count > 0) {
                foreach (string file in webListsList) {
                    text = file.Substring((file.LastIndexOf(@"\") + 1));
                    WebListComboBox.Items.Add(text);
                }
            }
            else {
                MessageBox.Show("No Web Lists present.\n\nWeb List download will run.", "Web Access", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            // Selecting the first item raises WebListComboBox_SelectionChanged, which loads the
            // satellite list box unless inInit is set.
            WebListComboBox.SelectedIndex = 0;
            return errorStatus;
        }

        #region event handlers
        private void SpaceTrackListDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e) {
        }

        /// <summary>
        /// Parses a list box entry of the form "name  [norad]". For "ISS (ZARYA)  [25544]", the
        /// text after "[" is "25544]", dropping the last character gives "25544", and removing 5 +
        /// 2 characters from the 20-character entry leaves "ISS (ZARYA)  ", trimmed to the name.
        /// </summary>
        private void WebListSatsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (!inInit) {
                string satNameNorad = null;
                string norad = null;
                string satName = null;
                satNameNorad = WebListSatsListBox.SelectedItem.ToString().Trim();
                norad = satNameNorad.Substring(satNameNorad.IndexOf("[") + 1).Trim();
                norad = norad.Substring(0, (norad.Length - 1)).Trim();
                satName = satNameNorad.Substring(0, (satNameNorad.Length - (norad.Length + 2))).Trim();
                // Quotes are doubled so that a quote in the value cannot end the filter's string
                // literal early; any match means this NORAD number is already listed.
                DataRow[] duplicateRows = SpaceTrackListTable.Select("NORAD = '" + norad.Replace("'", "''") + "'");
                if (duplicateRows.Length > 0) {
                    MessageBox.Show("A satellite with NORAD number: " + norad + "\n\nis already in the list.", "Duplicate", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else {
                    SpaceTrackListTableAddRow(satName, norad);
                }
            }
        }

        /// <summary>
        /// Used when the Webkist Combo box changes value
        /// </summary>
        private void LoadWebListSatsListBox() {
            if (!inInit) {
                NameNoradData nameNoradData;

                string norad = null;
                if (WebListComboBox.Items.Count > 0) {
                    satTleList = Files.ReturnTleDataList(webListsList[WebListComboBox.SelectedIndex]);
                    if (satTleList.Count > 0) {
                        satTleList.Sort((s1, s2) => s1.satName.CompareTo(s2.satName));
                        // Clearing the items changes the selection and would raise
                        // WebListSatsListBox_SelectionChanged, which would then read a null
                        // SelectedItem or add rows.
                        inInit = true;
                        WebListSatsListBox.Items.Clear();
                        foreach (TleData sat in satTleList) {
                            norad = sat.line1.Trim().Substring(2, 5);
                            WebListSatsListBox.Items.Add(sat.satName + "  [" + norad + "]");
                            nameNoradData.satName = sat.satName;
                            nameNoradData.noradNumber = norad;
                            satNameNoradList.Add(nameNoradData);
                        }
                        inInit = false;
                    }
                }
            }
        }

        private void WebListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            LoadWebListSatsListBox();
        }

        private void SpaceTrackListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            LoadSpaceTrackListTableFromFile(dataPath + @"\SatData\SpaceTrackLists\" + SpaceTrackListComboBox.SelectedItem);
        }

        /// <summary>
        /// Opens the web list editor modally, then downloads every enabled web list again and
        /// reloads the controls once it closes.
        /// </summary>
        private void WebListsMenuItem_Click(object sender, RoutedEventArgs e) {
            WebLists webListsWindow = new WebLists();

            webListsWindow.Owner = this;
            webListsWindow.ShowDialog();
            InitializeSpaceTracksLists(true);         // args = 'updateWebLists = true'
        }

        private void DeleteSpaceTrackListButton_Click(object sender, RoutedEventArgs e) {
            // The file is deleted only if it exists and the user confirms. InitializeProgram then
            // reloads every control and selects the first remaining list.
            string filePath = dataPath + @"\SatData\SpaceTrackLists\" + Convert.ToString(SpaceTrackListComboBox.SelectedItem).Trim();
            if (File.Exists(filePath)) {
                MessageBoxResult result = MessageBox.Show("You are about to delete the Space Track List:\n\n" + SpaceTrackListComboBox.SelectedItem.ToString().Trim() + "\n\nDo you wish to continue?", "Space Track List Delete", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.OK) {
                    File.Delete(filePath);
                    InitializeProgram();
                }
            }
        }

        #endregion

        #region buttons and menu items
        //
        // Buttons
        //
        private void SaveSpaceTrackListButton_Click(object sender, RoutedEventArgs e) {
            WriteSpaceTrackListTableToFile();
        }

        private void UpdateWebListsButton_Click(object sender, RoutedEventArgs e) {
            UpdateWebLists();
        }

        private void NewSpaceTrackListButton_Click(object sender, RoutedEventArgs e) {
            // The name must be non-empty and contain ".txt" in any case, for example
            // "Weather.txt".
            if (SpaceTrackListNameTextBox.Text.Length < 1 || !SpaceTrackListNameTextBox.Text.ToUpper().Contains(".TXT")) {
                MessageBox.Show("You must enter a name for the new list\nin the 'Space Track List Name' text box.\nThe file name must have a .txt extension.\n\n", "Error", MessageBoxButton.OKCancel, MessageBoxImage.Hand);
                return;
            }
            MessageBoxResult result = MessageBox.Show("Any changes made to the current list \nsince last save operation will be lost.\n\nDo you wish to continue?", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
            if (result == MessageBoxResult.OK) {
                SpaceTrackListTable.Clear();
                string filePath = dataPath + @"\SatData\SpaceTrackLists\" + SpaceTrackListNameTextBox.Text.Trim();
                // File.Create returns an open stream; disposing it at once closes the new empty
                // file so it can be written later.
                File.Create(filePath).Dispose();
                InitializeSpaceTrackListComboBox();
                // Selecting the new name raises the combo box handler, which loads the empty file
                // into the cleared table.
                SpaceTrackListComboBox.SelectedItem = SpaceTrackListNameTextBox.Text.Trim();
            }
            else {
                return;
            }
        }

        //
        //  Menu Items
        //
        private void SaveMenuItem_Click(object sender, RoutedEventArgs e) {
            WriteSpaceTrackListTableToFile();
        }

        private void UpdateWebListsMenuItem_Click(object sender, RoutedEventArgs e) {
            UpdateWebLists();
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void HelpMenuItem_Click(object sender, RoutedEventArgs e) {
            // Opens the advanced or the basic help page depending on the Advanced option, and
            // shows a message box if no browser process can be started.
            if (Convert.ToBoolean(Options["Advanced"])) {

                try {
                    System.Diagnostics.Process.Start("http://www.jalriza.org/TleTools/TleToolsAdvanced.html");
                }
                catch {
                    MessageBox.Show(" Unable to load:\n\n http://www.jalriza.org/TleTools/TleToolsAdvanced.html", "Web Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else {
                try {
                    System.Diagnostics.Process.Start("http://www.jalriza.org/TleTools/TleToolsBasic.html");
                }
                catch {
                    MessageBox.Show(" Unable to load:\n\n http://www.jalriza.org/TleTools/TleToolsBasic.html", "Web Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
        #endregion
    }
}
