namespace TelviRa
{
    /// <summary>
    /// One channel found by a scan. ChannelNo is the band times 10000 plus the channel.
    /// </summary>
    public class ChannelModel
    {
        public int ChannelNo { get; set; }

        public int Frequency { get; set; }

        public string ServiceName { get; set; }

        public double MaxSignalLevel { get; set; }

        public int MaxSignalPower { get; set; }
    }
}
