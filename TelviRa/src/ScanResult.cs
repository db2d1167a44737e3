using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// スキャン情報
/// </summary>
namespace TelviRa {
	/// <summary>
	/// スキャンしたチャンネル情報
	/// </summary>
	[DataContract]
	public class ScanChannelRecord {
		/// <summary>
		/// リモコン番号
		/// </summary>
		[DataMember]
		public string ChannelNo { get; set; }

		/// <summary>
		/// 周波数
		/// </summary>
		[DataMember]
		public int Frequency { get; set; }

		/// <summary>
		/// サービスID
		/// </summary>
		[DataMember]
		public int ServiceID { get; set; }

		/// <summary>
		/// サービス名
		/// </summary>
		[DataMember]
		public string ServiceName { get; set; }

		/// <summary>
		/// シグナルレベル
		/// </summary>
		[DataMember]
		public double MaxSignalLevel { get; set; }

		/// <summary>
		/// シグナルパワー
		/// </summary>
		[DataMember]
		public int MaxSignalPower { get; set; }
	}

	/// <summary>
	/// スキャンのステータス
	/// </summary>
	[DataContract]
	public class ScanStatus {
		/// <summary>
		/// 結果
		/// </summary>
		[DataMember]
		public int Result { get; set; }

		/// <summary>
		/// 進捗
		/// </summary>
		[DataMember]
		public int Progress { get; set; }

		/// <summary>
		/// 信号レベル
		/// </summary>
		[DataMember]
		public double SignalLevel { get; set; }

		/// <summary>
		/// 信号パワー
		/// </summary>
		[DataMember]
		public int SignalPower { get; set; }

		/// <summary>
		/// シグナルロック
		/// </summary>
		[DataMember]
		public int SignalLock { get; set; }

		/// <summary>
		/// チャンネル
		/// </summary>
		[DataMember]
		public List<ScanChannelRecord> Channel { get; set; }
	}
}
