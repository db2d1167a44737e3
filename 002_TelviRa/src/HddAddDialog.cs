namespace TelviRa
{
    /// <summary>
    /// Adds a folder that holds recordings already: the new-folder dialog with its own title and
    /// model.
    /// </summary>
    public class HddAddDialog : HddNewDialog
    {
        public HddAddDialog()
        {
            this.Title = "既存のHDDを追加";

            HddAddDialogModel model = new HddAddDialogModel();
            model.SelectedAutoDelete = model.AutoDeletes[0];
            LayoutRoot.DataContext = model;
        }

        /// View Model を取得
        public new HddAddDialogModel GetViewModel()
        {
            return (HddAddDialogModel)LayoutRoot.DataContext;
        }
    }
}
