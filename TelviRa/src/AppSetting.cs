namespace TelviRa
{
    /// <summary>
    /// What the main window keeps in setting.xml (XmlSerializer).
    /// </summary>
    public class AppSetting
    {
        // -1: 位置は保存されていない
        public int win_x = -1;
        public int win_y = -1;

        // -1: チャンネルはまだ分からない
        public int last_type_1 = -1;
        public int last_service_id_1 = -1;
        public int last_type_2 = -1;
        public int last_service_id_2 = -1;
        public int last_type_3 = -1;
        public int last_service_id_3 = -1;
    }
}
