/*
 * Data contracts for device answers. DeviceStatus holds a result code and a list of TunerStatus
 * entries, and GenericResult carries only the result code. MainWindow picks its tuner by position
 * in the list that GetDeviceStatus returns, so the order of that list decides which tuner's status
 * is shown.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalreNo {
    /// <summary>
    /// デバイスの状態 (get_device_status)
    /// </summary>
    [DataContract]
    public class DeviceStatus {
        [DataMember]
        public int Result { get; set; }

        [DataMember]
        public List<TunerStatus> Tuner { get; set; }
    }

    /// <summary>
    /// チューナーの状態
    /// </summary>
    [DataContract]
    public class TunerStatus {
        /// <summary>
        /// DoRecord, DoLive and DoEpg stay ints as sent; nothing here maps them to bool.
        /// </summary>
        [DataMember]
        public int DoRecord { get; set; }

        [DataMember]
        public int DoLive { get; set; }

        [DataMember]
        public int DoEpg { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int ServiceID { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        [DataMember]
        public string Title { get; set; }
    }

    /// <summary>
    /// 結果コードだけの応答
    /// </summary>
    [DataContract]
    public class GenericResult {
        [DataMember]
        public int Result { get; set; }
    }
}
