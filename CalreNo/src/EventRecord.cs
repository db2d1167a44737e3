/*
 * Data contracts for two event answers. get_curr_event lists what each service is airing now, and
 * get_event_info lists events with their title and detail. Both item types carry Type and
 * ServiceID, the same fields that ChannelRecord uses, and every member binds by its property name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CalreNo {
    /// <summary>
    /// 放送中の番組一覧 (get_curr_event)
    /// </summary>
    [DataContract]
    public class CurrEventRecordResult {
        [DataMember]
        public List<CurrEventRecord> Event { get; set; }
    }

    /// <summary>
    /// One service's current event, keyed by Type, ServiceID and EventID as sent.
    /// </summary>
    [DataContract]
    public class CurrEventRecord {
        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int ServiceID { get; set; }

        [DataMember]
        public int EventID { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        [DataMember]
        public string Title { get; set; }
    }

    /// <summary>
    /// 番組情報 (get_event_info)
    /// </summary>
    [DataContract]
    public class EventRecordResult {
        [DataMember]
        public List<EventRecord> Event { get; set; }
    }

    /// <summary>
    /// One event from get_event_info. Detail is carried here but not in CurrEventRecord, and
    /// ServiceName is carried there but not here.
    /// </summary>
    [DataContract]
    public class EventRecord {
        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int ServiceID { get; set; }

        [DataMember]
        public int EventID { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Detail { get; set; }
    }
}
