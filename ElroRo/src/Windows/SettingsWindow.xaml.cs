/*
 * The window holds a profile view and a config view and also offers bug reporting and a website
 * link. Profile_Click and Config_Click each show one view and hide the other, so only one view is
 * visible at a time.
 */
using ElroRo.Wrapper;
using RenviLin;
using Newtonsoft.Json;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace ElroRo.Windows
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {


        public SettingsWindow()
        {
            InitializeComponent();
        }

        private void Profile_Click(object sender, RoutedEventArgs e)
        {
            ProfileView.Visibility = Visibility.Visible;
            ConfigView.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Sends the signed-in user's name and the launcher's log to the vendor.
        /// </summary>
        private void ReportBug_Click(object sender, RoutedEventArgs e)
        {
            // With no signed-in session, the name falls back to an empty string. A missing logs
            // file sends an empty log instead of throwing.
            string username = NAcSession.session?.Username ?? "";
            string logs = File.Exists(Statics.LogsFile) ? File.ReadAllText(Statics.LogsFile) : "";
            Api_Calls.Telegram("Bug Report From " + username + "\n" + logs);
            MessageBox.Show("Bug Report Sent", "Report Bug", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void Config_Click(object sender, RoutedEventArgs e)
        {
            ConfigView.Visibility = Visibility.Visible;
            ProfileView.Visibility = Visibility.Hidden;
        }

        private void Website_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://vendor.example/");
        }
    }
}
