namespace TelviRa
{
    /// <summary>
    /// One choice of the guide-update box: its text and its value.
    /// </summary>
    public class DoEpgViewModel
    {
        public string TypeView { get; set; }

        public int DoEpg { get; set; }
    }
}
