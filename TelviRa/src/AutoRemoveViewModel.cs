namespace TelviRa
{
    /// <summary>
    /// One choice of the auto-delete box: its text and its value.
    /// </summary>
    public class AutoRemoveViewModel
    {
        public string TypeView { get; set; }

        public int AutoDelete { get; set; }
    }
}
