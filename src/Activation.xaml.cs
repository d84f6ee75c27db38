/*
 * Shows the activation dialog. For a user who is already activated, it shows the stored name with
 * both inputs locked. Otherwise it checks the entered key and, if it is accepted, activates the
 * entered name. The key is never compared as typed: its Util.GetHashString result must equal
 * App.KEY.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace Phistory
{
    /// <summary>
    /// Activation.xaml の相互作用ロジック
    /// </summary>
    public partial class Activation : Window
    {
        public Activation()
        {
            InitializeComponent();

            // An activated user sees only the stored name and a fixed mask in place of the key,
            // with both boxes disabled and labelBuy hidden.
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                textBoxName.Text = Util.AuthorityProvider.ActivatedUserName;
                textBoxName.IsEnabled = false;
                textBoxKey.Text = "***************";
                textBoxKey.IsEnabled = false;

                labelBuy.Visibility = System.Windows.Visibility.Hidden;
            }

        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            if (Util.AuthorityProvider.IsActivatedUser())
            {
                this.Close();
            }
            else
            {
                // Trim applies only to this check, so a name with surrounding spaces is passed to
                // ActivateUser unchanged.
                if (textBoxName.Text.Trim() == "")
                {
                    MessageBox.Show(Phistory.Properties.Resources.WarnNameEmpty);
                    return;
                }

                if (Util.GetHashString(textBoxKey.Text) == App.KEY)
                {
                    // Only a matching key records the name; on a mismatch the dialog stays open
                    // for another try.
                    Util.AuthorityProvider.ActivateUser(textBoxName.Text);
                    MessageBox.Show(Phistory.Properties.Resources.Thankyou);
                    this.Close();
                }
                else
                {
                    MessageBox.Show(Phistory.Properties.Resources.InvalidKey);
                }
            }
        }

        private void labelBuy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Process.Start with a URL hands it to the shell, which opens it with the default
            // handler.
            Process.Start(Properties.Resources.PremiumEditionURL);
        }

        private void labelBuy_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void labelBuy_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
    }
}
