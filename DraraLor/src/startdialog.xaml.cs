/*
 * Dialog that asks whether to resume a recording or start it over. Setting DialogResult closes the
 * dialog and makes ShowDialog return that value: MainWindow resumes at the saved position only
 * when the result is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DraraLor
{
    public partial class StartDialog : Window
    {
        public StartDialog()
        {
            InitializeComponent();
        }

        public StartDialogModel GetViewModel()
        {
            return (StartDialogModel)LayoutRoot.DataContext;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            // false makes MainWindow play from the beginning.
            DialogResult = false;
        }

        private void resumeButton_Click(object sender, RoutedEventArgs e)
        {
            // true makes MainWindow play from the saved position.
            DialogResult = true;
        }
    }

}
