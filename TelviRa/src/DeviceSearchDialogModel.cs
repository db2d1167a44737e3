/*
 * Backs a device search dialog. Search empties Devices, sends one UDP request and adds a
 * DeviceModel for each valid reply that arrives before the wait ends. SelectedDevice keeps
 * IsEnabledSelect in step with whether a device is chosen. Each property setter raises
 * PropertyChanged so bound controls update.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace TelviRa {
	/// <summary>
	/// デバイス診断のモデル
	/// </summary>
	public class DeviceSearchDialogModel : INotifyPropertyChanged {
		#region プロパティ
		/// <summary>
		/// デバイス
		/// </summary>
		public ObservableCollection<DeviceModel> Devices {
			get {
				return this.devices;
			}
			set {
				this.devices = value;
				this.NotifyPropertyChanged("Devices");
			}
		}
		ObservableCollection<DeviceModel> devices = new ObservableCollection<DeviceModel>();

		/// <summary>
		/// 選択されたデバイス
		/// </summary>
		public DeviceModel SelectedDevice {
			get {
				return this.selectedDevice;
			}
			set {
				this.selectedDevice = value;
				this.NotifyPropertyChanged("SelectedDevice");

				// Any non-null selection enables selecting, and setting null disables it;
				// SelectedDevice is notified before IsEnabledSelect.
				if (this.selectedDevice != null) {
					this.IsEnabledSelect = true;
				} else {
					this.IsEnabledSelect = false;
				}
			}
		}
		public DeviceModel selectedDevice;

		/// <summary>
		/// 選択ボタンのenable制御
		/// </summary>
		public bool IsEnabledSelect {
			get {
				return this.isEnabledSelect;
			}
			set {
				this.isEnabledSelect = value;
				this.NotifyPropertyChanged("IsEnabledSelect");
			}
		}
		bool isEnabledSelect;
		#endregion

		#region オブジェクトの生成と破棄
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DeviceSearchDialogModel() {
		}
		#endregion

		#region 検索
		/// <summary>
		/// デバイスを検索します: "SEARCH" goes from clientPortNo to address:serverPortNo, and each
		/// device answers "NAME&lt;TAB&gt;HTTPPORT&lt;TAB&gt;MAC" from its own address until wait ends.
		/// </summary>
		public async Task Search(string address, int serverPortNo, int clientPortNo, int wait) {
			this.Devices.Clear();
			// Binding the local port clientPortNo throws if another socket already holds it;
			// broadcast is enabled so address may be a broadcast address.
			using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, clientPortNo))) {
				udp.EnableBroadcast = true;
				byte[] request = Encoding.UTF8.GetBytes("SEARCH");
				await udp.SendAsync(request, request.Length, new IPEndPoint(IPAddress.Parse(address), serverPortNo));

				// The delay is created once, so wait bounds the whole window after the send, not
				// the gap between replies: with wait 2000, a reply arriving after about two
				// seconds is not collected.
				Task timeout = Task.Delay(wait);
				while (true) {
					Task<UdpReceiveResult> receive = udp.ReceiveAsync();
					// When the timeout wins, the pending receive is left unawaited and the client
					// is disposed as the using block ends.
					if (await Task.WhenAny(receive, timeout) != receive) {
						break;
					}
					string[] answer = Encoding.UTF8.GetString(receive.Result.Buffer).Trim().Split('\t');
					int portNo;
					// A reply with fewer than three tab-separated fields or a non-integer second
					// field is skipped; extra fields are ignored, and repeated replies are added
					// again.
					if (answer.Length < 3 || !int.TryParse(answer[1], out portNo)) {
						continue;
					}
					// The address is taken from the UDP sender rather than the reply text; Add
					// runs on the context that called Search, because the awaits here capture it.
					this.Devices.Add(new DeviceModel {
						DeviceName = answer[0],
						IpAddress = receive.Result.RemoteEndPoint.Address.ToString(),
						PortNo = portNo,
						MacAddress = answer[2]
					});
				}
			}
		}
		#endregion

		#region 通知

		/// <summary>
		/// プロパティ変更のイベントハンドラ
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// プロパティが変更されました
		/// </summary>
		/// <param name="info">変更されたプロパティ名</param>
		private void NotifyPropertyChanged(string info) {
			// With no subscribers the event is null and nothing is raised.
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
			}
		}

		#endregion
	}
}
