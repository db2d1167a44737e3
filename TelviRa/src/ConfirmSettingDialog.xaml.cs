/*
 * Modal yes/no confirmation: one button sets DialogResult to true and the cancel button sets it to
 * false, either of which closes the window and returns that value from ShowDialog.
 */
using System.Windows;

namespace TelviRa
{
    public partial class ConfirmSettingDialog : Window
    {
        public ConfirmSettingDialog()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
