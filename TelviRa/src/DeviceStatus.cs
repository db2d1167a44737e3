/*
 * Shapes of the device's JSON replies as data contracts, where only members marked DataMember are
 * read or written. Each top-level reply carries an int Result code beside its payload.
 * DeviceStatus nests one TunerStatus per tuner, giving that tuner's activity flags and the service
 * it is on.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TelviRa {
	/// <summary>
	/// デバイスの状態 (get_device_status)
	/// </summary>
	[DataContract]
	public class DeviceStatus {
		/// <summary>
		/// 結果 (2: 初期設定が必要)
		/// </summary>
		[DataMember]
		public int Result { get; set; }

		/// <summary>
		/// チューナー
		/// </summary>
		[DataMember]
		public List<TunerStatus> Tuner { get; set; }
	}

	/// <summary>
	/// チューナーの状態
	/// </summary>
	[DataContract]
	public class TunerStatus {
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

	/// <summary>
	/// 環境変数 (get_env_value)
	/// </summary>
	[DataContract]
	public class EnvValueResult {
		[DataMember]
		public int Result { get; set; }

		[DataMember]
		public string Value { get; set; }
	}

	/// <summary>
	/// カード番号 (get_bcas_no)
	/// </summary>
	[DataContract]
	public class BcasNoResult {
		[DataMember]
		public int Result { get; set; }

		/// <summary>
		/// Kept as a string, so the number's text comes through exactly as the reply gives it,
		/// leading zeros included.
		/// </summary>
		[DataMember]
		public string BcasNo { get; set; }
	}
}
