/*
 * Dialog for registering a new recording folder. The browse button writes the picked path into the
 * view model held in LayoutRoot's DataContext. OK closes with a true result only when
 * HddEditDialog.CheckInput accepts that model.
 */
using System.Windows;

namespace TelviRa
{
    /// <summary>
    /// HddNewDialog.xaml の相互作用ロジック: a new recording folder, picked by the browse button.
    /// </summary>
    public partial class HddNewDialog : Window
    {
        public HddNewDialog()
        {
            InitializeComponent();
        }

        /// View Model を取得
        public HddNewDialogModel GetViewModel()
        {
            // The cast throws if DataContext holds another type; HddAddDialog puts a subclass
            // there, so the cast still holds.
            return (HddNewDialogModel)LayoutRoot.DataContext;
        }

        // 参照
        private void RefButton_Click(object sender, RoutedEventArgs e)
        {
            string fullPath = HddEditDialog.PickFolder(this);
            // On null, the model keeps the path it had.
            if (fullPath == null)
            {
                return;
            }

            GetViewModel().Path = fullPath;
        }

        // OK
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // When the check fails, DialogResult stays unset and the window stays open.
            if (HddEditDialog.CheckInput(GetViewModel()))
            {
                this.DialogResult = true;
            }
        }

        // キャンセル
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
