namespace TelviRa
{
    /// <summary>
    /// A device that answered the search.
    /// </summary>
    public class DeviceModel
    {
        public string DeviceName { get; set; }

        public string IpAddress { get; set; }

        public int PortNo { get; set; }

        public string MacAddress { get; set; }
    }
}
