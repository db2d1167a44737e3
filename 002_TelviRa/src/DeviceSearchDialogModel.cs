using System.Collections.ObjectModel;
using System.ComponentModel;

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
		/// <summary>
		/// This starts empty rather than null, so bindings get a list before any setter runs.
		/// </summary>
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

				// IsEnabledSelect is true exactly when a device is selected, so clearing the
				// selection disables the select button.
				if (this.selectedDevice != null) {
					this.IsEnabledSelect = true;
				} else {
					this.IsEnabledSelect = false;
				}
			}
		}
		/// <summary>
		/// Writing this public field directly raises no change event and leaves IsEnabledSelect as
		/// it was.
		/// </summary>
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
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
			}
		}

		#endregion
	}
}
