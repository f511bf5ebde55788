/*
 * Shows the configured web data sources in an editable grid and saves them back to
 * WebDataSources.txt in the Configuration folder. The constructor loads the entries through
 * Files.ReturnWebDataSourceList and copies each into a DataTable with Use, URL and FileName string
 * columns. The grid is bound to a DataView of that table, so edits in the grid land in the table.
 * WriteWebListsDataToFile writes the table rows rather than the loaded list, so the file holds
 * whatever the grid shows. The "Advanced" option only selects the title and the help page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace TleTools
{
    /// <summary>
    /// Interaction logic for WebLists.xaml
    /// </summary>
    public partial class WebLists : Window
    {
        /// <summary>
        /// Data root; both Options.txt and WebDataSources.txt live in its Configuration subfolder.
        /// </summary>
        private string dataPath = @"C:\ProgramData\" + Global.programNameStr;
        /// <summary>
        /// Filled once in the constructor and used only to seed the table.
        /// </summary>
        private List<WebSourcesData> webDataSourceList = new List<WebSourcesData>();
        /// <summary>
        /// The grid's backing store, with one row per source and text in every column.
        /// </summary>
        private DataTable WebListsTable = new DataTable("WebLists");
        private DataView webListDataView;
        Dictionary<string, string> Options = new Dictionary<string, string>();

        public WebLists()
        {
            //Forcing the 'en-US' culture so the outputing of numbers and the checking uses a period ('.') for the decimal seperator.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");


            InitializeComponent();

            WebListsWindow.Background = Global.backgroundBrush;

            // The "Advanced" key must exist and parse as a Boolean, or the constructor throws.
            Options = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\" + "Options.txt");

            WebListsTable.Columns.Add("Use", typeof(string));
            WebListsTable.Columns.Add("URL", typeof(string));
            WebListsTable.Columns.Add("FileName", typeof(string));

            webListDataView = new DataView();
            webListDataView.Table = WebListsTable;

            // Bind the DataView to the DataGrid itemsource
            WebListsDataGrid.ItemsSource = webListDataView;

            if (Convert.ToBoolean(Options["Advanced"]) == true)
            {
                WebListsWindow.Title = Global.titleStringAdvanced + "  Web Lists" + "  73 de " + Global.userCallSign;
            }
            else
            {
                WebListsWindow.Title = Global.titleStringBasic + "  Web Lists" + "  73 de " + Global.userCallSign;
            }


            webDataSourceList = Files.ReturnWebDataSourceList(dataPath);

            string fileNameStr;

            foreach (WebSourcesData wdsd in webDataSourceList)
            {
                fileNameStr = wdsd.localFileName.Trim();

                // Only the part after the last backslash is shown, e.g. "D:\Data\weather.txt"
                // becomes "weather.txt", so a save writes the bare name back, not the full path.
                WebListsTableAddRow(wdsd.check, wdsd.webUrl, fileNameStr.Substring(fileNameStr.LastIndexOf(@"\") + 1));
            }
        }

        /// <summary>
        /// Adds one row with the values as given, with no trimming or checks.
        /// </summary>
        public void WebListsTableAddRow(string Use, string URL, string FileName)
        {            
            DataRow newRow = WebListsTable.NewRow();
            newRow["Use"] = Use;
            newRow["URL"] = URL;
            newRow["FileName"] = FileName;
            WebListsTable.Rows.Add(newRow);
        }

        private void WebListsDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {

        }

        /// <summary>
        /// Overwrites the whole sources file with one line per grid row, in the form "URL,
        /// FileName, Use". Returns true on any failure, which is shown in a message box.
        /// </summary>
        public bool WriteWebListsDataToFile()
        {
            bool error = false;
            string outputString;

            try
            {
                // The StreamWriter replaces the file's contents, so rows deleted from the grid are
                // dropped from the file.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(dataPath + @"\Configuration\" + "WebDataSources.txt"))
                {
                    foreach (DataRow row in WebListsTable.Rows)
                    {
                        // Each field is trimmed before joining, e.g. URL "src ", FileName "b.txt"
                        // and Use " x" give "src, b.txt, x".
                        outputString = row["URL"].ToString().Trim() + ", " +
                            row["FileName"].ToString().Trim() + ", " +
                            row["Use"].ToString().Trim();

                        file.WriteLine(outputString);
                    }
                }
            }
            catch (Exception)
            {
                error = true;
                MessageBox.Show("Unable to write:\n\n" + dataPath + @"\Configuration\" + "WebDataSources.txt", "Web Lists Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return error;
        }


        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The returned flag is ignored here, because the write method already reports failures
            // itself.
            WriteWebListsDataToFile();
        }

        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WriteWebListsDataToFile();
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HelpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Advanced or Basic help page in the default browser, based on the saved
            // option; a failure to start it shows a message instead.
            if (Convert.ToBoolean(Options["Advanced"]) == true)
            {
                try
                {
                    System.Diagnostics.Process.Start("http://www.tle-help.example/" + Global.programNameStr + "/" + Global.programNameStr + "Advanced.html");
                }
                catch
                {
                    MessageBox.Show(" Unable to load:" + "\n\n http://www.tle-help.example/" + Global.programNameStr + "/" + Global.programNameStr + "Advanced.html", "Web Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                try
                {
                    System.Diagnostics.Process.Start("http://www.tle-help.example/" + Global.programNameStr + "/" + Global.programNameStr + "Basic.html");
                }
                catch
                {
                    MessageBox.Show(" Unable to load:" + "\n\n http://www.tle-help.example/" + Global.programNameStr + "/" + Global.programNameStr + "Basic.html", "Web Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
    }
}
