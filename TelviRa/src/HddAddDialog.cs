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

            LayoutRoot.DataContext = new HddAddDialogModel();
        }

        /// View Model を取得
        public new HddAddDialogModel GetViewModel()
        {
            return (HddAddDialogModel)LayoutRoot.DataContext;
        }
    }
}
