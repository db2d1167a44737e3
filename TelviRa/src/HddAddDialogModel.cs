namespace TelviRa
{
    /// <summary>
    /// Model of the dialog that adds an existing folder: the same fields as the new-folder dialog.
    /// </summary>
    public class HddAddDialogModel : HddNewDialogModel
    {
    }
}
