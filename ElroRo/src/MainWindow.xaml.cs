/*
 * Runs the store's main window. On construction it sets its title from the assembly version,
 * stores itself in the static main field so other classes can reach it, and starts an update
 * check. Once the window is loaded it starts the login flow in GaltarelLogin, which reports back
 * through the notification properties and the opensettings and _onlogin setters; each of these
 * runs its work on the window's dispatcher. OnLogin then fetches the app list, gets each icon
 * through GaltarelApi and fills AppsGrid with one AppCard per app.
 */
using System;
using System.Linq;
using System.Windows;
using ElroRo.Windows;
using WpfToolkit.Controls;
using RenviLin;
using ElroRo.Wrapper;
using RenviLin.Api_Wrapper;
using ElroRo.Control;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ElroRo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Set in the constructor and read by static members and other classes; any read before the
        /// first MainWindow is built sees null.
        /// </summary>
        internal static MainWindow main;
        public MainWindow()
        {
            InitializeComponent();
            this.Title = "ElroRo " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + " - Made In Maldives";
            main = this;
            // Not awaited: the constructor returns at the first await, and the check finishes
            // later on the UI thread.
            CheckForUpdate();
        }

        /// <summary>
        /// Shows the value in the notification bar as blue text on the Notif background. The getter
        /// returns the last text set by this property or by ErrorNotification, since both write the
        /// same TextBlock.
        /// </summary>
        internal string UpdateNotification
        {
            get
            {
                return this.notification.Text;
            }
            set
            {
                // Dispatcher.Invoke lets callers on any thread set this, and it blocks the caller
                // until the UI thread has applied the change.
                this.Dispatcher.Invoke(() =>
                {
                    notification.Foreground = TelvovexBrushes.NutralBlue;

                    this.notification.Text = value;
                    this.notifbox.Background = GaltarelStoreBrush.Notif;
                    
                });
            }
        }

        /// <summary>
        /// Uses the same bar as UpdateNotification but with white text on red, so whichever setter
        /// runs later wins.
        /// </summary>
        internal string ErrorNotification
        {
            get
            {
                return this.notification.Text;
            }
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    notification.Foreground = GaltarelStoreBrush.White;

                    this.notification.Text = value;
                    this.notifbox.Background = GaltarelStoreBrush.Red;
                    
                });
            }
        }



        /// <summary>
        /// Write-only trigger: the assigned number is ignored, and any assignment opens the
        /// settings dialog on the UI thread, as in GaltarelLogin's opensettings = 0.
        /// </summary>
        internal int opensettings
        {
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    OpenSettings();

                });
            }
        }

        /// <summary>
        /// Write-only trigger like opensettings: assigning any value runs OnLogin on the UI thread.
        /// </summary>
        internal int _onlogin
        {
            set
            {
                this.Dispatcher.Invoke(() =>
                {
                    OnLogin();

                });
            }
        }
        

        public async void CheckForUpdate()
        {
            try
            {
                string html = await GaltarelHttp.GetHtmlAsync(GaltarelApi.BaseUrl + "meta/Launcher");

                if (html != System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString())
                {
                    System.Windows.MessageBox.Show("Update to the latest version", "New Update", MessageBoxButton.OK, MessageBoxImage.Hand);

                    System.Diagnostics.Process.Start("https://fenrelin.example/");
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Opens settings modally first, then reports the session state after the dialog closes: a
        /// greeting, replaced by the activation message when the account is unpaid, or the login
        /// prompt when there is no session.
        /// </summary>
        private void SettingsBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenSettings();
            if (NAcSession.session != null)
            {
                UpdateNotification = "Hello " + NAcSession.session.Username;
                if (!NAcSession.IsPaid)
                {
                    ErrorNotification = "Please Activate To Use The Store";
                }
                return;
            }
            ErrorNotification = "Please Login To Continue";

        }

        /// <summary>
        /// Static so the login flow can reach it through opensettings; ShowDialog blocks until the
        /// settings window closes.
        /// </summary>
        public static void OpenSettings()
        {
            new SettingsWindow() { Owner = MainWindow.main }.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Login is async void, so this handler returns before login finishes.
            GaltarelLogin.Login();
        }

        /// <summary>
        /// Does nothing unless the session is active. It clears the grid, refreshes app info, then
        /// builds the cards in list order and awaits each icon in turn, so three apps mean up to
        /// three downloads one after another. The grid is filled only after every card is built,
        /// and any exception shows a message and ends the process.
        /// </summary>
        public static async void OnLogin()
        {
            if (NAcSession.session.IsActive)
            {
                try
                {
                    // Removes the previous cards so a repeated login does not show stale items
                    // while loading; any failure here is ignored.
                    MainWindow.main.AppsGrid.ClearValue(ItemsControl.ItemsSourceProperty);
                }
                catch { }
                try
                {
                    var appfetch = await GaltarelApi.FetchAppInfo();
                    // FetchAppInfo returns false only for a null response.
                    if (!appfetch)
                    {
                        MainWindow.main.ErrorNotification = "Unable To Contact Server";
                        return;
                    }

                    // Sized from Api_Statics.AppsList, so card i belongs to the app at index i.
                    var appCardList = new AppCard[Api_Statics.AppsList.Count()];

                    for(int i = 0;i < appCardList.Count();i ++)
                    {
                        // Item2 is the icon path. If the download fails it is an empty string, and
                        // the card is still added.
                        var path = (await GaltarelApi.GetImage(Api_Statics.AppsList[i])).Item2;
                        var appcard = new AppCard()
                        {
                            Titles = Api_Statics.AppsList[i].RetailName,
                            Icons = path,
                            Descs = Api_Statics.AppsList[i].Desc,
                            Versions = Api_Statics.AppsList[i].RetailVersion,
                            app = Api_Statics.AppsList[i]
                        };

                        appCardList[i] = appcard;
                    }

                    // The loading indicator is removed only on this success path; the early return
                    // above leaves it in place.
                    MainWindow.main.loadinganimation.Children.Clear();
                    MainWindow.main.AppsGrid.ItemsSource = appCardList;
                    MainWindow.main.AppsGrid.OverridesDefaultStyle = true;
                    // Zero margin and padding on each item container so the cards sit edge to
                    // edge.
                    MainWindow.main.AppsGrid.ItemContainerStyle = new Style()
                    {
                        Setters =
                        {
                            new Setter() { Property = FrameworkElement.MarginProperty, Value = new Thickness(0) },
                            new Setter() { Property = System.Windows.Controls.Control.PaddingProperty, Value = new Thickness(0) }
                        }
                    };
                }
                catch (Exception)
                {
                    MainWindow.main.ErrorNotification = "Unable To Contact To The Server";

                    System.Windows.MessageBox.Show("Internet Connection Is Required To Use This App", "Cant Connect To Fenrelin Servers", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Exits with code 0 once the message box is closed, so the app does not keep
                    // running without the server.
                    System.Environment.Exit(0);
                }
            }
        }

        private void AboutBtn_Click(object sender, RoutedEventArgs e)
        {
            new About() { Owner = MainWindow.main }.ShowDialog();
        }

        private void NAccountBtn_Click(object sender, RoutedEventArgs e)
        {
            // IsLoggedIn is set by TryAutoLogin and cleared by LogoutSession.
            if (NAcSession.IsLoggedIn)
            {
                new NAccount() { Owner = MainWindow.main }.ShowDialog();
            }
            else
            {
                System.Windows.MessageBox.Show("You Need to Be Loggedin To Access NAccount", "Login Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
    }
}
