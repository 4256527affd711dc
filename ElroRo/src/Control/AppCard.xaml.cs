/*
 * Shows one store app as a card and drives its single button through a small state machine held in
 * State. On load, CheckForInstall looks up the user's licence record and inspects the install
 * folder and the temp package to pick Buy, Download, Update, Install, Open or Installed. A click
 * then acts on that state. download opens a modal DownloadWindow and re-runs CheckForInstall when
 * it succeeds. InstallAsync extracts the verified package on a worker thread and sends every UI
 * and State change back through the Dispatcher. FilePath is set only once CheckForInstall has
 * matched the package hash, and Install reads it.
 */
using RenviLin.GaltarelAccount;
using ElroRo.Windows;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using static ElroRo.Wrapper.NAcSession;
namespace ElroRo.Control
{
    /// <summary>
    /// Interaction logic for AppCard.xaml
    /// </summary>
    public partial class AppCard : UserControl
    {
        /// <summary>
        /// Starts as a blank record so the field isn't null before CheckForInstall replaces it with
        /// the session's entry for this app; IsDownLoadAllowed reads its licence and paid flags.
        /// </summary>
        GaltarelApp galtarelApp = new GaltarelApp();
        /// <summary>
        /// Current card state: downloadbtn_Click branches on it, and CheckForInstall, download and
        /// Install set it together with the button text.
        /// </summary>
        private RenviLin.Api_Wrapper.State State;
        private string _Titles;
        private string _Descs;
        private string _Icon;
        private string _Versions;
        private RenviLin.Api_Wrapper.App _app;
        /// <summary>
        /// Path of the temp package, set only after CheckForInstall finds that its SHA-256 matches
        /// app.Hash; Install opens this path as a zip.
        /// </summary>
        private string FilePath;

        public AppCard()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Category("Settings")]
        public string Descs
        {
            get
            {
                return this._Descs;
            }
            set
            {
                // The getter returns the stored value, not desc.Text, so temporary texts such as
                // "Verifying files" written straight to desc don't change Descs.
                this._Descs = value;
                desc.Text = value;
            }
        }

        /// <summary>
        /// Must be set before the card loads, because CheckForInstall, Install and the click
        /// handler read its Name, ExeName, ExeVersion and Hash.
        /// </summary>
        public RenviLin.Api_Wrapper.App app
        {
            get
            {
                return this._app;
            }
            set
            {
                this._app = value;
            }
        }

        [System.ComponentModel.Category("Settings")]
        public string Titles
        {
            get
            {
                return this._Titles;
            }
            set
            {
                this._Titles = value;
                // Besides the title text, this value names the temp package: CheckForInstall and
                // Install look for it at GaltarelStoreTempFolder\<Titles>.npkg.
                title.Text = value;
            }
        }

        [System.ComponentModel.Category("Settings")]
        public string Versions
        {
            get
            {
                return this._Versions;
            }
            set
            {
                this._Versions = value;
                // Adds a label prefix, so "2.1" shows as "Version : 2.1".
                ver.Text = "Version : " + value;
            }
        }

        [System.ComponentModel.Category("Settings")]
        public string Icons
        {
            get
            {
                return this._Icon;
            }
            set
            {
                this._Icon = value;
                // The image changes only if the path points to an existing file; otherwise Icon
                // keeps its current source.
                SetImage(value);

            }
        }

        void SetImage(string path)
        {
            if (File.Exists(path))
            {
                // new Uri(string) accepts only an absolute path or URI, so a relative path that
                // passes File.Exists still throws UriFormatException here.
                System.Uri uriSource = new System.Uri(path);
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole image during EndInit, so the file is not kept open
                // afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = uriSource;
                // Decodes at 150 pixels wide and scales the height by the same ratio, so a large
                // icon isn't held in memory at full size.
                bitmap.DecodePixelWidth = 150;
                bitmap.EndInit();
                Icon.Source = bitmap;
            }
        }

