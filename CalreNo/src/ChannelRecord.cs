/*
 * Data contracts that a DataContract serializer fills from the get_channels answer.
 * ChannelRecordResult wraps the list, and each ChannelRecord is one scanned service. Every member
 * binds by its property name, so renaming a property leaves that value at its default when the
 * answer is read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalreNo {
    /// <summary>
    /// チャンネル一覧 (get_channels)
    /// </summary>
    [DataContract]
    public class ChannelRecordResult {
        [DataMember]
        public List<ChannelRecord> Channel { get; set; }
    }

    /// <summary>
    /// スキャン済みのチャンネル
    /// </summary>
    [DataContract]
    public class ChannelRecord {
        /// <summary>
        /// Type, View and Keyword stay ints exactly as the device sends them; nothing here turns
        /// them into an enum or a bool.
        /// </summary>
        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int ServiceID { get; set; }

        [DataMember]
        public string ChannelNo { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        [DataMember]
        public int RemokonNo { get; set; }

        [DataMember]
        public int View { get; set; }

        [DataMember]
        public int Keyword { get; set; }

        [DataMember]
        public double MaxSignalLevel { get; set; }
    }
}
