/*
 * Main window. It restores the saved time position and scale, falling back to App defaults when
 * either is 0, and hosts a TimeScaleCanvas over the app's PictureManager. When no photo folder is
 * set, it prompts for one before starting a background synchronize. OnInitialized optionally
 * checks for a newer release, and OnClosed writes the canvas position and scale back to the
 * settings and saves them. WindowWrapper lets the WinForms folder dialog take this WPF window as
 * its owner.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Phistory;
using System.Threading;
using System.Windows.Threading;
using System.IO;

namespace Phistory
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        TimeScaleCanvas Canvas;

        public Window1()
        {
            try
            {
                this.InitializeComponent();

                long time = Phistory.Properties.Settings.Default.time;
                if (time == 0)
                {
                    time = App.DEFAULT_TIME;
                }

                long scale = Phistory.Properties.Settings.Default.scale;
                if (scale == 0)
                {
                    scale = App.DEFAULT_SCALE;
                }

                App app = (App)Application.Current;

                PictureManager pman = app.PictureManager;

                // With no manager or no folder, an empty PictureManager is installed and the
                // canvas is shown at once, while a separate STA thread, the apartment WinForms
                // dialogs need, starts the folder prompt.
                if ((pman == null) || (pman.DirPath == null))
                {
                    pman = new PictureManager(null);
                    app.PictureManager = pman;
                    this.Canvas = new TimeScaleCanvas(pman, time, scale);
                    this.AddChild(Canvas);

                    Thread thr = new Thread(new ThreadStart(ShowFolderBrowserDialog));
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start();
                }
                else
                {
                    this.Canvas = new TimeScaleCanvas(pman, time, scale);
                    this.AddChild(Canvas);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Windowsのフォルダ選択ダイアログを表示して、写真を探すフォルダを設定させる
        /// </summary>
        private void ShowFolderBrowserDialog()
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

            fbd.ShowNewFolderButton = false;
            fbd.RootFolder = Environment.SpecialFolder.Desktop;
            fbd.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            fbd.Description = Phistory.Properties.Resources.Welcome;

                // The dialog is shown on the window's dispatcher thread through BeginInvoke, so
                // the extra thread only builds the dialog object and then ends.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (fbd.ShowDialog(new Window1.WindowWrapper(new WindowInteropHelper(this).Handle)) != System.Windows.Forms.DialogResult.OK)
                    {
                        // Cancelling the first-run prompt ends the process immediately, so no
                        // folder is ever assigned in that case.
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }

                    try
                    {
                        App app = (App)Application.Current;
                        app.PictureManager.DirPath = fbd.SelectedPath;
                        // Synchronize runs on its own thread so the folder scan does not block the
                        // UI; failures while assigning the folder or starting the thread are only
                        // logged.
                        Thread thr = new Thread(new ThreadStart(app.PictureManager.Synchronize));
                        thr.Start();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.StackTrace);
                    }
                }
                ));

        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // 最新バージョンのチェックフラグがOnの場合は、最新バージョンが利用可能かを調べる。
            // 最新バージョンをリモートのリソースファイルからダウンロードし、最新ではない場合は通知ダイアログを出す
            if (Phistory.Properties.Settings.Default.checkUpdate == true)
            {
                // The check runs synchronously during initialization and shows the update dialog
                // modally, so the window waits on the download and on the user's answer.
                String latestVer = Util.CheckLatestVersion();
                if (latestVer != null)
                {
                    NotifyUpdateWindow notifyUpdateWindow = new NotifyUpdateWindow(latestVer, Util.GetVersionString());
                    notifyUpdateWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// アプリケーション終了時に走査場所、スケール設定を保存
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            if (Canvas != null)
            {
                Phistory.Properties.Settings.Default.time = Canvas.Time;
                Phistory.Properties.Settings.Default.scale = Canvas.Scale;
            }
            // Saved even when Canvas is null, so other settings changed in the session, such as
            // checkUpdate from the update dialog, are written too.
            Phistory.Properties.Settings.Default.Save();

            // プロパティディレクトリが存在しない場合は、作成する
            string settingPath = Util.GetSettingPath();
            // Creates the folder that Util.GetSettingPath names, where FileDataStore keeps its
            // files, if it does not exist yet.
            if (!Directory.Exists(settingPath))
            {
                Directory.CreateDirectory(settingPath);
            }

            base.OnClosed(e);
        }

		public static void OpenPremiumLicenseInfo(object sender, RoutedEventArgs args)
		{
			// Shows the license window modally, centered on the screen.
			PremiumLicenseInfo lic = new PremiumLicenseInfo();
			lic.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			lic.ShowDialog();
		}

        #region WindowWrapper Class
        /// <summary>
        /// WindowWrapper class
        /// </summary>
        public class WindowWrapper : System.Windows.Forms.IWin32Window
        {
            /// <summary>
            /// Holds the HWND taken from WindowInteropHelper so the WinForms dialog can use the WPF
            /// window as its owner.
            /// </summary>
            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }

            #region IWin32Window Members
            public IntPtr Handle
            {
                get { return _hwnd; }
            }
            #endregion

            private IntPtr _hwnd;
        }
        #endregion
    }

}
