/*
 * Shows either a login form or the signed-in profile, depending on NAcSession.IsLoggedIn when the
 * view is built. Login_Click copies the username and password fields, then Login_DoWork locks the
 * form, calls NAccounts.LoginAsync and stores the returned session. On success it awaits
 * TryAutoLogin before ShowProfile fills in the name and paid status. Logout clears the shared
 * session and restores the empty, enabled form.
 */
using RenviLin.GaltarelAccount;
using System;
using System.Windows;
using System.Windows.Controls;
namespace ElroRo.Windows.SettingsPages
{
    /// <summary>
    /// Interaction logic for ProfileView.xaml
    /// </summary>
    public partial class ProfileView : UserControl
    {
        /// <summary>
        /// Holds the flag from the last LoginAsync call; only Login_DoWork reads it.
        /// </summary>
        private bool LoginSucceeded;
        /// <summary>
        /// pass and username are copied from the fields in Login_Click and passed to LoginAsync.
        /// </summary>
        private string pass;
        private string username;

        public ProfileView()
        {
            InitializeComponent();
            // Checked once when the view is built; the profile branch needs session set, since
            // ShowProfile reads session.Username.
            if (ElroRo.Wrapper.NAcSession.IsLoggedIn) 
            {
                Logout.Visibility = Visibility.Visible;
                LoginView.Visibility = Visibility.Collapsed;
                ShowProfile();
            } else
            {
                Logout.Visibility = Visibility.Collapsed;
                LoginView.Visibility = Visibility.Visible;
            }

        }

        private void LogoutBtn_Click(object sender, RoutedEventArgs e)
        {
            // The logout call comes before the session is cleared. After this, ShowProfile must
            // not run, because it reads session.Username.
            ElroRo.Wrapper.NAcSession.LogoutSession();
            Wrapper.NAcSession.IsLoggedIn = false;
            Wrapper.NAcSession.session = null;
            Logout.Visibility = Visibility.Collapsed;
            LoginView.Visibility = Visibility.Visible;
            UsernameText.IsEnabled = true;
            PasswordTxt.IsEnabled = true;
            Login.Content = "Login";
            Login.IsEnabled = true;
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            username = UsernameText.Text;
            pass = PasswordTxt.Text;
            Login.Content = "Logging in";
            // Login_DoWork is async void, so this handler returns at its first await and the UI
            // keeps running during the login.
            Login_DoWork();
        }
        /// <summary>
        /// All inputs stay disabled for the whole attempt, so the stored username and pass can't
        /// change mid-login. They are re-enabled on failure here, and after a success by the logout
        /// that brings the form back.
        /// </summary>
        private async void Login_DoWork()
        {
            this.Dispatcher.Invoke(() =>
            {
                Login.IsEnabled = false;
                UsernameText.IsEnabled = false;
                PasswordTxt.IsEnabled = false;
            });
            (NSession session, bool loggedIn) = await NAccounts.LoginAsync(username, pass);
            // The returned session is stored even when loggedIn is false, replacing any earlier
            // one.
            ElroRo.Wrapper.NAcSession.session = session;
            LoginSucceeded = loggedIn;
            if (LoginSucceeded)
            {
                // TryAutoLogin finishes before ShowProfile reads session.Username and IsActive.
                await Wrapper.NAcSession.TryAutoLogin();
                this.Dispatcher.Invoke(() =>
                {
                    ShowProfile();
                });
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    UsernameText.IsEnabled = true;
                    // Both fields are cleared on failure, so the user retypes the username as
                    // well.
                    UsernameText.Text = "";
                    PasswordTxt.IsEnabled = true;
                    PasswordTxt.Text = "";
                    Login.Content = "Try Again";
                    Login.IsEnabled = true;
                    LoginText.Text = "Error";
                    LoginText.Foreground = RenviLin.TelvovexBrushes.RedError;
                    LoginText.ClearValue(UIElement.EffectProperty);
                    // Resets any earlier effect and gives the error text a white glow: zero depth
                    // and direction spread the 16-pixel blur evenly around it.
                    LoginText.Effect = new System.Windows.Media.Effects.DropShadowEffect { Color = RenviLin.NBrush.HexToColor("#FFF"), Direction = 0, ShadowDepth=0, Opacity=1, BlurRadius=16 };
                });
            }
        }

        void ShowProfile()
        {
            Logout.Visibility = Visibility.Visible;
            LoginView.Visibility = Visibility.Collapsed;
            UsernameTextBox.Text = ElroRo.Wrapper.NAcSession.session.Username;
            // GetPaidStatus supplies the text, while the colour comes from session.IsActive: green
            // when active, red otherwise.
            PaidStatusText.Text = Wrapper.NAcSession.GetPaidStatus();
            if (Wrapper.NAcSession.session.IsActive)
            {
                PaidStatusText.Foreground = RenviLin.NBrush.VCGreen;
            }
            else
            {
                PaidStatusText.Foreground = RenviLin.NBrush.VCRed;
            }
        }
    }
}
