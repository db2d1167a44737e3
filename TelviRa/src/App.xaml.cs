/*
 * Sets up and tears down the WPF application process. Startup calls MediaPlayer.Initialize with a
 * fixed file path, then claims a named mutex so that only one instance runs. If another instance
 * already holds the mutex, Startup signals that instance through a named event and exits. Exit
 * disposes the tray icon, releases the mutex and calls MediaPlayer.Terminate.
 */
using System.Windows;
using System.Threading;
using NorroDex;

namespace TelviRa {
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application {

		/// <summary>
		/// ２重起動防止用ミューテックス
		/// </summary>
		private static Mutex m_mutex;

		/// <summary>
		/// タスクトレイアイコン
		/// </summary>
		private NotifyIconWrapper notifyIcon;

		/// <summary>
		/// アプリ起動時の処理
		/// </summary>
		/// <param name="sender">イベント発生元のオブジェクト</param>
		/// <param name="e">イベント発生のデータ</param>
		private void Application_Startup(object sender, StartupEventArgs e) {

			MediaPlayer.Initialize("C:\\sk_log\\MonsterTVMenu.txt");

			//---------------------------------------------
			//	２重起動防止設定
			//---------------------------------------------
			//ミューテックスを生成
			App.m_mutex = new Mutex(false, "TelviRa");

			// ミューテックスの所有権を要求
			if (App.m_mutex.WaitOne(0, false) == false) {
				// ミューテックスの解放
				App.m_mutex.Close();
				// Closing without owning the mutex and nulling the field makes Application_Exit
				// skip ReleaseMutex, which throws for a mutex this process never acquired.
				App.m_mutex = null;

				//起動しているアプリにイベントを通知
				using (EventWaitHandle ev = EventWaitHandle.OpenExisting("MonsterTvMenuEvent")) {
					// OpenExisting needs the running instance to have already created this named
					// event; Set signals it across the process boundary.
					ev.Set();
				}

				TelviRa.MainWindow.shutdown = true;

				//アプリケーションを終了
				this.Shutdown();

				// Shutdown still raises Exit, so MediaPlayer.Terminate runs for the Initialize
				// call made above even in this instance.
				return;
			}

			//---------------------------------------------
			//	パラメータ解析
			//---------------------------------------------
			if (e.Args.Length > 0) {
				// Any argument at all sets this flag, whatever its value.
				TelviRa.MainWindow.min_start = true;
			}

			//---------------------------------------------
			//	NotifyIcon初期化
			//---------------------------------------------
			notifyIcon = new NotifyIconWrapper();
		}

		/// <summary>
		/// アプリ終了時の処理
		/// </summary>
		/// <param name="sender">イベント発生元のオブジェクト</param>
		/// <param name="e">イベント発生のデータ</param>
		private void Application_Exit(object sender, ExitEventArgs e) {

			//---------------------------------------------
			//	NotifyIcon解放
			//---------------------------------------------
			if (notifyIcon != null) {
				notifyIcon.Dispose();
			}

			//---------------------------------------------
			//	２重起動防止設定解放
			//---------------------------------------------
			if (App.m_mutex != null) {
				// ミューテックスを解放
				App.m_mutex.ReleaseMutex();
				// ReleaseMutex must come before Close and on the thread that acquired the mutex;
				// Startup and Exit both run on the application's thread.
				App.m_mutex.Close();
				App.m_mutex = null;
			}

			MediaPlayer.Terminate();
		}
	}
}
