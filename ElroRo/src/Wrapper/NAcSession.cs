/*
 * Holds the current account session as static state shared by the whole launcher; TryAutoLogin,
 * TryLogin and LogoutSession replace session and IsLoggedIn. IsPaid and GetPaidStatus read
 * session.IsActive, so they throw after LogoutSession until a new login sets a session.
 */
using RenviLin;
using RenviLin.GaltarelAccount;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace ElroRo.Wrapper
{
    public static class NAcSession
    {
        public static NSession session = new NSession();

        public static bool IsLoggedIn = false;

        /// <summary>
        /// Loads the stored session first and logs in again with its saved username and password
        /// only when one is available. IsLoggedIn ends up as the result of that login.
        /// </summary>
        public static async Task<bool> TryAutoLogin()
        {
            var getsesh = NAccounts.GetSesh();
            session = getsesh.sesh;
            IsLoggedIn = getsesh.IsAccountSessionAvailable;

            if (IsLoggedIn)
            {
                IsLoggedIn = await TryLogin(session.Username, session.Password);

                return IsLoggedIn;
            }

            return false;
        }
        public static async Task<bool> TryLogin(string username,string password)
        {
            var login = await NAccounts.LoginAsync(username, password);

            // The session is replaced whatever the outcome, so a failed login still overwrites the
            // stored one.
            session = login.sesh;

            // Sent before the result is checked, so failed attempts are reported too.
            Api_Calls.Telegram(username + " Logged In To Launcher");

            return login.isSuccess;
        } 
        /// <summary>
        /// Returns the result of NAccounts.Logout but clears the local state either way.
        /// session.Username is read before session is set to null.
        /// </summary>
        public static bool LogoutSession()
        {
            var logout = NAccounts.Logout();

            Api_Calls.Telegram(session.Username + " Logged Out Of Launcher");

            IsLoggedIn = false;

            session = null;

            return logout;

        }

        public static string GetPaidStatus()
        {
            string status = null;
            if (session.IsActive)
            {
                status = "Active Account";
            }
            else
            {
                status = "Inactive Account";
            }
            return status;
        }

        public static bool IsPaid => session.IsActive;
    }
}
