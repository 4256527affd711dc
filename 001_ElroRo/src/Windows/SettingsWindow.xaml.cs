using ElroRo.Wrapper;
using RenviLin;
using Newtonsoft.Json;
using System.Diagnostics;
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

        /// <summary>
        /// ProfileView and ConfigView share the same CtrlView cell, so each handler sets both to
        /// keep exactly one page visible.
        /// </summary>
        private void Profile_Click(object sender, RoutedEventArgs e)
        {
            ProfileView.Visibility = Visibility.Visible;
            ConfigView.Visibility = Visibility.Hidden;
        }

        private void ReportBug_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ConfigView.Visibility = Visibility.Visible;
            ProfileView.Visibility = Visibility.Hidden;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The URL is opened by the shell's default handler.
            Process.Start("https://vendor.example/");
        }
    }
}
