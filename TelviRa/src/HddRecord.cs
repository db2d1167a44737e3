/*
 * Data contract of the get_hdd reply: the list of recording folders and, in CurrentHddId, the Id
 * of the folder in use, which refers to an HddRecord's Id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelviRa {
	/// <summary>
	/// 録画フォルダ一覧 (get_hdd)
	/// </summary>
	[DataContract]
	public class HddRecordResult {
		[DataMember]
		public int Result { get; set; }

		/// <summary>
		/// 使用中のHDDのId
		/// </summary>
		[DataMember]
		public int CurrentHddId { get; set; }

		[DataMember]
		public List<HddRecord> Hdd { get; set; }
	}

	[DataContract]
	public class HddRecord {
		[DataMember]
		public int Id { get; set; }

		/// <summary>
		/// HDD名
		/// </summary>
		[DataMember]
		public string HddId { get; set; }

		[DataMember]
		public string Path { get; set; }

		[DataMember]
		public int AutoDelete { get; set; }
	}
}
