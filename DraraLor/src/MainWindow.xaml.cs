/*
 * Plays one recorded item in a window and drives playback from the view model. On load it may
 * check display protection, fetches the record info over HTTP, offers to resume, and calls
 * StartPlay, which opens the media and starts a 100 ms poll that copies the position and duration
 * into the view model. Button handlers pause, skip 15 seconds, change the speed, mute, switch to
 * full screen and pin the menu, while five dispatcher timers handle polling, protection rechecks,
 * menu auto-hide, delayed seeks and cursor hiding. On close it sends the last position, or -1 once
 * playback has finished, back to the server.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.ComponentModel;
using NorroDex;

namespace DraraLor
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : System.Windows.Window
	{
		/// <summary>
		/// Created only by StartPlay, so it stays null if the window closes before playback;
		/// Window_Closing uses that to skip saving a position.
		/// </summary>
		private DispatcherTimer dispatcherTimer;
		private DispatcherTimer hdcpTimer;
		/// <summary>
		/// Hides the menu 5 seconds after it was shown or last used, unless the menu is pinned.
		/// </summary>
		private DispatcherTimer closeTimer;
		/// <summary>
		/// One-shot 1-second delay after a skip or a slider drag; each new skip restarts it, so
		/// only the final position is sought.
		/// </summary>
		private DispatcherTimer videoTimer;
		private DispatcherTimer cursorTimer;

		/// <summary>
		/// True after end of stream or after skipping forward past the end; Play then reopens from
		/// the start, and closing saves -1.
		/// </summary>
		private bool is_Finish = false;
		private RecordResult recordResult;
		/// <summary>
		/// True while a skip target is waiting in vm.CurrentSec and the player is paused;
		/// videoTimer or Play applies it.
		/// </summary>
		private bool is_Seek = false;
		private bool is_button_click = false;

		public MainWindow()
		{
			InitializeComponent();
		}

		public MainWindowModel GetViewModel(){
			return (MainWindowModel)LayoutRoot.DataContext;
		}
		private async void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.Title = "録画再生";

			IntPtr Handle = new WindowInteropHelper(this).Handle;
			var source = HwndSource.FromHwnd(Handle);
			source.AddHook(this.WndProc);
			//Window画面モードのとき
			if(Properties.Settings.Default.PlayerMode != 112233){
				int hdcp = MediaPlayer.CheckProtect();
				// CheckProtect returns 0 when playback is allowed; -2 gets the duplicated-display
				// message, and any other non-zero value gets the unsupported-display message.
				if(hdcp!=0){
					if(hdcp==-2){
						MessageBox.Show("マルチディスプレイ環境で表示画面を複製している場合、デジタル放送のコンテンツ保護のため、視聴できません");
					}else{
						MessageBox.Show("デジタル放送のコンテンツ保護により、著作権保護をサポートしていないディスプレイ環境では、視聴できません");
					}
					Close();
					return;
				}

				hdcpTimer = new DispatcherTimer();
				hdcpTimer.Interval = new TimeSpan( 0, 0, 2 );	//timerの間隔
				hdcpTimer.Tick += new EventHandler( hdcpTimer_Tick );
				hdcpTimer.Start();
			}

			// These timers are only set up here; the menu, skip and full-screen handlers start
			// them.
			closeTimer = new DispatcherTimer(DispatcherPriority.Normal);
			closeTimer.Interval = new TimeSpan(0, 0, 0, 5); // 5秒のタイマー
			closeTimer.Tick += new EventHandler(closeTimer_Tick);

			videoTimer = new DispatcherTimer(DispatcherPriority.Normal);
			videoTimer.Interval = new TimeSpan(0, 0, 0, 1); // 1秒のタイマー
			videoTimer.Tick += new EventHandler(videoTimer_Tick);

			cursorTimer = new DispatcherTimer(DispatcherPriority.Normal);
			cursorTimer.Interval = new TimeSpan(0, 0, 0, 5); // 5秒のタイマー
			cursorTimer.Tick += new EventHandler(cursorTimer_Tick);

			try
			{
				var env = Environment.GetInstance();
				var http = new LorrazoHttpIF();
				http.IPAddress = env.IPAddress;
				http.PortNo = env.PortNo;
				// If the record info cannot be fetched, the window closes before any media is
				// opened.
				recordResult = await http.GetRecordInfo(env.RecordID);
			}
			catch {
				this.Close();
				return;
			}
			// -1 means play from the beginning; the dialog is shown only when the server returns a
			// saved position, and choosing resume passes that position on.
			int lastPos = -1;
			if(recordResult.LastPos != -1){
				//確認ダイアログ 最終視聴位置が取れてたら
				StartDialog sd = new StartDialog();
				sd.Owner = this;
				sd.GetViewModel().Title = recordResult.Title;
				bool? result = sd.ShowDialog();
				if(result.HasValue && result.Value ==true){
					lastPos = recordResult.LastPos;
				}
			}
			//再生実行
			StartPlay(lastPos);
		}

		private void hdcpTimer_Tick(Object sender, EventArgs e)
		{
			int hdcp = MediaPlayer.CheckProtect();
			if(hdcp==0)return;
			// The timer stops first so that no second tick reports the same failure while the
			// message box is open.
			hdcpTimer.Stop();
			mediaElement.StopRender();
			// Rendering stops at once, and the player shutdown is queued on the dispatcher with
			// the window handle.
			this.Dispatcher.BeginInvoke( new Action( () => {
				IntPtr Handle = new WindowInteropHelper(this).Handle;
				mediaElement.Shutdown(Handle);
			}));
			if(hdcp==-2){
				MessageBox.Show("マルチディスプレイ環境で表示画面を複製している場合、デジタル放送のコンテンツ保護のため、視聴できません");
			}else{
				MessageBox.Show("デジタル放送のコンテンツ保護により、著作権保護をサポートしていないディスプレイ環境では、視聴できません");
			}
			this.Close();
		}

		private void dispatcherTimer_Tick(Object sender, EventArgs e)
		{
	    	var vm = GetViewModel();

			int nowpos = mediaElement.GetTime();
			// Values of 0 or less are ignored, so the view model keeps its last good position and
			// duration.
			if(0<nowpos)vm.CurrentSec = nowpos;
			int duration = mediaElement.GetDuration();
			if(0<duration)vm.TotalSec = duration;
		}

		/// <summary>
		/// Every window message passes through the media element, which decides whether it is
		/// handled.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
		{
			return mediaElement.WndProc(hwnd, msg, wParam, lParam, ref handled);
		}

        private void Window_Closing(object sender, CancelEventArgs e)
        {
			if(hdcpTimer!=null) hdcpTimer.Stop();
			if(dispatcherTimer!=null) dispatcherTimer.Stop();
			if(closeTimer!=null) closeTimer.Stop();

			mediaElement.StopRender();
			// The environment is read now, and the save runs in queued work after the player shuts
			// down.
			var env = Environment.GetInstance();
			this.Dispatcher.BeginInvoke(new Action(async () => {
				IntPtr Handle = new WindowInteropHelper(this).Handle;
				mediaElement.Shutdown(Handle);
				try{
					var http = new LorrazoHttpIF();
					http.IPAddress = env.IPAddress;
					http.PortNo = env.PortNo;

					if(is_Finish){
						//終了したら-1を出力
						await http.UpdateRecordInfo(env.RecordID, -1);
					}else if(dispatcherTimer!=null){
						// StartPlay makes dispatcherTimer: a window closed before playing keeps the
						// saved position.
						//終了したらその時間を出力
						var vm = GetViewModel();
						await http.UpdateRecordInfo(env.RecordID, vm.CurrentSec);
					}
				}catch{
					this.Close();
				}
			}));
		}

		private void Command_ButtonClick(object sender, EventArgs e){
			if(menuGrid.Visibility == Visibility.Hidden){
	    		var vm = GetViewModel();
				// The volume and mute state are read from the player each time the menu opens, so
				// the view model matches the player.
				vm.CurrentVolume = mediaElement.GetVolume();
				vm.IsMute = mediaElement.GetMute();

				menuGrid.Visibility = Visibility.Visible;
				if(!vm.IsPin){
					closeTimer.Stop();
					// Stopping the old timer before replacing it keeps its pending tick from
					// hiding the new menu early.
					closeTimer = new DispatcherTimer(DispatcherPriority.Normal);
					closeTimer.Interval = new TimeSpan(0, 0, 0, 5); // 5秒のタイマー
					closeTimer.Tick += new EventHandler(closeTimer_Tick);
					closeTimer.Start();
				}else{
					closeTimer.Stop();
				}
			}else{
	    		var vm = GetViewModel();
				if(!vm.IsPin){
					menuGrid.Visibility = Visibility.Hidden;
					closeTimer.Stop();
				}
			}
		}
		private void closeTimer_Tick(Object sender, EventArgs e)
		{
			closeTimer.Stop();
			menuGrid.Visibility = Visibility.Hidden;
		}
		private void ResetCloseTimer(){
    		var vm = GetViewModel();
			//CloseTimerのリセット
			if(!vm.IsPin){
				// Stop then Start restarts the full 5-second count from now.
				closeTimer.Stop();
				closeTimer.Start();
			}
		}

		private void videoTimer_Tick(Object sender, EventArgs e)
		{
			videoTimer.Stop();

    		var vm = GetViewModel();
			//ストップさせない再生性
			if(is_Seek && vm.IsPlay){
				is_Seek = false;
				mediaElement.Seek(vm.CurrentSec);
				dispatcherTimer.Start();
			}
			//スライドバー等が閉じていたら再度タイマーを開始
			if(!vm.IsPin){
				closeTimer.Start();
			}
		}

		private void Rw_ButtonClick(object sender, EventArgs e){
    		var vm = GetViewModel();
			if(!vm.IsPlay)return;
			closeTimer.Stop();
    		videoTimer.Stop();
			// Restarting the timer on each press batches several skips: three presses at 100
			// seconds seek once to 55, one second after the last press.
			videoTimer.Start();

			//止まっていなかったら止まる
			if(!is_Seek){
				dispatcherTimer.Stop();
				mediaElement.Pause();
			}
			vm.CurrentSec = vm.CurrentSec-15;		//15秒戻る
			if(vm.CurrentSec < 0){
				vm.CurrentSec = 0;
			}
			// Stepping back clears any finished state set by a skip past the end.
			is_Finish = false;

			is_Seek = true;
		}

		private void Play_ButtonClick(object sender, EventArgs e){
			//タイマーのリセットだけはしておく
			ResetCloseTimer();

			dialogSet2.Visibility = Visibility.Hidden;

    		var vm = GetViewModel();

			// When playing, the click pauses and sets the button's IsOther to false, which clears
			// the end-of-stream image.
			if(vm.IsPlay){
				//再生してたらストップさせる
				dispatcherTimer.Stop();
				mediaElement.Pause();
				//状態切り替え
				startStop.IsOther = false;
				vm.IsPlay = false;
				return;
			}
			if(!is_Finish){
				if(is_Seek){
					is_Seek = false;
					// A pending skip target is sought, which both moves and resumes playback.
					mediaElement.Seek(vm.CurrentSec);
				}else{
					mediaElement.Play();
				}
				dispatcherTimer.Start();
			}else{
				//終了しているのでリスタート
				StartPlay(-1);
			}
			vm.IsPlay = true;
		}

		private void StartPlay(int lastPos){
			var env = Environment.GetInstance();
			var Handle = new WindowInteropHelper(this).Handle;
			if(env.IPAddress.CompareTo("127.0.0.1")==0){
				mediaElement.Open(Handle, "lorrazo://file?"+recordResult.FilePath+"\\"+recordResult.FileName, lastPos);
			}else{
				mediaElement.Open(Handle, "lorrazo://http?"+env.IPAddress+":"+env.PortNo+"/"+env.RecordID, lastPos);
			}

    		var vm = GetViewModel();
			vm.TotalSec = mediaElement.GetTotalSec();

			// The polling timer is created once and reused each time playback restarts.
			if(dispatcherTimer==null){
				dispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
				dispatcherTimer.Interval = new TimeSpan( 0, 0, 0, 0, 100);
				dispatcherTimer.Tick += new EventHandler( dispatcherTimer_Tick );
			}
			dispatcherTimer.Start();
			is_Finish = false;
		}

		private void Ff_ButtonClick(object sender, EventArgs e){
    		var vm = GetViewModel();
			if(!vm.IsPlay)return;
			closeTimer.Stop();
    		videoTimer.Stop();
			videoTimer.Start();

			//止まっていなかったら止まる
			if(!is_Seek){
				dispatcherTimer.Stop();
				mediaElement.Pause();
			}
			vm.CurrentSec = vm.CurrentSec+15;		//15秒進む
			// Example: with a total of 600 and a position of 590, the target 605 is clamped to
			// 600, and the item counts as finished.
			int totalsec = mediaElement.GetTotalSec();
			if(totalsec < vm.CurrentSec){
				vm.CurrentSec = totalsec;
				is_Finish = true;
			}
			is_Seek = true;
		}

		private void Speed_ButtonClick(object sender, EventArgs e){
    		var vm = GetViewModel();
			if(!vm.IsPlay)return;

			ResetCloseTimer();

			// IsSpeed true before the click gives rate 2 and clears the flag; false gives rate 1
			// and sets it.
			if(vm.IsSpeed){
				mediaElement.SetRate(2);
				vm.IsSpeed = false;
			}else{
				mediaElement.SetRate(1);
				vm.IsSpeed = true;
			}
		}

		private void Volume_ButtonClick(object sender, EventArgs e){
			is_button_click = true;
			ResetCloseTimer();
		}

		private void Mute_ButtonClick(object sender, EventArgs e){
			is_button_click = true;
			ResetCloseTimer();
    		var vm = GetViewModel();
			if(vm.IsMute){
				vm.IsMute = false;
			}else{
				vm.IsMute = true;
			}
			// The player always receives the flag just stored in the view model.
			mediaElement.SetMute(vm.IsMute);
		}

		private void Screen_ButtonClick(object sender, EventArgs e){
			ResetCloseTimer();

    		var vm = GetViewModel();
			if(vm.IsScreen){
				cursorTimer.Stop();
				this.Cursor = Cursors.Arrow;		//マウスカーソル表示

				vm.IsScreen = false;
				this.Topmost = false;
				this.WindowStyle = WindowStyle.SingleBorderWindow;	//タイトルバー等がある
				this.WindowState = System.Windows.WindowState.Normal;
			}else{
				// Full screen is topmost, borderless and maximized, and the cursor hides after 5
				// seconds.
				vm.IsScreen = true;
				this.Topmost = true;
				this.WindowStyle = WindowStyle.None;	//タイトルバー等がないように
				this.WindowState = System.Windows.WindowState.Maximized;

				cursorTimer.Start();
			}
		}
		private void Pin_ButtonClick(object sender, EventArgs e){
    		var vm = GetViewModel();
			if(vm.IsPin){
				vm.IsPin = false;
				// Unpinning hides the menu at once instead of waiting for the auto-hide timer.
				menuGrid.Visibility = Visibility.Hidden;
			}else{
				vm.IsPin = true;
				closeTimer.Stop();
			}
		}

		private void mediaElement_EndOfStream(object sender, EventArgs e){
			dispatcherTimer.Stop();
			mediaElement.StopRender();

			// The end-of-stream handling is queued on the dispatcher after polling and rendering
			// stop.
			this.Dispatcher.BeginInvoke( new Action( () => {
				IntPtr Handle = new WindowInteropHelper(this).Handle;
				mediaElement.Shutdown(Handle);

				var vm = GetViewModel();
				// Position ends at 0 after this pair of writes, so the slider resets while the
				// replay image is shown.
				vm.CurrentSec = vm.TotalSec;

				startStop.IsOther = true;
				vm.IsPlay = false;
				vm.CurrentSec = 0;
				is_Finish = true;
				dialogSet2.Visibility = Visibility.Visible;
			}));
		}
		private void Slider_DragStarted(object sender, DragStartedEventArgs e){
			// Polling stops so that it cannot overwrite vm.CurrentSec while the slider is dragged.
			dispatcherTimer.Stop();
			mediaElement.Pause();
			closeTimer.Stop();
		}
		private void Slider_DragCompleted(object sender, DragCompletedEventArgs e){
    		videoTimer.Stop();
			videoTimer.Start();
			// The seek is done here, so the pending flag is cleared to keep videoTimer from
			// seeking again; videoTimer then restarts menu auto-hide.
			is_Seek = false;

    		var vm = GetViewModel();
			vm.IsPlay = true;
			mediaElement.Seek(vm.CurrentSec);
			dispatcherTimer.Start();
		}

		private void Volume_DragStarted(object sender, DragStartedEventArgs e){
			closeTimer.Stop();
		}
		private void Volume_DragCompleted(object sender, DragCompletedEventArgs e){
    		var vm = GetViewModel();
			// The new volume reaches the player only when the drag ends.
			mediaElement.SetVolume(vm.CurrentVolume);
			if(!vm.IsPin){
				closeTimer.Start();
			}
		}

		private void DockPanel_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if(is_button_click){
				is_button_click = false;
			}
		}

		private void Window_MouseMove(object sender, MouseEventArgs e)
		{
    		var vm = GetViewModel();
			if(vm.IsScreen){
				this.Cursor = Cursors.Arrow;
				// Shows the cursor and makes sure the hide timer is running.
				cursorTimer.Start();
			}
		}

		private void cursorTimer_Tick(Object sender, EventArgs e)
		{
			cursorTimer.Stop();

    		var vm = GetViewModel();
			if(vm.IsScreen){
				this.Cursor = Cursors.None;
			}
		}

		private void Window_KeyUp(object sender, KeyEventArgs e){
    		var vm = GetViewModel();
			// Escape leaves full screen in the same way as the screen button; other keys and
			// windowed mode are ignored.
			if(vm.IsScreen && e.Key == Key.Escape){
				cursorTimer.Stop();
				this.Cursor = Cursors.Arrow;		//マウスカーソル表示

				vm.IsScreen = false;
				this.Topmost = false;
				this.WindowStyle = WindowStyle.SingleBorderWindow;	//タイトルバー等がある
				this.WindowState = System.Windows.WindowState.Normal;
			}
		}
	}
}
