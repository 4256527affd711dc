/*
 * Shows the executing assembly's name and version next to a fixed build label. The close button
 * sets DialogResult to false, which closes a window opened with ShowDialog.
 */
using RenviLin;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElroRo.Windows
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            this.AppName.Content = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            Version.Content = "Version : " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Build.Content = "Build : 1.4";
        }

        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
