/*
 * Edits the automatic EPG setting through LorrazoHttpIF. On load, the window reads the "do_epg"
 * value and selects the matching option; OK writes the selected option's DoEpg number back, and
 * Cancel closes without writing. The view model comes from LayoutRoot's DataContext, and its
 * IpAddress and PortNo must be set before the window loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TelviRa
{
    //
    // ViewModelのプロパティに保持する値
    //
    public class SettingDialogModel : INotifyPropertyChanged
    {
        //
        // INotifyPropertyChanged の実装
        //
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        //
        // 以下、クラスのメンバの実装
        //

        // EPG自動取得
        private List<DoEpgViewModel> doEpgs = new List<DoEpgViewModel>() { 
            new DoEpgViewModel() {TypeView="しない", DoEpg=0},
            new DoEpgViewModel() { TypeView = "する", DoEpg = 1 } };
        /// <summary>
        /// The list holds two fixed options: index 0 carries DoEpg 0 and index 1 carries DoEpg 1.
        /// Window_Loaded selects by these indices, so reordering the list changes which option is
        /// shown.
        /// </summary>
        public List<DoEpgViewModel> DoEpgs
        {
            get { return doEpgs; }
            set
            {
                doEpgs = value;
                NotifyPropertyChanged("DoEpgs");
            }
        }
        // Selected
        private DoEpgViewModel selectedDoEpg;
        /// <summary>
        /// Stays null until a load succeeds.
        /// </summary>
        public DoEpgViewModel SelectedDoEpg
        {
            get { return selectedDoEpg; }
            set
            {
                selectedDoEpg = value;
                NotifyPropertyChanged("SelectedDoEpg");
            }
        }

        // IpAddress
        private string ipAddress = "";
        public string IpAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; NotifyPropertyChanged("IpAddress"); }
        }

        // PortNo
        private int portNo = 7165;
        public int PortNo
        {
            get { return portNo; }
            set { portNo = value; NotifyPropertyChanged("PortNo"); }
        }
    }

    public partial class SettingDialog : Window
    {
        public SettingDialog()
        {
            InitializeComponent();
        }

        //
        // ViewModelを取得する
        //
        public SettingDialogModel GetViewModel()
        {
            return (SettingDialogModel)LayoutRoot.DataContext;
        }

        //
        // 画面ロード時
        //
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This call sits outside the try, so a missing or wrong DataContext throws instead of
            // showing the message.
            SettingDialogModel viewModel = GetViewModel();

            try
            {
                // LorrazoHTTPサーバから設定値を取得し、UIに表示する
                LorrazoHttpIF httpIF = new LorrazoHttpIF() { IPAddress = viewModel.IpAddress, PortNo = viewModel.PortNo };

                string doEpgString = "";
                // Only a negative result counts as failure, and the selection then stays null.
                int result = httpIF.GetEnvValue("do_epg", out doEpgString);
                if (result < 0)
                {
                    MessageBox.Show("設定値の取得に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Only the exact string "1" selects index 1. Any other value selects index 0.
                if (doEpgString.Equals("1"))
                {
                    viewModel.SelectedDoEpg = viewModel.DoEpgs[1];
                }
                else
                {
                    viewModel.SelectedDoEpg = viewModel.DoEpgs[0];
                }
            }
            catch
            {
                // An exception from creating the interface or from the call ends here with the
                // same message, leaving SelectedDoEpg unset.
                MessageBox.Show("設定値の取得に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //
        // OKボタンクリック
        //
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            SettingDialogModel viewModel = GetViewModel();
            LorrazoHttpIF httpIF = new LorrazoHttpIF() { IPAddress = viewModel.IpAddress, PortNo = viewModel.PortNo };

            // EPG取得設定の保存
            // Nothing is selected when loading failed, and nothing is saved then.
            if (viewModel.SelectedDoEpg != null && httpIF.SetEnvValue("do_epg", viewModel.SelectedDoEpg.DoEpg.ToString()) != 0)
            {
                // Any nonzero return is treated as failure, but the dialog still closes with
                // DialogResult true after the message.
                MessageBox.Show("設置値の編集に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Closes the modal dialog as accepted, whether or not the save succeeded.
            this.DialogResult = true;
        }

        //
        // キャンセルボタンクリック
        //
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without writing any setting.
            this.DialogResult = false;
        }
    }
}
