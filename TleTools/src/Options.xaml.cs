/*
 * Shows the options stored in Configuration\Options.txt under the shared data folder and saves the
 * edited values back to that file. The constructor reads the file into optionsDictionary and fills
 * each control from it. WriteOptionsToFile then overwrites, in that same dictionary, only the keys
 * this window edits before writing it out, so other keys such as Advanced go back unchanged, and
 * so do stored passwords whose boxes were left blank. The Save button and the Save menu item both
 * call WriteOptionsToFile, and Exit only closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TleTools
{
    /// <summary>
    /// Interaction logic for Options.xaml
    /// </summary>
    public partial class Options : Window
    {
        /// <summary>
        /// Kept as a field so the constructor and WriteOptionsToFile read and write the same file.
        /// </summary>
        private string dataPath = @"C:\ProgramData\" + Global.programNameStr;
        /// <summary>
        /// Holds every key read from the file, including ones no control shows, so writing it back
        /// keeps them.
        /// </summary>
        Dictionary<string, string> optionsDictionary = new Dictionary<string, string>();

        public Options()
        {
            //Forcing the 'en-US' culture so the outputing of numbers and the checking uses a period ('.') for the decimal seperator.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");


            InitializeComponent();

            OptionsWindow.Background = Global.backgroundBrush;

            optionsDictionary = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\" + "Options.txt");

            // The dictionary indexer throws KeyNotFoundException when a key is missing from the
            // file. Convert.ToBoolean throws FormatException for text other than true or false
            // (case is ignored). Either way a damaged Options.txt stops the window from being
            // created at the first bad entry.
            bool advanced = Convert.ToBoolean(optionsDictionary["Advanced"]);

            if (advanced == true)
            {
                // With Advanced true the title reads "TLE Tools v0.9 Advanced  Options  73 de "
                // followed by the call sign from Global, with two spaces before each added part.
                OptionsWindow.Title = Global.titleStringAdvanced + "  Options" + "  73 de " + Global.userCallSign;
            }
            else
            {
                OptionsWindow.Title = Global.titleStringBasic + "  Options" + "  73 de " + Global.userCallSign;
            }

            // Advanced is shown only: File > Advanced in the main window sets it.
            AdvancedCheckBox.IsChecked = advanced;
            SortCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["Sort"]);
            TleCheckCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["TLE Check"]);
            DeleteBadTlesCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["Delete Bad TLEs"]);
            // The offset is shown as stored text and is not parsed here.
            TleCheckOffsetTextBox.Text = optionsDictionary["TLE Check Offset"];
            SpaceTrackUpdateCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["Space Track Update"]);
            FileCopyCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["File Copy"]);
            FtpCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["FTP"]);
            EmailCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["Email"]);
            EmailOnlyErrorsCheckBox.IsChecked = Convert.ToBoolean(optionsDictionary["Email Only Errors"]);

            SpaceTrackUserNameTextBox.Text = optionsDictionary["Space Track User Name"];
            FileCopyPath1TextBox.Text = optionsDictionary["File Copy Path 1"];
            FileCopyPath2TextBox.Text = optionsDictionary["File Copy Path 2"];
            FileCopyPath3TextBox.Text = optionsDictionary["File Copy Path 3"];
            FileCopyPath4TextBox.Text = optionsDictionary["File Copy Path 4"];
            FtpDestinationTextBox.Text = optionsDictionary["FTP Destination"];
            FtpUserNameTextBox.Text = optionsDictionary["FTP User Name"];
            SmtpServerTextBox.Text = optionsDictionary["SMTP Server"];
            EmailAddressTextBox.Text = optionsDictionary["Email Address"];
            EmailUserNameTextBox.Text = optionsDictionary["Email User Name"];

            // The passwords are stored encrypted and not shown; the boxes start empty.

            // In basic mode the options that leaving advanced mode resets are shown but not editable.
            foreach (Control control in new Control[] { SortCheckBox, TleCheckCheckBox, DeleteBadTlesCheckBox,
                TleCheckOffsetTextBox, SpaceTrackUpdateCheckBox, FileCopyCheckBox, FtpCheckBox, EmailCheckBox, EmailOnlyErrorsCheckBox })
            {
                // Disabling only blocks edits. WriteOptionsToFile still writes these controls'
                // values, which in basic mode are the ones just loaded, so the file keeps them.
                control.IsEnabled = advanced;
            }
        }

        /// <summary>
        /// Writes every option back to Options.txt in the "key, value" form the console reads.
        /// Returns true on failure.
        /// </summary>
        public bool WriteOptionsToFile()
        {
            // IsChecked is a bool?, so ToString gives "True" or "False", the forms the
            // constructor's Convert.ToBoolean reads back; a null state would give an empty string.
            optionsDictionary["Sort"] = SortCheckBox.IsChecked.ToString();
            optionsDictionary["TLE Check"] = TleCheckCheckBox.IsChecked.ToString();
            optionsDictionary["Delete Bad TLEs"] = DeleteBadTlesCheckBox.IsChecked.ToString();
            // Text values are trimmed, so spaces typed around a value are not stored, and an empty
            // box stores an empty value.
            optionsDictionary["TLE Check Offset"] = TleCheckOffsetTextBox.Text.Trim();
            optionsDictionary["Space Track Update"] = SpaceTrackUpdateCheckBox.IsChecked.ToString();
            optionsDictionary["File Copy"] = FileCopyCheckBox.IsChecked.ToString();
            optionsDictionary["FTP"] = FtpCheckBox.IsChecked.ToString();
            optionsDictionary["Email"] = EmailCheckBox.IsChecked.ToString();
            optionsDictionary["Email Only Errors"] = EmailOnlyErrorsCheckBox.IsChecked.ToString();

            optionsDictionary["Space Track User Name"] = SpaceTrackUserNameTextBox.Text.Trim();
            optionsDictionary["File Copy Path 1"] = FileCopyPath1TextBox.Text.Trim();
            optionsDictionary["File Copy Path 2"] = FileCopyPath2TextBox.Text.Trim();
            optionsDictionary["File Copy Path 3"] = FileCopyPath3TextBox.Text.Trim();
            optionsDictionary["File Copy Path 4"] = FileCopyPath4TextBox.Text.Trim();
            optionsDictionary["FTP Destination"] = FtpDestinationTextBox.Text.Trim();
            optionsDictionary["FTP User Name"] = FtpUserNameTextBox.Text.Trim();
            optionsDictionary["SMTP Server"] = SmtpServerTextBox.Text.Trim();
            optionsDictionary["Email Address"] = EmailAddressTextBox.Text.Trim();
            optionsDictionary["Email User Name"] = EmailUserNameTextBox.Text.Trim();

            // A typed password is stored encrypted, as the console decrypts it; an empty box keeps
            // the stored value.
            if (SpaceTrackPasswordBox.Password.Length > 0)
            {
                optionsDictionary["Space Track Password"] = StringEncrypt.Encrypt(SpaceTrackPasswordBox.Password);
            }

            if (FtpPasswordBox.Password.Length > 0)
            {
                optionsDictionary["FTP Password"] = StringEncrypt.Encrypt(FtpPasswordBox.Password);
            }

            if (EmailPasswordBox.Password.Length > 0)
            {
                optionsDictionary["Email Password"] = StringEncrypt.Encrypt(EmailPasswordBox.Password);
            }

            // The result comes straight from WriteDictionaryToFile; nothing here checks or reports
            // it.
            return Files.WriteDictionaryToFile(optionsDictionary, dataPath + @"\Configuration\" + "Options.txt");
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The returned failure flag is dropped, so a failed save shows nothing to the user and
            // the window stays open.
            WriteOptionsToFile();
        }

        private void SaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            WriteOptionsToFile();
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Closing does not save, so edits made since the last Save are lost.
            Close();
        }
    }
}
