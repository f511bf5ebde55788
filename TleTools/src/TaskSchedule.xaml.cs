/*
 * Builds and registers a hidden Windows scheduled task that runs TleToolsConsole.exe on a
 * repeating timer, at the current user's logon, or both. The constructor fills the repeat-hours
 * list and sets the title from the "Advanced" option. It also pre-fills the executable path when
 * the console program sits in the same folder as the running program. The browse button lets the
 * user pick another copy of that file and accepts no other file name. The menu item and the button
 * both reach ScheduleTask through ScheduleTaskButton_Click, which shows any scheduler exception in
 * a message box. ScheduleTask reads the check boxes, the chosen hours and the path text box at
 * click time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32.TaskScheduler;
using System.IO;
using System.Security.Principal;

namespace TleTools
{
    /// <summary>
    /// Interaction logic for TaskSchedule.xaml
    /// </summary>
    public partial class TaskSchedule : Window
    {
        /// <summary>
        /// Holds the entry assembly's folder joined with TleToolsConsole.exe once the constructor
        /// succeeds, even when that file is missing. It stays null if the folder lookup threw, and
        /// the browse dialog starts from it.
        /// </summary>
        string startupPath = null;
        /// <summary>
        /// Settings read from Options.txt; only the "Advanced" entry is used here, to pick the
        /// title and the help page.
        /// </summary>
        Dictionary<string, string> Options = new Dictionary<string, string>();
        /// <summary>
        /// Data root; Options.txt is read from its Configuration subfolder.
        /// </summary>
        private string dataPath = @"C:\ProgramData\" + Global.programNameStr;

        public TaskSchedule()
        {
            //Forcing the 'en-US' culture so the outputing of numbers and the checking uses a period ('.') for the decimal seperator.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");


            bool error = false;
            InitializeComponent();

            TaskSchedulerWindow.Background = Global.backgroundBrush;

            // Each entry is a repeat interval in hours, and ScheduleTask parses the selected text
            // as an integer, so every entry must stay a plain whole number.
            RepeatHoursComboBox.Items.Add("1");
            RepeatHoursComboBox.Items.Add("3");
            RepeatHoursComboBox.Items.Add("6");
            RepeatHoursComboBox.Items.Add("12");
            RepeatHoursComboBox.Items.Add("24");
            RepeatHoursComboBox.Items.Add("48");

            // Preselects "1", so a timed schedule always has an interval to read.
            RepeatHoursComboBox.SelectedIndex = 0;

            Options = Files.ReadDictionaryFromFile(dataPath + @"\Configuration\" + "Options.txt");

            // The "Advanced" key must be present and hold text Convert.ToBoolean accepts, such as
            // "True" or "false"; a missing key or other text makes the constructor throw.
            if (Convert.ToBoolean(Options["Advanced"]) == true)
            {  
                TaskSchedulerWindow.Title = Global.titleStringAdvanced + " Task Scheduler" + "  73 de " + Global.userCallSign;
            }
            else
            {
                TaskSchedulerWindow.Title = Global.titleStringBasic + " Task Scheduler" + "  73 de " + Global.userCallSign;
            }

            try
            {
                // Location is the full path of the running executable, and GetDirectoryName strips
                // the file name, e.g. "C:\Apps\TleTools.exe" gives "C:\Apps".
                startupPath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            }
            catch
            {
                error = true;
                MessageBox.Show("ERROR - Browse startup path error." + "\n\n", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (!error)
            {
                startupPath = startupPath + @"\TleToolsConsole.exe";

                // The box is filled only when the console program is found next to this one;
                // otherwise it stays empty until the user browses or types a path.
                if (File.Exists(startupPath) == true)
                {
                    FilePathTextBox.Text = startupPath;
                }
            }
        }

        /// <summary>
        /// Replaces any task named "TLE Tools" with one built from the current check boxes; with
        /// both boxes cleared, the old task is deleted and nothing new is registered. The returned
        /// flag is never set to true here, and exceptions from the scheduler propagate to the click
        /// handlers, which show them.
        /// </summary>
        private bool ScheduleTask()
        {
            bool error = false;

            using (TaskService ts = new TaskService())
            {
                // The false argument lets the delete pass quietly when no task of that name
                // exists, so the first scheduling does not fail.
                ts.RootFolder.DeleteTask("TLE Tools", false);

                if ((RunAtLogonCheckBox.IsChecked == true) || (RunOnScheduleCheckBox.IsChecked == true))
                {
                    TaskDefinition td = ts.NewTask();
                    td.RegistrationInfo.Description = "TLE Tools Scheduled Task";
                    td.RegistrationInfo.Date = DateTime.Now;
                    td.RegistrationInfo.Author = "Example Author";

                    if (RunOnScheduleCheckBox.IsChecked == true)
                    {
                        // The selected text becomes whole hours, e.g. "6" gives a 6:00:00
                        // interval.
                        int hours = Convert.ToInt32(RepeatHoursComboBox.SelectedItem.ToString().Trim());
                                                
                        TimeSpan repeatTime = new TimeSpan(hours, 0, 0);

                        // The trigger first fires at the moment of scheduling and then repeats at
                        // the chosen interval.
                        TimeTrigger trigger = new TimeTrigger(DateTime.Now);
                        trigger.Repetition.Interval = repeatTime;
                        
                        td.Triggers.Add(trigger);
                    }

                    if (RunAtLogonCheckBox.IsChecked == true)
                    {
                        LogonTrigger logonTrigger = new LogonTrigger();
                        logonTrigger.Enabled = true;
                        logonTrigger.UserId = WindowsIdentity.GetCurrent().Name;
                        td.Triggers.Add(logonTrigger);
                    }

                    // Runs the path in the text box as it stands, with no arguments and no working
                    // folder; the path is not checked here.
                    td.Actions.Add(new ExecAction(FilePathTextBox.Text, null, null));

                    TaskSettings settings = td.Settings;

                    // Lets a run that was missed, for example while the machine was off, start as
                    // soon as possible afterwards.
                    settings.StartWhenAvailable = true;
                    settings.WakeToRun = true;
                    settings.Enabled = true;
                    settings.StopIfGoingOnBatteries = false;
                    settings.AllowDemandStart = true;
                    settings.StartWhenAvailable = true;
                    settings.RunOnlyIfIdle = false;
                    settings.IdleSettings.StopOnIdleEnd = false;
                    settings.DisallowStartIfOnBatteries = false;
                    // The scheduler stops any run still going after ten minutes.
                    TimeSpan executionLimit = new TimeSpan(0, 10, 0);
                    settings.ExecutionTimeLimit = executionLimit;
                    // Keeps the task out of the Task Scheduler list unless hidden tasks are shown.
                    settings.Hidden = true;


                    // The task is registered under the same name that was deleted above, so the
                    // root folder keeps at most one such task.
                    ts.RootFolder.RegisterTaskDefinition(@"TLE Tools", td);
                }
            }

            return error;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.Title = "Select Path to TleToolsConsole.exe";

            // When startupPath is null, the dialog opens in its default folder. A path the user
            // typed stays in the box.
            if (File.Exists(startupPath) == true && String.IsNullOrWhiteSpace(FilePathTextBox.Text) == true)
            {
                FilePathTextBox.Text = startupPath;
            }

            // With startupPath null, both values become null and the dialog falls back to its own
            // defaults.
            dlg.InitialDirectory = Path.GetDirectoryName(startupPath);
            dlg.FileName = startupPath;

            dlg.DefaultExt = ".exe";

            dlg.Filter = "Executable (.exe)|*.exe";
            dlg.CheckPathExists = true;

            string fileSelected;

            if (dlg.ShowDialog() == true)
            {
                // Takes the text after the last backslash, e.g. "C:\Apps\tletoolsconsole.exe"
                // gives "tletoolsconsole.exe", which the upper-case comparison below accepts.
                fileSelected = dlg.FileName.Substring(dlg.FileName.LastIndexOf(@"\") + 1).Trim();

                if (fileSelected.ToUpper().Trim() == "TLETOOLSCONSOLE.EXE")
                {
                    FilePathTextBox.Text = dlg.FileName.Trim();
                }
                else
                {
                    // Any other file is rejected and the text box keeps its previous path.
                    MessageBox.Show("ERROR - You have selected: " + fileSelected + ".\n\nYou must select path to: TleToolsConsole.exe" + "\n\n", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }                
            }            
        }

        private void ScheduleTaskMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the button handler, so the menu item shares its error message.
            ScheduleTaskButton_Click(sender, e);
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HelpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Advanced or Basic help page in the default browser, depending on the saved
            // option; a failure to start the browser is reported in a message box instead of
            // thrown.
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

        private void ScheduleTaskButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The returned flag is not checked; only an exception counts as failure here.
                ScheduleTask();
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR - Task not scheduled.\n\n" + ex.Message + "\n\n", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RunOnScheduleCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void RunOnScheduleCheckBox_UnChecked(object sender, RoutedEventArgs e)
        {

        }
    }
}
