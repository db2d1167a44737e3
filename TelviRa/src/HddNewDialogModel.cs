namespace TelviRa
{
    /// <summary>
    /// Model of the new-folder dialog: the same fields as the edit dialog.
    /// </summary>
    public class HddNewDialogModel : HddEditDialogModel
    {
        public HddNewDialogModel()
        {
            // 自動削除は「しない」から
            SelectedAutoDelete = AutoDeletes[0];
        }
    }
}
