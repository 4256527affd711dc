/*
 * A settings page that loads the current values into its controls and writes each change straight
 * back. UserControl_Loaded fills the side-load combo box and the chunk, failed-download and
 * timeout text boxes from Statics. Each later selection or text change stores its value at once:
 * side-load through Nini.SaveCFG into the settings file, and the numbers through Statics setters.
 * The buttons delete the temp-folder files or open the logs file, the app folder or the receipt
 * folder with Process.Start.
 */
using ElroRo.Windows;
using RenviLin;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ElroRo.Windows.SettingsPages
{
    /// <summary>
    /// Interaction logic for Config.xaml
    /// </summary>
    public partial class Config : UserControl
    {
        public Config()
        {
            InitializeComponent();
        }

        private void FindBrowser_Btn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting Text picks the matching "Yes"/"No" item and fires SelectionChanged, which
            // saves the same value again.
            if (!Statics.GetSideLoadStatus)
            {
                SideLoadSelect.Text = "No";
            }
            else
            {
                SideLoadSelect.Text = "Yes";
            }

            Chunk.Text = Statics.DownloadChunk.ToString();
            FailedDownload.Text = Statics.GetMaxDownload.ToString();
            Timeout.Text = Statics.TimeOut.ToString();
        }

        private void ClearCache_Btn_Click(object sender, RoutedEventArgs e)
        {
            // Only files directly inside the temp folder are deleted; subfolders and their
            // contents are left alone.
            DirectoryInfo di = new DirectoryInfo(NLocations.GaltarelStoreTempFolder);

            try
            {
                foreach (FileInfo file in di.EnumerateFiles())
                {
                    file.Delete();
                }
                // If a file fails to delete, the loop stops and the error box is shown, and the
                // remaining files stay in place.
                MessageBox.Show("Cleared Successfully", "Done", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                MessageBox.Show("Error Clearing Cache", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        private void ShowLogs_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from Process.Start, for example a missing logs file, shows a short
                // message instead of reaching the caller.
                Process.Start(Statics.LogsFile);
            }
            catch
            {
                MessageBox.Show("Error Cant Access Logs");
            }
        }

        private void OpenAppData_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {  
                Process.Start(NLocations.GaltarelFolder);
            }
            catch
            {
                MessageBox.Show("Error Cant Access Folder");
            }
            
        }

        private void SideLoadSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The check compares the selected item's content text, and anything other than "Yes"
            // is saved as "False".
            if ((SideLoadSelect.SelectedItem as ComboBoxItem).Content.ToString() == "Yes")
            {
                Nini.SaveCFG("SideLoad", "True", Statics.SettingsFile);
            }
            else
            {
                Nini.SaveCFG("SideLoad", "False", Statics.SettingsFile);
            }
        }

        private void FailedDownload_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This runs on every text change, so partial input such as an empty box is converted
            // by Nstring.ToInt32 and stored immediately.
            Statics.SetMaxDownload = Nstring.ToInt32(FailedDownload.Text);
        }

        private void Chunk_TextChanged(object sender, TextChangedEventArgs e)
        {
            Statics.DownloadChunk = Nstring.ToInt32(Chunk.Text);
        }

        private void Timeout_TextChanged(object sender, TextChangedEventArgs e)
        {
            Statics.TimeOut = Nstring.ToInt32(Timeout.Text);
        }

        private void OpenInvoice_Btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(NLocations.GaltarelStoreReceipt);
            }
            catch
            {
                MessageBox.Show("Error Cant Access Folder");
            }
        }
    }
}
