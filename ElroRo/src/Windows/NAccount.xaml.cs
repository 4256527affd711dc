/*
 * Shows the latest invoice in this window and lets the user export it. Window_Loaded fetches the
 * invoice through GaltarelPay, copies its amount, date, method and invoice number into labels,
 * then swaps the loading animation for the Receipt panel. ExportBtn_Click goes ahead only when a
 * chrome.exe exists under the store apps folder. It then passes a message to Api_Calls.Telegram,
 * fetches the invoice HTML and hands it, with the stored invoice, to GaltarelPay.SaveInvoice.
 */
using Microsoft.Extensions.Logging;
using ElroRo.Wrapper;
using static ElroRo.Wrapper.GaltarelPay;
using RenviLin;
using RenviLin.Nlog;
using PuppeteerSharp;
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace ElroRo.Windows
{
    /// <summary>
    /// Interaction logic for NAccount.xaml
    /// </summary>
    public partial class NAccount : Window
    {
        /// <summary>
        /// Stays null until Window_Loaded assigns it; Export can only be clicked after that, since
        /// ExportBtn sits inside the hidden Receipt panel.
        /// </summary>
        private Root billdetails;
        public NAccount()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // GetLatestInvoiceAsync returns a tuple, and only its first item, the invoice, is
            // kept.
            billdetails = (await GaltarelPay.GetLatestInvoiceAsync(billdetails)).Item1;

            Amount.Content = billdetails.Amount;
            DatePaid.Content = billdetails.Date;
            PaymentMethod.Content = billdetails.Method;
            InvoiceNo.Content = billdetails.InvoiceNumber;

            Receipt.Visibility = Visibility.Visible;
            loadinganimation.Visibility = Visibility.Hidden;
        }



        private async void ExportBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled while the awaits run, so a second click can't start
            // another export; both exit paths below enable it again.
            ExportBtn.IsEnabled = false;
            if(File.Exists(Path.Combine(NLocations.GaltarelStoreApps, @"Telvovex Juice\chrome.exe")))
            {
                try
                {
         

                    Api_Calls.Telegram($"{NAcSession.session.Username} Generated Invoice");


                    // Save PDF To File.......
                    ExportBtn.Content = "Rendering...";

                    var html = await GaltarelPay.GetInvoiceHTML();

                    await GaltarelPay.SaveInvoice(billdetails, html);
                }
                catch (Exception z)
                {
                    // An error from the message call, the HTML fetch or the save is shown and
                    // logged, and the button is still reset afterwards.
                    MessageBox.Show(z.Message, "An Error Has Occered While Trying To Save", MessageBoxButton.OK, MessageBoxImage.Error);

                    // Log Error To File
                    Nlogging.CreateExceptionString(z, Statics.LogsFile, false);
                }

                ExportBtn.Content = "Export";
                ExportBtn.IsEnabled = true;
                return;
            }
            MessageBox.Show("Telvovex Juice Is Require To Use This Feature. \nPlease Install Telvovex Juice To Enable This Feature", "Telvovex Juice Missing!", MessageBoxButton.OK, MessageBoxImage.Error);
            ExportBtn.IsEnabled = true;


        }
    }
}
