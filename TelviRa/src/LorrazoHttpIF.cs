/*
 * Wraps a device's HTTP API as synchronous calls. Each public method builds a URL from IPAddress,
 * PortNo, a path and query values, then sends it through Get; AddKeyword alone uses Post with a
 * form body. Where a method returns data, it feeds the UTF-8 body to DataContractJsonSerializer
 * for the matching result type. IPAddress and PortNo are the only state and must be set before any
 * call, and every call blocks the calling thread until the reply has been read. Methods returning
 * int give back only the Result field of the parsed reply. The others return the parsed object, a
 * list or string taken from it, or nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;

namespace TelviRa {
	/// <summary>
	/// Keeps no connection between calls; each request creates its own HttpWebRequest.
	/// </summary>
	public class LorrazoHttpIF {

		public string IPAddress { get; set; }

		public int PortNo { get; set; }

		/// <summary>
		/// HTTP GET処理
		/// </summary>
		/// <param name="request">リクエスト</param>
		/// <returns>レスポンス</returns>
		private string Get(string request) {
			// 文字コードを指定する
			Encoding enc = Encoding.GetEncoding("UTF-8");

			//Requestの作成
			HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(request);
			//メソッドにGETを指定
			webReq.Method = "GET";
			//サーバーからの応答を受信するためのWebResponseを取得
			WebResponse webRes = webReq.GetResponse();
			//応答データを受信するためのStreamを取得
			Stream resStream = webRes.GetResponseStream();
			//受信したデータを処理するStreamReaderを作成
			StreamReader sr = new StreamReader(resStream, enc);
			// The whole body is read as UTF-8 text; closing the reader below also closes the
			// response stream.
			string body = sr.ReadToEnd();

			// 終了処理
			sr.Close();
			return body;
		}

		/// <summary>
		///	POST処理 
		/// </summary>
		/// <param name="request">リクエスト</param>
		/// <param name="post_data">リクエスト別のデータ</param>
		/// <returns>受信したデータ</returns>
		private string Post(string request, string post_data) {
			// 文字コードを指定する
			Encoding enc = Encoding.GetEncoding("UTF-8");

			//POST送信する文字列を作る
			byte[] postDataBytes = Encoding.UTF8.GetBytes(post_data);

			System.Net.HttpWebRequest webReq =
				(HttpWebRequest)WebRequest.Create(request);

			webReq.Method = "POST";

			// The body is form-encoded, so callers must URL-encode values themselves, as
			// AddKeyword does for the keyword text.
			webReq.ContentType = "application/x-www-form-urlencoded";

			// ContentLength is the byte count after UTF-8 encoding; it must be set before
			// GetRequestStream and must match the bytes written.
			webReq.ContentLength = postDataBytes.Length;

			Stream reqStream = webReq.GetRequestStream();

			reqStream.Write(postDataBytes, 0, postDataBytes.Length);
			// Closing the request stream completes the body before GetResponse waits for the
			// reply.
			reqStream.Close();

			WebResponse webRes = webReq.GetResponse();

			Stream resStream = webRes.GetResponseStream();

			StreamReader sr = new StreamReader(resStream, enc);
			string body = sr.ReadToEnd();

			// 終了処理
			sr.Close();
			return body;
		}

		/// <summary>
		/// State取得APIを呼びます
		/// </summary>
		public DeviceStatus GetDeviceStatus(int no_update) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/get_device_status?no_update=" + no_update);

			//戻り値を初期化
			DeviceStatus status = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(DeviceStatus));
				// There is no catch around Get or ReadObject, so network errors and unparsable
				// JSON reach the caller as exceptions; status is null only when the body itself
				// deserializes to null.
				status = (DeviceStatus)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return status;
		}

		/// <summary>
		/// メンテモードを設定します
		/// </summary>
		/// <param name="mode"></param>
		public void SetMaintenanceMode(int mode) {
			// The reply body is discarded, so a failed request is noticed only if Get throws.
			this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/set_maintenance_mode"
				+ "?mode=" + mode);
		}

		/// <summary>
		/// スキャンの開始(ダミー)
		/// </summary>
		/// <param name="type">種別</param>
		public void StartScan(int type) {
			this.Get("http://" + this.IPAddress + ":" +
				this.PortNo + "/start_scan?type=" + type);
		}

		/// <summary>
		/// スキャンの終了(ダミー)
		/// </summary>
		public void StopScan() {
			this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/stop_scan");
		}

		/// <summary>
		/// マニュアルスキャンの開始(ダミー)
		/// </summary>
		/// <param name="session_id">セッションID</param>
		/// <param name="tuner_id">チューナーID</param>
		/// <param name="type">種別</param>
		/// <param name="freq">周波数</param>
		/// <param name="tsid">tsID</param>
		public void StartManualScan(
			int session_id,
			int tuner_id,
			int type,
			int freq,
			int tsid) {
			// The five numbers go into the query in this order as decimal text: session 1, tuner
			// 0, type 2, freq 100, tsid 5 gives session_id=1&tuner_id=0&type=2&freq=100&tsid=5.
			this.Get("http://" + this.IPAddress + ":" +
				this.PortNo + "/start_manual_scan?session_id=" + session_id
				+ "&tuner_id=" + tuner_id + "&type=" + type + "&freq=" + freq + "&tsid=" + tsid);
		}

		/// <summary>
		/// マニュアルスキャンの終了(ダミー)
		/// </summary>
		public void StopManualScan() {
			this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/stop_manual_scan");
		}

		/// <summary>
		/// スキャンステータスの取得(ダミー)
		/// </summary>
		public ScanStatus GetScanStatus() {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/get_scan_status");

			//戻り値を初期化
			ScanStatus status = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(ScanStatus));
				// The parsed ScanStatus is returned whole, including its Channel list.
				status = (ScanStatus)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return status;
		}

		/// <summary>
		/// チャンネル取得
		/// </summary>
		/// <param name="type">種別</param>
		public List<ChannelRecord> GetChannels(int all , int type) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/get_channels?all=" + all + "&type=" + type);

			// Stays null when the body deserializes to null; otherwise the wrapper's Channel list
			// is returned as it was parsed.
			List<ChannelRecord> ch = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(ChannelRecordResult));
				ChannelRecordResult records = (ChannelRecordResult)deseri.ReadObject(stream);
				if (records != null) {
					ch = records.Channel;
				}
			}

			//戻り値を返します
			return ch;
		}

		/// <summary>
		/// チャンネルを更新
		/// </summary>
		/// <param name="type">種別</param>
		/// <param name="service_id">サービスID</param>
		/// <param name="remokon_no">リモコン番号</param>
		/// <param name="view">表示可否</param>
		/// <param name="keyword">キーワードヒット番号</param>
		public void UpdateChannel(int type, int service_id, int remokon_no, int view, int keyword) {
			//APIを呼び出す
			this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo
				+ "/update_channel?type=" + type + "&service_id=" + service_id
				+ "&remokon_no=" + remokon_no + "&view=" + view + "&keyword=" + keyword);
		}

		/// <summary>
		/// キーワード取得
		/// </summary>
		public List<KeywordRecord> GetKeywords() {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/get_keywords");

			// Unwrapped the same way as in GetChannels, through the Keyword list of
			// KeywordRecordResult.
			List<KeywordRecord> ch = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(KeywordRecordResult));
				KeywordRecordResult records = (KeywordRecordResult)deseri.ReadObject(stream);
				if (records != null) {
					ch = records.Keyword;
				}
			}

			//戻り値を返します
			return ch;
		}

		/// <summary>
		/// キーワード追加
		/// </summary>
		public GenericResult AddKeyword(KeywordRecord keyword) {
			//POSTデータを作成
			string postData =
				"keyword=" + HttpUtility.UrlEncode(keyword.Keyword) + "&"
				+ "priority=" + keyword.Priority + "&"
				+ "only_one=" + keyword.OnlyOne;

			//POSTリクエスト送信
			string result = Post("http://" + this.IPAddress + ":"
				+ this.PortNo + "/add_keyword", postData);

			// Only the keyword text is URL-encoded, so "news tv" is sent as keyword=news+tv;
			// Priority and OnlyOne are appended as their ToString text.
			GenericResult ret = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(result))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				ret = (GenericResult)deseri.ReadObject(stream);
			}

			// The whole GenericResult is returned, unlike the HDD methods, which return only its
			// Result.
			return ret;
		}

		/// <summary>
		/// キーワード削除
		/// </summary>
		public GenericResult RemoveKeyword(int keyword_id) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/remove_keyword?keyword_id=" + keyword_id);

			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr;
		}

		/// <summary>
		/// ローカルライブを開始
		/// </summary>
		public GenericResult StartLocalLive(int tuner_id, int type, int service_id) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/start_local_live?tuner_id=" + tuner_id
				+ "&type=" + type + "&service_id=" + service_id);

			// Unlike StartRemoteLive, this start call parses the reply and hands back the
			// GenericResult.
			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr;
		}

		/// <summary>
		/// ローカルライブを終了
		/// </summary>
		public void StopLocalLive(int tuner_id) {
			//APIを呼び出す
			this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/stop_local_live?tuner_id=" + tuner_id);
		}

		/// <summary>
		/// リモートライブを開始
		/// </summary>
		public void StartRemoteLive(int tuner_id, int type, int service_id) {
			// The reply body is ignored; only an exception from Get reports a failure.
			this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/start_remote_live?tuner_id=" + tuner_id
				+ "&type=" + type + "&service_id=" + service_id);
		}

		/// <summary>
		/// リモートライブを終了
		/// </summary>
		public void StopRemoteLive(int tuner_id) {
			this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/stop_remote_live?tuner_id=" + tuner_id);
		}

		/// <summary>
		/// 環境変数設定
		/// </summary>
		public int SetEnvValue(string key, string val) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/set_env_value?key=" + key + "&value=" + HttpUtility.UrlEncode(val));

			// key is put into the URL unencoded, so it must already be URL-safe; only val is
			// encoded, and just the reply's Result number is returned.
			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr.Result;
		}

		/// <summary>
		/// 環境変数取得
		/// </summary>
		public int GetEnvValue(string key, out string val) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/get_env_value?key=" + key);

			EnvValueResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(EnvValueResult));
				gr = (EnvValueResult)deseri.ReadObject(stream);

				// A non-negative Result fills val from the reply's Value through ToString; a
				// negative one sets val to empty, so val is assigned on both paths.
				if (gr.Result >= 0) {
					val = gr.Value.ToString();
				} else {
					val = "";
				}
			}

			//戻り値を返します
			return gr.Result;
		}

		/// <summary>
		/// Bcas番号取得
		/// </summary>
		public string GetBcasNo() {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/get_bcas_no");

			// The empty default is replaced by the parsed BcasNo once ReadObject returns, so the
			// result is whatever the reply held.
			string bcas_no = "";

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(BcasNoResult));
				BcasNoResult gr = (BcasNoResult)deseri.ReadObject(stream);

				bcas_no = gr.BcasNo;
			}

			//戻り値を返します
			return bcas_no;
		}

		/// <summary>
		/// HDD情報取得
		/// </summary>
		public HddRecordResult GetHdd() {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/get_hdd");

			// The parsed HddRecordResult is returned as a whole.
			HddRecordResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(HddRecordResult));
				gr = (HddRecordResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr;
		}
		/// <summary>
		/// HDD情報を追加する
		/// </summary>
		/// <param name="name">HDD名</param>
		/// <param name="path">HDDパス</param>
		/// <param name="auto_delete">>オートデリート</param>
		/// <returns>GenericResult</returns>
		public int AddHdd(string name, string path, int auto_delete) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/add_hdd?hdd_id="
				+ HttpUtility.UrlEncode(name)
				+ "&path=" + HttpUtility.UrlEncode(path)
				+ "&auto_delete=" + auto_delete);

			// name is sent as hdd_id, and both name and path are URL-encoded, so a path like
			// C:\rec becomes C%3a%5crec in the query.
			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr.Result;
		}

		/// <summary>
		///	HDD情報をインポートする
		/// </summary>
		/// <param name="name">HDD名</param>
		/// <param name="path">HDDパス</param>
		/// <param name="auto_delete">>オートデリート</param>
		/// <returns>GenericResult</returns>
		public int ImportHdd(string name, string path, int auto_delete) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/import_hdd?hdd_id="
				+ HttpUtility.UrlEncode(name)
				+ "&path=" + HttpUtility.UrlEncode(path)
				+ "&auto_delete=" + auto_delete);

			// The query matches AddHdd except for the import_hdd path, and the reply is reduced to
			// Result in the same way.
			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr.Result;
		}

		/// <summary>
		///	HDD情報を更新する
		/// </summary>
		/// <param name="id">登録ID</param>
		/// <param name="name">HDD名</param>
		/// <param name="auto_delete">>オートデリート</param>
		/// <returns>GenericResult</returns>
		public int UpdateHdd(int id, string name, int auto_delete) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/update_hdd?id=" + id
				+ "&hdd_id=" + HttpUtility.UrlEncode(name)
				+ "&auto_delete=" + auto_delete);

			// id picks the registered entry; name is again sent URL-encoded as hdd_id, and this
			// call has no path parameter.
			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr.Result;
		}

		/// <summary>
		///	HDD情報を削除する
		/// </summary>
		/// <param name="id">登録ID</param>
		/// <returns>GenericResult</returns>
		public int RemoveHdd(int id) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/remove_hdd?id=" + id);

			// The id is the same registered ID that UpdateHdd and SelectHdd take.
			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr.Result;
		}

		/// <summary>
		/// アクティブにするHDDを選択する
		/// </summary>
		/// <param name="id">登録ID</param>
		/// <returns>GenericResult</returns>
		public int SelectHdd(int id) {
			//APIを呼び出す
			string body = this.Get("http://" + this.IPAddress + ":"
				+ this.PortNo + "/select_hdd?id=" + id);

			// Only Result is returned, so the caller reads success or failure from that number
			// alone.
			GenericResult gr = null;

			//パースする(失敗したらデフォルトはnull)
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(body))) {
				DataContractJsonSerializer deseri
					= new DataContractJsonSerializer(typeof(GenericResult));
				gr = (GenericResult)deseri.ReadObject(stream);
			}

			//戻り値を返します
			return gr.Result;
		}
	}
}