        private async void downloadbtn_Click(object sender, RoutedEventArgs e)
        {
            // Only the states listed here react; Downloading, Installed and any other value fall
            // to default and the click does nothing.
            switch (State)
            {
                case RenviLin.Api_Wrapper.State.Download:
                    // Download and Update take the same path: both need a licensed and paid record
                    // before the download window opens.
                    if (IsDownLoadAllowed())
                    {
                        download();
                    }
                    else
                    {
                        MainWindow.main.ErrorNotification = "ERROR NOT PAID";
                    }
                    break;
                case RenviLin.Api_Wrapper.State.Open:
                    try
                    {
                        // Starts GaltarelStoreApps\<app.Name>\<ExeName>, the same file
                        // CheckForInstall reads the version from.
                        System.Diagnostics.Process.Start(Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\" + app.ExeName);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        // Process.Start throws Win32Exception when the executable can't be found
                        // or started.
                        MessageBox.Show("Cant Find Application", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    break;
                case RenviLin.Api_Wrapper.State.Update:
                    if (IsDownLoadAllowed())
                    {
                        download();
                    }
                    else
                    {
                        MainWindow.main.ErrorNotification = "ERROR NOT PAID";
                    }
                    break;
                case RenviLin.Api_Wrapper.State.Install:
                    // Install runs on a worker thread; awaiting keeps this handler pending until
                    // extraction and the state update finish.
                    await InstallAsync();
                    break;
                case RenviLin.Api_Wrapper.State.Buy:
                    MessageBox.Show("Contact FenreLin To Buy a Licence To Use This App", "Contact FenreLin", MessageBoxButton.OK, MessageBoxImage.Information);
                    // Reads session.Username, so a logged-in session must exist; the message names
                    // the user and the app.
                    RenviLin.Api_Calls.Telegram(Wrapper.NAcSession.session.Username+" tried to buy "+app.Name);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// State becomes Downloading before the modal dialog opens, so the card has no actionable
        /// state meanwhile. When the dialog returns true, CheckForInstall re-reads disk and
        /// verifies the new package; any other result resets State to Download.
        /// </summary>
        private async void download()
        {
            RenviLin.Api_Calls.Telegram(Wrapper.NAcSession.session.Username + " is downloading/updating " + app.Name);
            DownloadWindow window = new DownloadWindow();
            window.Owner = MainWindow.main;
            window.app = app;
            window.Icons = Icons;
            State = RenviLin.Api_Wrapper.State.Downloading;
            if (window.ShowDialog() == true)
            {
                CheckForInstall();
            } else
            {
                State = RenviLin.Api_Wrapper.State.Download;
            }
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from the check is swallowed, so the card keeps its XAML button and
                // its current State.
                await CheckForInstall();
            }
            catch { }

        }

        /// <summary>
        /// Wraps the synchronous Install in Task.Run so zip extraction doesn't block the UI thread.
        /// </summary>
        public async Task InstallAsync()
        {
            await Task.Run(()=>Install()); 
        }

        private void Install()
        {
            // Install runs off the UI thread, so every control access and each State change goes
            // through Dispatcher.Invoke.
            this.Dispatcher.Invoke(() =>
            {
                DLborder.Visibility = Visibility.Hidden;
                downloadbtn.Content = "Installing";
            });

            try
            {
                string path = RenviLin.Checker.CheckDir(RenviLin.NLocations.GaltarelStoreApps);
                // CheckDir's result is the extraction root; a null or empty result falls back to
                // the current working directory.
                string basePath = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
                // A trailing separator makes the prefix test below exact. With base C:\Apps\, an
                // entry resolving to C:\AppsOld\a.exe is rejected, while the bare string C:\Apps
                // would match it.
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += Path.DirectorySeparatorChar;
                }
                using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(FilePath))
                {
                    foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
                    {
                        // GetFullPath resolves .. segments, so an entry ..\x.exe under C:\Apps\
                        // becomes C:\x.exe, fails the StartsWith test and stops the rest of the
                        // install before that file is written.
                        string completeFileName = Path.GetFullPath(Path.Combine(basePath, entry.FullName));
                        if (!completeFileName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new IOException("Package entry is outside the apps folder: " + entry.FullName);
                        }

                        string directory = Path.GetDirectoryName(completeFileName);
                        // The parent folder of each entry is created on demand, whatever order the
                        // archive lists its entries in.
                        if (!Directory.Exists(directory))
                        {

                            Directory.CreateDirectory(directory);
                        }
                        // An entry with an empty Name is a directory entry such as "bin/", which
                        // only needs the folder created above; passing true overwrites files left
                        // by a previous install.
                        if (entry.Name != "")
                        {
                            System.IO.Compression.ZipFileExtensions.ExtractToFile(entry, completeFileName, true);
                        }
                    }
                }

                // install.nini is read from GaltarelStoreApps\<app.Name>, not from the extraction
                // root; its "shortcut" key adds a desktop shortcut and its "run" key decides
                // between Open and Installed.
                if (File.Exists(Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\install.nini"))
                {

                    if (RenviLin.Nstring.ToBoolean(RenviLin.Nini.LoadConfig("shortcut", Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\install.nini")) == true)
                    {
                        RenviLin.IO.CreateShortcut(app.RetailName, Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\" + app.ExeName, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "");
                    }

                    // CheckForInstall applies the same "run" rule, so reloading the card gives the
                    // same state.
                    if (RenviLin.Nstring.ToBoolean(RenviLin.Nini.LoadConfig("run", Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\install.nini")) == true)
                    {
                        this.Dispatcher.Invoke(()=> {
                            downloadbtn.Content = "Open";
                            State = RenviLin.Api_Wrapper.State.Open;
                        });
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            downloadbtn.Content = "Installed";
                            State = RenviLin.Api_Wrapper.State.Installed;
                        }
                        );

                    }

                }
                else
                {
                    // Without install.nini the app counts as installed but is not offered for
                    // opening.
                    this.Dispatcher.Invoke(() => { downloadbtn.Content = "Installed"; State = RenviLin.Api_Wrapper.State.Installed; });
                }
            }
            catch (Exception ex)
            {
                // Matches the IOException text raised for a locked file, as when the app being
                // updated is still running.
                if (ex.Message.Contains("because it is being used by another process."))
                {
                    MessageBox.Show("Cant Update Apps While Its Open. Please Close It And Try Again", "being used by another process", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(ex.Message, "Install Failed", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // After any failure the state is rebuilt from the temp package. If its hash still
                // matches, the card returns to Install so the user can retry without downloading;
                // otherwise it goes back to Download.
                if (File.Exists(RenviLin.NLocations.GaltarelStoreTempFolder + "\\" + Titles + ".npkg"))
                {
                    this.Dispatcher.Invoke(() => desc.Text = "Verifying files");
                    string result = RenviLin.IO.GetHashSha256(RenviLin.NLocations.GaltarelStoreTempFolder + "\\" + Titles + ".npkg");            
                    Console.WriteLine(app.Name + " : " + result);
                    // The comparison is case-sensitive against the lowercased expected hash, so it
                    // matches only when the computed hex string is lowercase too.
                    if (result == app.Hash.ToLower())
                    {
                        this.Dispatcher.Invoke(() => { desc.Text = app.Desc; downloadbtn.IsEnabled = true; downloadbtn.Content = "Install"; State = RenviLin.Api_Wrapper.State.Install; });
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() => { desc.Text = app.Desc; downloadbtn.Content = "Download"; State = RenviLin.Api_Wrapper.State.Download; });
                    }
                }
                else
                {
                    this.Dispatcher.Invoke(() => { downloadbtn.Content = "Download"; State = RenviLin.Api_Wrapper.State.Download; });
                }
            }
        }


        private async Task CheckForInstall()
        {
            // Find returns the first record whose Appname equals app.Name, or null when none does.
            galtarelApp = ElroRo.Wrapper.NAcSession.session.GaltarelApps.Find(x => x.Appname == app.Name);
            string temppath = RenviLin.NLocations.GaltarelStoreTempFolder + "\\" + Titles + ".npkg";
            if (galtarelApp.IsLicenced)
            {
                bool installed = false;
                if (File.Exists(System.IO.Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\" + app.ExeName))
                {
                    string exeversion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.IO.Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\" + app.ExeName).FileVersion;
                    if (app.ExeVersion == exeversion)
                    {
                        if (File.Exists(System.IO.Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\install.nini"))
                        {
                            if (RenviLin.Nstring.ToBoolean(RenviLin.Nini.LoadConfig("run", Path.Combine(RenviLin.NLocations.GaltarelStoreApps, app.Name) + "\\install.nini")) == true)
                            {
                                downloadbtn.Content = "Open"; State = RenviLin.Api_Wrapper.State.Open; 
                            }
                            else
                            {
                                downloadbtn.Content = "Installed"; State = RenviLin.Api_Wrapper.State.Installed;
                            }
                        }
                        else
                        {
                            downloadbtn.Content = "Installed"; State = RenviLin.Api_Wrapper.State.Installed;
                        }

                        installed = true;
                    }
                    else
                    {
                        downloadbtn.BorderBrush = RenviLin.TelvovexBrushes.GreenLight;
                        downloadbtn.Content = "Update"; State = RenviLin.Api_Wrapper.State.Update;
                    }
                }

                if (!installed)
                {
                    if (File.Exists(temppath))
                    {
                        // On the UI thread Dispatcher.Invoke runs the action at once, so the text
                        // shows while the hash is computed asynchronously.
                        this.Dispatcher.Invoke(()=> desc.Text = "Verifying files");
                        string hash = await RenviLin.IO.GetHashSha256Async(temppath);
                        Console.WriteLine(app.Name+" : " + hash);
                        if (hash == app.Hash.ToLower())
                        {
                            // Only a verified package becomes FilePath, which Install then
                            // extracts.
                            FilePath = temppath;
                            desc.Text = app.Desc;
                            downloadbtn.IsEnabled = true;
                            downloadbtn.BorderBrush = RenviLin.TelvovexBrushes.GreenLight;
                            downloadbtn.Content = "Install"; State = RenviLin.Api_Wrapper.State.Install;

                        }
                        else
                        {
                            desc.Text = app.Desc;
                            // Keeps an Update state set above, so an installed but outdated app
                            // still offers Update rather than Download.
                            if (State != RenviLin.Api_Wrapper.State.Update)
                            {
                                downloadbtn.Content = "Download"; State = RenviLin.Api_Wrapper.State.Download;
                            }
                        }
                    }
                    else if (State != RenviLin.Api_Wrapper.State.Update)
                    {
                        downloadbtn.Content = "Download"; State = RenviLin.Api_Wrapper.State.Download;
                    }

                }
            }
            else
            {
                // Without a licence no file checks run; the button turns red and offers Buy.
                downloadbtn.Background = RenviLin.GaltarelStoreBrush.Red;
                downloadbtn.Content = "Buy"; State = RenviLin.Api_Wrapper.State.Buy;
            }
        }

        private void Icon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only writes to the console; the click has no other effect.
            Console.WriteLine("Clicked");
        }

        bool IsDownLoadAllowed()
        {
            // Both flags must be true; a licensed but unpaid record gets the "ERROR NOT PAID"
            // notification in the click handler.
            if (galtarelApp.IsLicenced && galtarelApp.IsPaid)
            {
                return true;
            } else
            {
                return false;
            }
        }
    }
}
