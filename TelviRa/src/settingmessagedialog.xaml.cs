/*
 * A modal notice window whose only button closes it with DialogResult true; it keeps no state of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TelviRa
{
    public partial class SettingMessageDialog : Window
    {
        public SettingMessageDialog()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
