/*
 * Edits application settings in a dialog. The constructor fills the controls from the stored
 * settings, the picture manager's directory and the current culture. The handlers keep edits in
 * the controls or in the color and update fields. Only the OK handler writes anything back: it
 * packs the colors into integers, stores the date format, update flag and language, switches the
 * culture, points the picture manager at the chosen directory and starts its synchronization on a
 * new thread, then saves. Both color pickers read and rewrite one shared custom-color list, kept
 * in the settings as decimal strings. The cancel handler closes without saving.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;

namespace Phistory {
    /// <summary>
    /// SettingsMain.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsMain : System.Windows.Window {

        /// <summary>
        /// Colors chosen so far; they are shown in the preview rectangles and only persisted by the
        /// OK handler.
        /// </summary>
        System.Windows.Media.Color foreground;
        System.Windows.Media.Color background;
        /// <summary>
        /// Mirror of the update checkbox, kept current by its Checked and Unchecked handlers and
        /// read on OK.
        /// </summary>
        bool checkUpdate;

	public SettingsMain() {
            this.InitializeComponent();

	    // directory textbox
            string dir = ((App)App.Current).PictureManager.DirPath;
            textBox1.Text = dir;
	    
	    // language combobox
	    cbCulture.ItemsSource = CultureResources.Cultures;
	    // Selecting by the current resource culture only shows a selection if that culture is one
	    // of the listed cultures.
	    cbCulture.SelectedItem = Phistory.Properties.Resources.Culture;
	    
	    // date format combobox
	    cbDate.Items.Clear();
	    cbDate.Items.Add("MM-dd-yyyy");
	    cbDate.Items.Add("dd-MM-yyyy");
	    cbDate.Items.Add("yyyy-MM-dd");
	    // Only one of the three formats above can be shown as selected; a stored value matching
	    // none of them leaves the box empty.
	    cbDate.SelectedItem = Phistory.Properties.Settings.Default.dateFormat;

	    // representation panel of Foreground/Background
	    this.foreground = Util.GetForegroundColor();
            rectForeground.Fill = new SolidColorBrush(this.foreground);
	    this.background = Util.GetBackgroundColor();
            rectBackground.Fill = new SolidColorBrush(this.background);

	    // checkbox
	    if (Phistory.Properties.Settings.Default.checkUpdate) {
                checkBoxCheckUpdate.IsChecked = true;
	    } else {
                // Assigning false to an already unchecked box raises no Unchecked event, so
                // checkUpdate stays at its default false.
                checkBoxCheckUpdate.IsChecked = false;
	    }
	    
	    // label
	    this.labelVersion.Content = "Phistory ver. " + Util.GetVersionString();
        }

        private void button1_Click(object sender, RoutedEventArgs e) {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            dialog.RootFolder = System.Environment.SpecialFolder.Desktop;
            // Starts the browser at the directory currently in use, not at the text box value; the
            // text box only changes when the user confirms the dialog.
            dialog.SelectedPath = ((App)App.Current).PictureManager.DirPath;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                textBox1.Text = dialog.SelectedPath;
            }
	    dialog.Dispose();
        }

        private void button2_Click(object sender, RoutedEventArgs e) {
            this.Close();
	    // save color setting
	    Phistory.Properties.Settings.Default.foreground = (this.foreground.R << 16) + (this.foreground.G << 8) + this.foreground.B;
	    Phistory.Properties.Settings.Default.background = (this.background.R << 16) + (this.background.G << 8) + this.background.B;
	    // save date setting
	    Phistory.Properties.Settings.Default.dateFormat = cbDate.SelectedItem as string;
	    // save update check setting
	    Phistory.Properties.Settings.Default.checkUpdate = this.checkUpdate;
	    // save language setting
	    CultureInfo selectedCulture = cbCulture.SelectedItem as CultureInfo;
	    // Only the two-letter language code is stored, so the region part of the culture is not
	    // kept.
	    Phistory.Properties.Settings.Default.language = selectedCulture.TwoLetterISOLanguageName;
	    CultureResources.ChangeCulture(selectedCulture);

	    // save and synchronize directory setting
	    App app = ((App)App.Current);
	    app.PictureManager.DirPath = textBox1.Text;
	    // Synchronization runs on a separate thread so the UI thread does not wait for it; DirPath
	    // is set first so that it works on the new directory.
	    Thread thread = new Thread(app.PictureManager.Synchronize);
	    thread.Start();
	    
            // Save runs last so that every value set above is persisted together.
            Phistory.Properties.Settings.Default.Save();
        }

        private void button3_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void rectForeground_MouseDown(object sender, MouseButtonEventArgs e) {
	    System.Windows.Forms.ColorDialog cdlg = new System.Windows.Forms.ColorDialog();
            cdlg.ShowHelp = true;
            cdlg.SolidColorOnly = false;
            cdlg.AllowFullOpen = true;

	    // Restores the shared custom colors, which are stored one per string as the integers the
	    // dialog returns.
	    if (Phistory.Properties.Settings.Default.colors != null) {
                int[] customColors = new int[Phistory.Properties.Settings.Default.colors.Count];
                for (int i=0; i < Phistory.Properties.Settings.Default.colors.Count; i++) {
                    customColors[i] = int.Parse(Phistory.Properties.Settings.Default.colors[i]);
                }
                cdlg.CustomColors = customColors;
            }
	    cdlg.Color = System.Drawing.Color.FromArgb(this.foreground.A, this.foreground.R, this.foreground.G, this.foreground.B);
	    // FullOpen false starts the dialog with the custom-color section collapsed; AllowFullOpen
	    // still lets the user expand it.
	    cdlg.FullOpen = false;
            if (cdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                System.Windows.Media.Color fcolor = System.Windows.Media.Color.FromArgb(cdlg.Color.A, cdlg.Color.R, cdlg.Color.G, cdlg.Color.B);
                this.foreground = fcolor;
                rectForeground.Fill = new SolidColorBrush(fcolor);
		// The whole stored list is replaced with the dialog's custom colors, so colors defined in
		// either picker are seen by both.
		if (Phistory.Properties.Settings.Default.colors != null) {
                    Phistory.Properties.Settings.Default.colors.Clear();
                } else {
                    Phistory.Properties.Settings.Default.colors = new StringCollection();
                }
	    
		for (int i=0; i < cdlg.CustomColors.Length; i++) {
                    Phistory.Properties.Settings.Default.colors.Add(cdlg.CustomColors[i].ToString());
                }
            }
            cdlg.Dispose();
        }

        /// <summary>
        /// Same flow as the foreground picker but for the background field and rectangle; it leaves
        /// SolidColorOnly and AllowFullOpen at the dialog defaults.
        /// </summary>
        private void rectBackground_MouseDown(object sender, MouseButtonEventArgs e) {
            System.Windows.Forms.ColorDialog cdlg = new System.Windows.Forms.ColorDialog();
            cdlg.ShowHelp = true;

	    if (Phistory.Properties.Settings.Default.colors != null) {
                int[] customColors = new int[Phistory.Properties.Settings.Default.colors.Count];
                for (int i=0; i< Phistory.Properties.Settings.Default.colors.Count; i++) {
                    customColors[i] = int.Parse(Phistory.Properties.Settings.Default.colors[i]);
                }
                cdlg.CustomColors = customColors;
            }
	    cdlg.Color = System.Drawing.Color.FromArgb(this.background.A, this.background.R, this.background.G, this.background.B);
	    cdlg.FullOpen = false;
            if (cdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                System.Windows.Media.Color bcolor = System.Windows.Media.Color.FromArgb(cdlg.Color.A, cdlg.Color.R, cdlg.Color.G, cdlg.Color.B);
                this.background = bcolor;
                rectBackground.Fill = new SolidColorBrush(bcolor);
		if (Phistory.Properties.Settings.Default.colors != null) {
                    Phistory.Properties.Settings.Default.colors.Clear();
                } else {
                    Phistory.Properties.Settings.Default.colors = new System.Collections.Specialized.StringCollection();
                }
	    
		for (int i=0; i < cdlg.CustomColors.Length; i++) {
                    Phistory.Properties.Settings.Default.colors.Add(cdlg.CustomColors[i].ToString());
                }
            }
            cdlg.Dispose();
        }
	
	/// <summary>
	/// Shows the activation dialog modally, owned by this window.
	/// </summary>
	private void buttonShow_Click(object sender, RoutedEventArgs e) {
	    Activation ac = new Activation();
	    ac.Owner = this;
	    ac.ShowDialog();
	}

	
	/// <summary>
	/// Checked and Unchecked fire when the constructor sets IsChecked; the value is kept here and
	/// only written to the settings when OK is pressed.
	/// </summary>
	private void checkBoxCheckUpdate_Checked(object sender, RoutedEventArgs e) {
	    this.checkUpdate = true;
	}

	private void checkBoxCheckUpdate_Unchecked(object sender, RoutedEventArgs e) {
	    this.checkUpdate = false;
	}
	
	private void labelHomeURL_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
	    // The label's text is handed to the shell, which opens it with its default handler,
	    // normally the browser for a link.
	    Process.Start(labelHomeURL.Content.ToString());
	}
	
	private void buttonCheckUpdate_Click(object sender, RoutedEventArgs e) {
	    string latestVer = Util.CheckLatestVersion();
	    // A non-null result is treated as a version to offer; null means the running version is
	    // current.
	    if (latestVer != null) {
		NotifyUpdateWindow win = new NotifyUpdateWindow(latestVer, Util.GetVersionString());
		win.Owner = this;
		// The never-check option is hidden because this is a manual check; the automatic setting
		// is this dialog's own checkbox.
		win.checkBoxNeverCheckUpdate.Visibility = Visibility.Hidden;
		win.ShowDialog();
	    } else {
		MessageBox.Show(Phistory.Properties.Resources.ThisIsTheLatestVersion);
	    }
	}

	private void labelHomeURL_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
	    // A hand cursor over the link label signals that it is clickable; the leave handler
	    // restores the arrow.
	    this.Cursor = System.Windows.Input.Cursors.Hand;
	}
	
	private void labelHomeURL_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
	    this.Cursor =  System.Windows.Input.Cursors.Arrow;
	}
    }
}
