/*
 * Lets a settings button open the settings dialog modally over the hosting window, with a hand
 * cursor while the pointer is over it.
 */
namespace Phistory {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    
    public partial class ToolBox : System.Windows.Controls.UserControl {

        public ToolBox() {
            this.InitializeComponent();
        }

        private void buttonSettings_Click(object sender, System.Windows.RoutedEventArgs e) {
            SettingsMain settingsDialog = new SettingsMain();
            // Owning the dialog by the containing window keeps it above that window.
            settingsDialog.Owner = Window.GetWindow(this);
            // Blocks until the dialog closes.
            settingsDialog.ShowDialog();
        }

        private void buttonSettings_MouseEnter(object sender, MouseEventArgs e) {
            this.Cursor = Cursors.Hand;
        }

        private void buttonSettings_MouseLeave(object sender, MouseEventArgs e) {
            // Resets to Arrow, not to any earlier cursor.
            this.Cursor = Cursors.Arrow;
        }
    }
}
