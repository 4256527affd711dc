/*
 * Runs the startup login. It shows a logging-in message, tries an automatic login from the stored
 * session, and reports the outcome through MainWindow.main's notification setters. Setting
 * _onlogin or opensettings on the window runs OnLogin or the settings dialog on the UI thread, so
 * this code needs MainWindow.main to be assigned first.
 */
using System;
using System.Threading.Tasks;
using RenviLin;
using RenviLin.GaltarelAccount;
using RenviLin.Api_Wrapper;
using Newtonsoft.Json;
using System.Windows;

namespace ElroRo.Wrapper
{
    public static class GaltarelLogin
    {
        /// <summary>
        /// async void so the Loaded handler can call it without awaiting; exceptions from
        /// StartLogin are not caught here.
        /// </summary>
        public static async void Login()
        {
            MainWindow.main.UpdateNotification = "Logging In";
            await StartLogin();
        }

        private static async Task StartLogin()
        {
            // An active session triggers OnLogin once and returns. Otherwise the second block
            // re-checks the session and overwrites the first block's message.
            if (await NAcSession.TryAutoLogin())
            {
                if (NAcSession.session.IsActive)
                {
                    MainWindow.main.UpdateNotification = "Hello " + NAcSession.session.Username;
                    MainWindow.main._onlogin = 0;
                    return;
                }
                else
                {
                    MainWindow.main.ErrorNotification = "Please Login To Continue";
                    // Blocks until the settings dialog closes, so the re-check below sees the
                    // session as it is after the dialog.
                    MainWindow.main.opensettings = 0;
                }
            }
            else
            {
                MainWindow.main.ErrorNotification = "Please Activate Your Account To Use The Store";
                MainWindow.main.opensettings = 0;
            }

            // The session may be null here after a logout. IsPaid reads session.IsActive, so this
            // null check must come first.
            if (NAcSession.session != null)
            {
                if (NAcSession.IsPaid)
                {
                    MainWindow.main.UpdateNotification = "Hello " + NAcSession.session.Username;
                    MainWindow.main._onlogin = 0;
                }
                else
                {
                    MainWindow.main.ErrorNotification = "Please Activate To Use The Store";
                }
                return;
            }
            MainWindow.main.ErrorNotification = "Please Login To Continue";
        }
    }
}
