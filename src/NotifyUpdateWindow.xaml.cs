/*
 * Dialog shown when a newer release is found. It prints the latest and local version strings and
 * lets the user open the release page or just close. The checkbox is the inverse of the
 * checkUpdate setting: it starts checked when the setting is false, and checking or unchecking
 * writes the opposite value back. Nothing here calls Save, so the change reaches disk only when
 * Window1.OnClosed saves the settings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Phistory
{
    /// <summary>
    /// NotifyUpdateWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class NotifyUpdateWindow : Window
    {
        public NotifyUpdateWindow(string latestVer, string currentLocalVer)
        {
            InitializeComponent();

            if (Phistory.Properties.Settings.Default.checkUpdate == true)
            {
                checkBoxNeverCheckUpdate.IsChecked = false;
            }
            else
            {
                checkBoxNeverCheckUpdate.IsChecked = true;
            }

            // Each resource label is followed directly by its version string, so any separator
            // between them must be part of the resource text.
            this.labelVersionInfo.Content = Phistory.Properties.Resources.NewUpdateArrived + "\n" +
                                            Phistory.Properties.Resources.LatestVersion + latestVer + "\n" +
                                            Phistory.Properties.Resources.CurrentLocalVersion + currentLocalVer;
        }

        /// <summary>
        /// ブラウザに公式の最新版リリースページを表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okbutton_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a URL string opens it through the shell, normally in the default
            // browser; the window closes either way.
            Process.Start(Phistory.Properties.Resources.HomeURL);
            this.Close();
        }

        /// <summary>
        /// 特に何もせずウィンドウを閉じます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelbutton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// チェックされたら、設定を保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxNeverCheckUpdate_Checked(object sender, RoutedEventArgs e)
        {
            Phistory.Properties.Settings.Default.checkUpdate = false;
        }

        /// <summary>
        /// チェックが外されたら、設定を保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBoxNeverCheckUpdate_Unchecked(object sender, RoutedEventArgs e)
        {
            Phistory.Properties.Settings.Default.checkUpdate = true;
        }
    }
}
