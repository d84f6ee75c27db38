/*
 * Dialog whose buy label opens a link from the application resources and whose OK button closes
 * it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Phistory
{
  /// <summary>
  /// Interaction logic for PremiumLicenseInfo.xaml
  /// </summary>
  public partial class PremiumLicenseInfo : Window
  {
    public PremiumLicenseInfo()
    {
      InitializeComponent();
    }

    private void labelBuy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Process.Start passes the resource string to the shell, which opens it with its default
      // handler.
      Process.Start(Properties.Resources.PremiumEditionURL);
    }

    private void labelBuy_MouseEnter(object sender, MouseEventArgs e)
    {
      // Sets the window's cursor, not the label's, so the MouseLeave handler must reset it.
      this.Cursor = Cursors.Hand;
    }

    private void labelBuy_MouseLeave(object sender, MouseEventArgs e)
    {
      this.Cursor = Cursors.Arrow;
    }

    private void okbutton_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
