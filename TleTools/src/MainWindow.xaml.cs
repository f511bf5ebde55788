using System;
using System.Windows;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Reflection;

namespace TleTools
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        
        private string dataPath = @"C:\ProgramData\TleTools";

        private Dictionary<string, string> Options = new Dictionary<string, string>();
      
        private string errorLogString = null;

        private bool firstOKWebUpdate = false;
        private bool firstERRORWebUpdate = false;

        private string webListUpdateOkString = null;

        private string versionString = "0.91";
        
        private List<WebSourcesData> webDataSourceList = new List<WebSourcesData>();

        private List<TleData> tleDataList = new List<TleData>();
        private List<TleData> tleDataListErrors = new List<TleData>();

        private bool inInit = false;
        private string osVersion = null;


        /// <summary>
        /// Main Window
        /// </summary>
        public MainWindow()
        {
            
            // Fixes the culture so that parsing and comparisons behave the same on every machine.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

            InitializeComponent();

            TleToolsMainWindow.Background = Global.backgroundBrush;

            // Initialize program files in ProgramData
            if (Files.InitProgramDataFiles(dataPath))
            {
                TextBox1.Text += "-- ERROR --   files.InitProgramDataFiles()\n\n";
                MessageBox.Show("InitProgramDataFiles()\n\n", "ERROR", MessageBoxButton.OK, MessageBoxImage.Hand);

            }

            // See if LogFile.tx exists, if yes root it in the text window
            if (File.Exists(dataPath + @"\LogFiles\LogFile.txt"))
            {
                String output = File.ReadAllText(dataPath + @"\LogFiles\LogFile.txt");
                TextBox1.Text = output;
            }
            // Otherwise say hi
            else
            {
                TextBox1.Text += "Program Data Path:  " + dataPath + "\n\n";
                
            }

            // Get the options from the ProgramData Options file
            Options = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\Options.txt");

            inInit = true;
            // inInit suppresses the Checked handler while the menu state is set from the file;
            // without it, loading would rewrite Options.txt.
            AdvancedMenuItem.IsChecked = Convert.ToBoolean(Options["Advanced"]);
            inInit = false;

            // if advanced mode is checked
            if (Convert.ToBoolean(Options["Advanced"]))
            {
                TleToolsMainWindow.Title = Global.titleStringAdvanced;
                ResultsTextBlock.Visibility = Visibility.Hidden;

            }
            // advanced mode not checked
            else
            {
                TleToolsMainWindow.Title = Global.titleStringBasic;
                EventsLogRadioButton.Visibility = Visibility.Hidden;
                ClearEventsLogButton.Visibility = Visibility.Hidden;
                LogFileRadioButton.Visibility = Visibility.Hidden;
            }

            // Check for updates
            CheckForUpdate();

            // Get OS Version
            osVersion = getOSInfo();
            
        }

        /// <summary>
        /// getOSInfo - get versions of windows operating systems
        /// </summary>
        /// <returns></returns>
        private string getOSInfo()
        {
            //Get Operating system information.
            OperatingSystem os = Environment.OSVersion;
            //Get version information about the os.
            Version vs = os.Version;

            //Variable to hold our return value
            string operatingSystem = "";
            
            if (os.Platform == PlatformID.Win32Windows)
            {
                //This is a pre-NT version of Windows
                switch (vs.Minor)
                {
                    case 0:
                        operatingSystem = "95";
                        break;
                    case 10:
                        // Revision is an int, so its text can never contain a letter and this
                        // comparison is always false.
                        if (vs.Revision.ToString() == "2222A")
                            operatingSystem = "98SE";
                        else
                            operatingSystem = "98";
                        break;
                    case 90:
                        operatingSystem = "Me";
                        break;
                    default:
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {

                switch (vs.Major)
                {
                    case 3:
                        operatingSystem = "NT 3.51";
                        break;
                    case 4:
                        operatingSystem = "NT 4.0";
                        break;
                    case 5:
                        if (vs.Minor == 0)
                            operatingSystem = "2000";
                        else
                            operatingSystem = "XP";
                        break;
                    // 6.2 is also what Windows 10 reports to a program without a manifest; major
                    // versions above 6 give an empty string.
                    case 6:
                        if (vs.Minor == 0)
                            operatingSystem = "Vista";
                        else if (vs.Minor == 1)
                            operatingSystem = "7";
                        else if (vs.Minor == 2)
                            operatingSystem = "8";
                        else
                            operatingSystem = "8.1";
                        break;
                    default:
                        break;
                }
                //Make sure we actually got something in our OS check
                //We don't want to just return " Service Pack 2" or " 32-bit"
                //That information is useless without the OS version.
            }
            // Empty means the platform or version was not recognised, and then no suffix is added.
            if (operatingSystem != "")
            {
                //Got something.  Let's prepend "Windows" and get more info.
                operatingSystem = "Windows " + operatingSystem;
                //See if there's a service pack installed.
                if (os.ServicePack != "")
                {
                    //Append it to the OS name.  i.e. "Windows XP Service Pack 3"
                    operatingSystem += " " + os.ServicePack;
                }
                //Append the OS architecture.  i.e. "Windows XP Service Pack 3 32-bit"
                operatingSystem += " " + getOSArchitecture().ToString() + "-bit";
            }
            //Return the information we've gathered.
            return operatingSystem;
        }

        /// <summary>
        /// getOSArchitecture
        /// </summary>
        /// <returns></returns>
        private int getOSArchitecture()
        {
            // The operating system's width, also for a 32-bit process on 64-bit Windows.
            return (Environment.Is64BitOperatingSystem ? 64 : 32);
        }
        

        /// <summary>
        /// checkForUpdate
        /// </summary>
        private void CheckForUpdate()
        {
            string currentVersionString = Web.GetCurrentVersionNumber();

            if (currentVersionString != null)
            {
                // Any difference in the version text, older or newer, triggers the prompt; the
                // versions are not ordered.
                if (currentVersionString.Trim() == versionString.Trim())
                {
                    return;
                }

                else
                {
                    MessageBoxResult result = MessageBoxResult.Cancel;

                    result = MessageBox.Show("A newer version of TleTools is available.\nDownload Update ?",
                        "TLE Tools Version Check", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    
                    if (result == MessageBoxResult.OK)
                    {
                        Process.Start("iexplore", "http://www.satellite-tools.example/TleTools/TleTools.html");
                    }

                }
            }

            else
            {
                MessageBox.Show("Unable to check version number.\nInternet connection is required.\nTry again later.",
                    "Web Error", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// startTleToolsConsole
        /// </summary>
        /// <returns></returns>
        private bool StartTleToolsConsole()
        {
            bool error = false;

            // Looks for the console next to this executable, not in the data folder.
            string executableLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            if (File.Exists(executableLocation + @"\TleToolsConsole.exe"))
            {

                string consoleFilePath = Path.Combine(executableLocation, "TleToolsConsole.exe");

                using (Process p = Process.Start(consoleFilePath))
                {
                    // Blocks the UI thread until the console exits, so the log reloaded below is
                    // complete.
                    p.WaitForExit();
                }

                // Switching the radio button also fires LogFileRadioButton_Checked, which loads
                // the log; the read below then loads it again.
                LogFileRadioButton.IsChecked = true;

                if (File.Exists(dataPath + @"\LogFiles\LogFile.txt"))
                {
                    String output = File.ReadAllText(dataPath + @"\LogFiles\LogFile.txt");
                    TextBox1.Text = output;
                }
            }
            else
            {
                TextBox1.Text += "-- ERROR -- File does not exist:\n" + executableLocation + @"\TleToolsConsole.exe" + "\n\n";

            }

            return error;
        }


        /// <summary>
        /// updateWebLists
        /// </summary>
        /// <returns></returns>
        private bool WebListsUpdate()
        {
            bool error = false;

            // Resets the flags so that the first success of each run writes the section heading.
            firstOKWebUpdate = false;
            firstERRORWebUpdate = false;

            // Uses += on a field that is never cleared, so text builds up across repeated calls.
            webListUpdateOkString += "Web List Update: ON\n";

            // Get Web Data

            if (webDataSourceList.Count > 0)
            {
                                // show sort setting
                if (Boolean.Parse(Options["Sort"]))
                {
                    webListUpdateOkString += "Sort: ON\n\n";
                }
                else
                {
                    webListUpdateOkString += "Sort: OFF\n\n";
                }

                // loop through each web address line in the webDataSources.txt file
                foreach (WebSourcesData webSource in webDataSourceList)
                {
                    // if that source is checked - get the data 
                    if (webSource.check.ToUpper() == "CHECKED")
                    {

                        // do everything (load, sort, save) to single web source
                        DownloadWebData(webSource.webUrl, webSource.localFileName, Boolean.Parse(Options["Sort"]));

                    }
                }
            }
            else
            {
                errorLogString += "Empty web source list.\n";
            }

            return error;
        }


        /// <summary>
        /// downloadWebData
        /// </summary>
        /// <param name="webUrl"></param>
        /// <param name="fileName"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        private bool DownloadWebData(string webUrl, string fileName, bool sort)
        {
            bool error = false;

            // Try to load the TLE Data from the web source.
            tleDataList = Web.LoadTleDataList(webUrl);

            // This shouldn't happen -  result of TLE source being changed. or could be Internet Problem, etc. 
            if (tleDataList.Count < 1)
            {
                TextBox1.Text += "No TLE Data loaded from\n" + webUrl + "\n";
            }


            else
            {

                if (!firstOKWebUpdate)
                {
                    webListUpdateOkString += "Web List Data downloaded from:\n  OK - " + webUrl + "\n";
                    firstOKWebUpdate = true;

                }
                else
                {
                    webListUpdateOkString += "  OK - " + webUrl + "\n";
                }               

                // Sort Alphabetical if checkbox "Sort" is checked
                if (sort)
                {

                    // A null satName throws here. The ordering uses the culture fixed to en-US in
                    // the constructor.
                    tleDataList.Sort(delegate(TleData s1, TleData s2) { return s1.satName.CompareTo(s2.satName); });
                }

                // write data to file
                if (Web.WriteTleDataSourceFile(tleDataList, fileName))
                {
                    TextBox1.Text += "Error writing File:\n" + fileName;
                    error = true;
                }

            }


            return error;
        }


        /// <summary>
        /// EventsLogRadioButton_Checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EventsLogRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (File.Exists(dataPath + @"\LogFiles\EventsLog.txt"))
            {
                string output = File.ReadAllText(dataPath + @"\LogFiles\EventsLog.txt");
                TextBox1.Text = output;
            }
            else
            {
                TextBox1.Clear();
            }
        }

        /// <summary>
        /// LogFileRadioButton_Checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogFileRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (File.Exists(dataPath + @"\LogFiles\LogFile.txt"))
            {
                string output = File.ReadAllText(dataPath + @"\LogFiles\LogFile.txt");
                TextBox1.Text = output;

            }
            else
            {
                TextBox1.Clear();
            }
        }

        /// <summary>
        /// ClearEventsLogButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearEventsLogButton_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(dataPath + @"\LogFiles\EventsLog.txt"))
            {
                File.Delete(dataPath + @"\LogFiles\EventsLog.txt");
            }

           
            // Deleting and then recreating leaves an empty events log, so the radio handler shows
            // an empty view rather than clearing the text because the file is missing.
            using (StreamWriter sw = File.CreateText(dataPath + @"\LogFiles\EventsLog.txt"))
            {
                sw.Close();

            }
            // Checking the button also fires its handler, which reads the now empty file.
            EventsLogRadioButton.IsChecked = true;

            TextBox1.Clear();
        }

        /// <summary>
        /// ExitMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// RunMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RunMenuItem_Click(object sender, RoutedEventArgs e)
        {
            StartTleToolsConsole();
        }

        /// <summary>
        /// RunButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            StartTleToolsConsole();
        }

        /// <summary>
        /// OptionsMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Options options = new Options();
            options.Owner = this;
            options.ShowDialog();
            // Reloaded so that File > Advanced, which writes the whole dictionary, keeps what the dialog saved.
            Options = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\Options.txt");
        }

        /// <summary>
        /// SpaceTrackListsMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpaceTrackListsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SpaceTrackLists spaceTrackListsWindow = new SpaceTrackLists();
            spaceTrackListsWindow.Owner = this;
            spaceTrackListsWindow.ShowDialog();
        }

        /// <summary>
        /// TaskSchedulerMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TaskSchedulerMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // osVersion is empty for unrecognised systems, and those go on to the scheduler
            // window.
            if (osVersion.Contains("XP"))
            {
                MessageBox.Show(" Task Scheduler function not available on computers running XP.",
                    "XP Detected", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                TaskSchedule taskScheduleWindow = new TaskSchedule();
                taskScheduleWindow.Owner = this;
                taskScheduleWindow.ShowDialog();
            }
        }

        /// <summary>
        /// HelpMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpMenuItem_Click(object sender, RoutedEventArgs e)
        {

            if (Convert.ToBoolean(Options["Advanced"]))
            {
                try
                {
                    Process.Start("http://www.satellite-tools.example/TleTools/TleToolsAdvanced.html");
                }
                catch
                {
                    MessageBox.Show(" Unable to load:\n\n http://www.satellite-tools.example/TleTools/TleToolsAdvanced.html",
                       "Web Error", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                try
                {
                    Process.Start("http://www.satellite-tools.example/TleTools/TleToolsBasic.html");
                }
                catch
                {
                    MessageBox.Show(" Unable to load:\n\n http://www.satellite-tools.example/TleTools/TleToolsBasic.html",
                       "Web Error", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            
        }

        /// <summary>
        /// AdvancedMenuItem_Checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            if (!inInit)
            {
                Options["Advanced"] = "True";
                Files.WriteDictionaryToFile(Options, dataPath + @"\Configuration\Options.txt");

                TleToolsMainWindow.Title = Global.titleStringAdvanced;

            }
        }

        /// <summary>
        /// AdvancedMenuItem_Unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdvancedMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!inInit)
            {
                Options["Advanced"] = "False";
                // Leaving advanced mode resets every advanced option to the basic defaults listed
                // here and saves them.
                Options["Sort"] = "True";
                Options["TLE Check"] = "True";
                Options["Delete Bad TLEs"] = "True";
                Options["TLE Check Offset"] = "2";
                Options["Space Track Update"] = "True";
                Options["File Copy"] = "True";
                Options["Email"] = "False";
                Options["Email Only Errors"] = "False";
                Options["FTP"] = "False";
                Files.WriteDictionaryToFile(Options, dataPath + @"\Configuration\Options.txt");

                TleToolsMainWindow.Title = Global.titleStringBasic; 
            }
        }

        /// <summary>
        /// FileMenuItem_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileMenuItem_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
