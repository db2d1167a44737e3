/*
 * Data contracts for two device answers. get_channels returns the scanned channels, each with its
 * remote-control number and integer flags, and get_keywords returns the stored search keywords. A
 * DataContract serializer binds every member by its property name, so renaming a property leaves
 * that value at its default.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelviRa {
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
		[DataMember]
		public int Type { get; set; }

		[DataMember]
		public int ServiceID { get; set; }

		[DataMember]
		public string ChannelNo { get; set; }

		[DataMember]
		public string ServiceName { get; set; }

		/// <summary>
		/// リモコン番号
		/// </summary>
		[DataMember]
		public int RemokonNo { get; set; }

		/// <summary>
		/// 表示 (1: する)
		/// </summary>
		[DataMember]
		public int View { get; set; }

		/// <summary>
		/// キーワード検索 (1: する)
		/// </summary>
		[DataMember]
		public int Keyword { get; set; }

		/// <summary>
		/// Kept as a double, so a fractional level is read without loss.
		/// </summary>
		[DataMember]
		public double MaxSignalLevel { get; set; }
	}

	/// <summary>
	/// キーワード一覧 (get_keywords)
	/// </summary>
	[DataContract]
	public class KeywordRecordResult {
		[DataMember]
		public List<KeywordRecord> Keyword { get; set; }
	}

	/// <summary>
	/// One keyword entry. Its ID, text, priority and OnlyOne value are all kept exactly as the
	/// device sends them.
	/// </summary>
	[DataContract]
	public class KeywordRecord {
		[DataMember]
		public int KeywordID { get; set; }

		[DataMember]
		public string Keyword { get; set; }

		[DataMember]
		public int Priority { get; set; }

		[DataMember]
		public int OnlyOne { get; set; }
	}
}
