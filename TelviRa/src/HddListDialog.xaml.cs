/*
 * Shows the HDD entries registered on the service reached through LorrazoHttpIF, and lets the user
 * choose the entry in use and add, import, edit and delete entries. Every action builds a new
 * LorrazoHttpIF from the model's IpAddress and PortNo, so those must be set before the window
 * loads. Each action calls the service first and changes the local HddListDialogModel only on
 * success: 0 for updates, a non-negative Id for additions. The entry in use is tracked both as an
 * object in UseHdd and by name in UseHddId, and MessageVisible shows a notice after it changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace TelviRa
{
    /// <summary>
    /// HddListDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class HddListDialog : Window
    {
        //----------------------------------------------------------------------
        public HddListDialog()
        {
            this.InitializeComponent();
        }

        /// View Model を取得
        public HddListDialogModel GetViewModel()
        {
            return (HddListDialogModel)LayoutRoot.DataContext;
        }

        // 初期化
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HddListDialogModel model = this.GetViewModel();

            LorrazoHttpIF lorrazoHttp = new LorrazoHttpIF();
            lorrazoHttp.IPAddress = model.IpAddress;
            lorrazoHttp.PortNo = model.PortNo;

            // GetHdd returns the entries together with the numeric Id of the one in use; a null
            // list leaves Hdds empty and nothing marked in use.
            HddRecordResult hddResult = lorrazoHttp.GetHdd();
            if (hddResult.Hdd == null)
            {
                return;
            }

            for (int i = 0; i < hddResult.Hdd.Count; i++)
            {
                // Each entry is copied into a new HddModel, which is the object later actions edit
                // and compare by Id.
                HddModel hddModel = new HddModel() 
                {
                    Id = hddResult.Hdd[i].Id,
                    HddId = hddResult.Hdd[i].HddId,
                    Path = hddResult.Hdd[i].Path,
                    AutoDelete = hddResult.Hdd[i].AutoDelete
                };

                model.Hdds.Add(hddModel);

                // Matching is by numeric Id. For example, with entries Ids 3 and 5 and
                // CurrentHddId 5, the second entry is marked; UseHddId then takes that entry's
                // name string, not its Id.
                if (hddResult.Hdd[i].Id == hddResult.CurrentHddId)
                {
                    model.UseHdd = hddModel;
                    model.UseHddId = hddResult.Hdd[i].HddId;
                }
            }
        }

        // 選択
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            HddListDialogModel model = this.GetViewModel();

            LorrazoHttpIF lorrazoHttp = new LorrazoHttpIF();
            lorrazoHttp.IPAddress = model.IpAddress;
            lorrazoHttp.PortNo = model.PortNo;

            // Only a return of 0 counts as success; on failure the previous in-use entry stays
            // unchanged both locally and in the notice.
            if (lorrazoHttp.SelectHdd(model.SelectedHdd.Id) != 0)
            {
                MessageBox.Show("使用するHDDの更新に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            model.UseHdd = model.SelectedHdd;
            model.UseHddId = model.UseHdd.HddId;
            // The notice stays up until SelectedHdd next changes, because that setter hides it
            // again.
            model.MessageVisible = Visibility.Visible;
        }

        // HDD追加時と削除時に
        // まだHDDが1つしかない(選択できない状態)だったら今回のHDD追加または1つ目のHDDは使用するように選択します
        private void FirstHddSelect()
        {
            HddListDialogModel model = this.GetViewModel();

            // Only reaching exactly one entry triggers a selection. Adding to an empty list gives
            // Count 1, so the new entry becomes the one in use; adding a second entry (Count 2)
            // leaves the current choice alone.
            if (model.Hdds.Count == 1)
            {
                LorrazoHttpIF lorrazoHttp = new LorrazoHttpIF();
                lorrazoHttp.IPAddress = model.IpAddress;
                lorrazoHttp.PortNo = model.PortNo;

                if (lorrazoHttp.SelectHdd(model.Hdds[0].Id) != 0)
                {
                    MessageBox.Show("使用するHDDの更新に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                model.UseHdd = model.Hdds[0];
                model.UseHddId = model.Hdds[0].HddId;
                model.MessageVisible = Visibility.Visible;
            }
        }

        // 削除
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            HddListDialogModel model = this.GetViewModel();

            if (model.SelectedHdd == null)
            {
                return;
            }

            MessageBoxResult result = MessageBox.Show("選択しているHDDの設定を削除しますか？\n録画ファイルは削除しません。\n手動で削除してください。", 
                                                        "確認", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result == MessageBoxResult.OK)
            {
                // Decided before RemoveHdd and Remove run, while SelectedHdd still refers to the
                // entry being deleted.
                bool isUseHdd = false;

                // 使用中のHDDだったかをチェック
                if (model.UseHdd != null)
                {
                    if (model.UseHdd.Id == model.SelectedHdd.Id)
                    {
                        isUseHdd = true;
                    }
                }

                LorrazoHttpIF lorrazoHttp = new LorrazoHttpIF();
                lorrazoHttp.IPAddress = model.IpAddress;
                lorrazoHttp.PortNo = model.PortNo;

                // The local list is changed only after the service reports 0.
                if (lorrazoHttp.RemoveHdd(model.SelectedHdd.Id) != 0)
                {
                    MessageBox.Show("HDDの削除に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                model.Hdds.Remove(model.SelectedHdd);

                // 使用中だったら使用中IDをクリアにしておく
                if (isUseHdd)
                {
                    model.UseHddId = "";
                }

                // When the deleted entry was in use and entries remain, the first one is made
                // current on the service and shown as in use.
                if (isUseHdd && model.Hdds.Count > 0)
                {
                    // The same client is reused for the follow-up selection. If this call fails,
                    // the list already lacks the deleted entry and UseHddId stays empty.
                    if (lorrazoHttp.SelectHdd(model.Hdds[0].Id) != 0)
                    {
                        MessageBox.Show("使用するHDDの更新に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    model.UseHdd = model.Hdds[0];
                    model.UseHddId = model.Hdds[0].HddId;
                    model.MessageVisible = Visibility.Visible;
                }
            }
        }

        // 新規登録
        private void New_Click(object sender, RoutedEventArgs e)
        {
            HddNewDialog hddNewDialog = new HddNewDialog();
            hddNewDialog.Owner = this;

            if (hddNewDialog.ShowDialog() == true)
            {
                HddListDialogModel model = this.GetViewModel();
                HddNewDialogModel hddNewModel = hddNewDialog.GetViewModel();

                // RemoveVolume starts at 0; Id is filled in only once the service has assigned
                // one.
                HddModel newHdd = new HddModel()
                {
                    HddId = hddNewModel.HddId,
                    Path = hddNewModel.Path,
                    AutoDelete = hddNewModel.SelectedAutoDelete.AutoDelete,
                    RemoveVolume = 0
                };

                LorrazoHttpIF lorrazoHttp = new LorrazoHttpIF();
                lorrazoHttp.IPAddress = model.IpAddress;
                lorrazoHttp.PortNo = model.PortNo;

                // A negative result means failure. Otherwise it is the Id the service gave the new
                // entry, which later select, edit and delete calls send back.
                int newHddId = lorrazoHttp.AddHdd(newHdd.HddId, newHdd.Path, newHdd.AutoDelete);
                if (newHddId < 0)
                {
                    MessageBox.Show("HDDの新規登録に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                newHdd.Id = newHddId;

                model.Hdds.Add(newHdd);
                // Runs after the Add so that Count already includes the new entry.
                this.FirstHddSelect();
            }
        }

        // 既存のHDDを追加
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            HddAddDialog hddAddDialog = new HddAddDialog();
            hddAddDialog.Owner = this;

            if (hddAddDialog.ShowDialog() == true)
            {
                HddListDialogModel model = this.GetViewModel();
                HddAddDialogModel hddAddModel = hddAddDialog.GetViewModel();

                HddModel newHdd = new HddModel()
                {
                    HddId = hddAddModel.HddId,
                    Path = hddAddModel.Path,
                    AutoDelete = hddAddModel.SelectedAutoDelete.AutoDelete,
                    RemoveVolume = 0
                };

                LorrazoHttpIF lorrazoHttp = new LorrazoHttpIF();
                lorrazoHttp.IPAddress = model.IpAddress;
                lorrazoHttp.PortNo = model.PortNo;

                // Same flow as New_Click, except that the entry reaches the service through
                // ImportHdd rather than AddHdd.
                int newHddId = lorrazoHttp.ImportHdd(newHdd.HddId, newHdd.Path, newHdd.AutoDelete);
                if (newHddId < 0)
                {
                    MessageBox.Show("HDDのインポートに失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                newHdd.Id = newHddId;
                
                model.Hdds.Add(newHdd);
                this.FirstHddSelect();
            }
        }

        // 編集
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The Edit button and a row double-click share one path through ShowHddEditDialog.
            this.ShowHddEditDialog();
        }

        // ダブルクリック
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ShowHddEditDialog();
        }

        // 編集ダイアログを表示
        private void ShowHddEditDialog()
        {
            HddListDialogModel model = this.GetViewModel();

            HddEditDialog hddEditDialog = new HddEditDialog();
            hddEditDialog.Owner = this;
            HddEditDialogModel hddEditModel = hddEditDialog.GetViewModel();

            hddEditModel.HddId = model.SelectedHdd.HddId;
            hddEditModel.Path = model.SelectedHdd.Path;
            // AutoDelete 1 picks AutoDeletes[1], and 0 or any other value picks AutoDeletes[0], so
            // SelectedAutoDelete is always one of the instances held in AutoDeletes.
            if (model.SelectedHdd.AutoDelete == 1)
            {
                hddEditModel.SelectedAutoDelete = hddEditModel.AutoDeletes[1];
            }
            else
            {
                hddEditModel.SelectedAutoDelete = hddEditModel.AutoDeletes[0];
            }

            if (hddEditDialog.ShowDialog() == true)
            {
                // Finds the list entry with the selected Id and stops after it, whether the update
                // succeeds or fails.
                foreach (HddModel hdd in model.Hdds)
                {
                    if (hdd.Id == model.SelectedHdd.Id)
                    {
                        LorrazoHttpIF lorrazoHttp = new LorrazoHttpIF();
                        lorrazoHttp.IPAddress = model.IpAddress;
                        lorrazoHttp.PortNo = model.PortNo;

                        // UpdateHdd receives the Id, the new name and the auto-delete value; the
                        // local entry changes only after it returns 0.
                        if (lorrazoHttp.UpdateHdd(hdd.Id, hddEditModel.HddId, hddEditModel.SelectedAutoDelete.AutoDelete) != 0)
                        {
                            MessageBox.Show("HDDの編集に失敗しました。", "確認", MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }

                        hdd.HddId = hddEditModel.HddId;
                        hdd.AutoDelete = hddEditModel.SelectedAutoDelete.AutoDelete;

                        // UseHddId holds the name, so renaming the entry in use must refresh it
                        // here.
                        if (model.UseHdd != null)
                        {
                            if (model.UseHdd.Id == model.SelectedHdd.Id)
                            {
                                model.UseHddId = model.UseHdd.HddId;
                            }
                        }

                        break;
                    }
                }
            }
        }

        // 閉じる
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Always reports true, because each change was already sent to the service as its
            // action ran.
            this.DialogResult = true;
        }
    }
}
