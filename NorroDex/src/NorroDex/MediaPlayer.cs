/*
 * Wraps a native media player library behind a managed object, reaching it only through P/Invoke
 * calls into libManaged.dll and holding its objects as raw pointers. Open builds a custom
 * presenter and a player on first use and then forwards transport, volume and window-message calls
 * to that player until Shutdown releases both. The presenter receives a GCHandle to this object
 * and two static callbacks, which is how end-of-stream is routed back to the EndOfStream event. A
 * copy-protection checker is shared by all instances through a static pointer and is released by
 * Terminate; a remote live client is created and released per instance.
 */
using System;
using System.Runtime.InteropServices;

namespace NorroDex
{
	public class MediaPlayer : IDisposable
	{
		public delegate void NewAllocatorSurfaceHandler(IntPtr pSurface);
		public delegate void NewAllocatorFrameHandler();
		public delegate void EndOfStreamHandler();

		/// <summary>
		/// Created together on the first Open and released together in Shutdown; null means no
		/// player exists.
		/// </summary>
		private unsafe CPlayer* m_player;
		private unsafe EVRCustomPresenterWrapper* m_customPresenter;

		/// <summary>
		/// A normal handle to this object, allocated in the constructor. Its IntPtr is given to the
		/// native presenter as an opaque value, and OnPresenterEvent turns it back into this
		/// object.
		/// </summary>
		private GCHandle m_holder;

		private unsafe LorrazoRemoteLiveClient* m_remote_client;
		/// <summary>
		/// Static, so every instance shares one checker; CheckProtect creates it on first use and
		/// Terminate releases it.
		/// </summary>
		private unsafe static LorrazoHdcpManager* m_hdcp_manager;

		public unsafe MediaPlayer()
		{
			this.m_player = null;
			this.m_remote_client = null;
			// Allocated here so that Open can pass the handle's IntPtr to the presenter.
			this.m_holder = GCHandle.Alloc(this);
		}

		unsafe static MediaPlayer()
		{
			m_hdcp_manager = null;
		}

		private void Destroy()
		{
			m_holder.Free();
		}

		public event NewAllocatorSurfaceHandler NewAllocatorSurface;
		public event NewAllocatorFrameHandler NewAllocatorFrame;
		public event EndOfStreamHandler EndOfStream;

		public void InvokeNewAllocatorSurface(IntPtr pSurface)
		{
			// The event is read into a local before the null check, so an unsubscribe between the
			// check and the call cannot leave a null delegate to invoke.
			NewAllocatorSurfaceHandler handler = this.NewAllocatorSurface;
			if (handler != null)
			{
				handler(pSurface);
			}
		}

		public void InvokeNewAllocatorFrame()
		{
			NewAllocatorFrameHandler handler = this.NewAllocatorFrame;
			if (handler != null)
			{
				handler();
			}
		}

		public void InvokeEndOfStream()
		{
			EndOfStreamHandler handler = this.EndOfStream;
			if (handler != null)
			{
				handler();
			}
		}

		public static void Initialize(string settings)
		{
			// The text is copied into unmanaged ANSI memory, and the finally block frees it even
			// if the native call throws.
			IntPtr text = Marshal.StringToHGlobalAnsi(settings);
			try
			{
				unsafe
				{
					Module1.LorrazoInitialize((sbyte*)text);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(text);
			}
		}

		public unsafe static void Terminate()
		{
			// Releasing the checker before LorrazoTerminate and resetting the field means a
			// repeated Terminate skips the release, and a later CheckProtect creates a fresh
			// checker.
			if (m_hdcp_manager != null)
			{
				LorrazoHdcpManager_Release(m_hdcp_manager);
				m_hdcp_manager = null;
			}
			Module1.LorrazoTerminate();
		}

		/// <summary>
		/// 0 allows viewing, -2 means a duplicated display, any other value a display without
		/// copy protection.
		/// </summary>
		public unsafe static int CheckProtect()
		{
			// Created once and then reused on every later call.
			if (m_hdcp_manager == null)
			{
				m_hdcp_manager = LorrazoHdcpManager_Create();
			}
			return LorrazoHdcpManager_CheckProtect(m_hdcp_manager);
		}

		public static void DbgPrint(string message)
		{
			IntPtr text = Marshal.StringToHGlobalAnsi(message);
			try
			{
				unsafe
				{
					Module1.DebugTrace(null, 0, (sbyte*)text);
				}
			}
			finally
			{
				Marshal.FreeHGlobal(text);
			}
		}

		/// <summary>
		/// Opens the url and starts playing it at lastPos seconds; -1 plays from the start.
		/// </summary>
		public unsafe void Open(IntPtr hwnd, string url, int lastPos)
		{
			// Only the first Open creates the presenter and player. The presenter has to exist
			// first because CPlayer_Create takes it. Later calls reuse both, so a different hwnd
			// passed to them is not used to create anything.
			if (this.m_player == null)
			{
				this.m_customPresenter = EVRCustomPresenterWrapper_Create(GCHandle.ToIntPtr(this.m_holder), s_presentSurfaceCallback, s_presenterCallback);
				this.m_player = CPlayer_Create(hwnd, this.m_customPresenter);
			}
			// The url is marshalled as an ANSI string, the DllImport default for string
			// parameters.
			CPlayer_OpenURL(this.m_player, url, lastPos);
		}

		public void Open(IntPtr hwnd, string url)
		{
			// Passes -1, which plays from the start.
			this.Open(hwnd, url, -1);
		}

		public unsafe void Play()
		{
			// This and the other forwarders pass m_player unchecked, so they are meant to be
			// called only between Open and Shutdown.
			CPlayer_Play(this.m_player);
		}

		public unsafe void Pause()
		{
			CPlayer_Pause(this.m_player);
		}

		public unsafe void Seek(int sec)
		{
			CPlayer_Seek(this.m_player, sec);
		}

		public unsafe void SetRate(int rate)
		{
			CPlayer_SetRate(this.m_player, rate);
		}

		/// <summary>
		/// Position in seconds.
		/// </summary>
		public unsafe int GetTime()
		{
			return CPlayer_GetTime(this.m_player);
		}

		/// <summary>
		/// Length in seconds as the media session reports it.
		/// </summary>
		public unsafe int GetDuration()
		{
			return CPlayer_GetDuration(this.m_player);
		}

		public unsafe int GetTotalSec()
		{
			return CPlayer_GetTotalSec(this.m_player);
		}

		public unsafe void Shutdown(IntPtr hwnd)
		{
			// Returns early when there is no player, so a second Shutdown does nothing.
			if (this.m_player == null)
			{
				return;
			}
			// The player is shut down and released before its presenter, since the player was
			// created holding that presenter.
			CPlayer_Shutdown(this.m_player, hwnd);
			CPlayer_Release(this.m_player);
			this.m_player = null;
			// With both pointers reset to null, the next Open builds a new presenter and player.
			EVRCustomPresenterWrapper_Release(this.m_customPresenter);
			this.m_customPresenter = null;
		}

		/// <summary>
		/// True when the message was the player's own and it handled it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool WndProc(int msg, IntPtr wParam, IntPtr lParam)
		{
			return CPlayer_HandleEvent(this.m_player, msg, wParam, lParam);
		}

		public unsafe void StartRemoteLive(string ip, int port, int tuner_id)
		{
			// Created lazily; repeated starts reuse the same client until StopRemoteLive.
			if (this.m_remote_client == null)
			{
				this.m_remote_client = LorrazoRemoteLiveClient_Create();
			}
			LorrazoRemoteLiveClient_Start(this.m_remote_client, ip, port, tuner_id);
		}

		public unsafe void StopRemoteLive()
		{
			if (this.m_remote_client == null)
			{
				return;
			}
			// Stopped, released and reset, so the next StartRemoteLive creates a new client.
			LorrazoRemoteLiveClient_Stop(this.m_remote_client);
			LorrazoRemoteLiveClient_Release(this.m_remote_client);
			this.m_remote_client = null;
		}

		/// <summary>
		/// The presenter's end of stream, with the handle it holds; the handle leads to the player.
		/// Its frames go to Module1.PresenterWrapperPresentSurface.
		/// </summary>
		private static void OnPresenterEvent(IntPtr holder)
		{
			// The handle has to still be allocated for FromIntPtr to work. The as-cast yields null
			// rather than throwing if the target is not a MediaPlayer.
			MediaPlayer player = GCHandle.FromIntPtr(holder).Target as MediaPlayer;
			if (player != null)
			{
				player.InvokeEndOfStream();
			}
		}

		/// <summary>
		/// The signature that EVRCustomPresenterWrapper_Create expects for its end-of-stream
		/// callback.
		/// </summary>
		private delegate void PresenterCallback(IntPtr holder);

		private unsafe delegate int PresentSurfaceCallback(EVRCustomPresenterWrapper* wrapper, IDirect3DSurface9* pSurface);

		/// <summary>
		/// Kept in a static readonly field so the delegate stays reachable for the life of the type
		/// and the function pointer marshalled to native code stays valid.
		/// </summary>
		private static readonly PresenterCallback s_presenterCallback = OnPresenterEvent;

		/// <summary>
		/// Points native surface presentation straight at Module1 rather than at a method of this
		/// class; the same static field keeps it reachable.
		/// </summary>
		private static readonly unsafe PresentSurfaceCallback s_presentSurfaceCallback = Module1.PresenterWrapperPresentSurface;

		/// <summary>
		/// U1 marshals the bool as a single byte.
		/// </summary>
		public unsafe void SetMute([MarshalAs(UnmanagedType.U1)] bool value )
		{
			CPlayer_SetMute(this.m_player, value);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool GetMute()
		{
			return CPlayer_GetMute(this.m_player);
		}

		public unsafe void SetVolume(float volume)
		{
			CPlayer_SetVolume(this.m_player, volume);
		}

		public unsafe float GetVolume()
		{
			return CPlayer_GetVolume(this.m_player);
		}

		/// <summary>
		/// The handle is freed only on the Dispose() path, because while it is allocated the object
		/// cannot be finalized at all; a second Dispose finds it freed and does nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the Dispose() path passes true, so the handle is freed only there; the
			// IsAllocated check makes a repeated call harmless.
			if (disposing && this.m_holder.IsAllocated)
			{
				this.m_holder.Free();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// Dispose has already run, so the finalizer is skipped.
			GC.SuppressFinalize(this);
		}

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_GetVolume")]
		unsafe static extern float CPlayer_GetVolume(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_SetVolume")]
		unsafe static extern void CPlayer_SetVolume(CPlayer* player, float newValue);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_GetMute")]
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe static extern bool CPlayer_GetMute(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_SetMute")]
		unsafe static extern void CPlayer_SetMute(CPlayer* player,  [MarshalAs(UnmanagedType.U1)] bool isEnabled);

		/// <summary>
		/// The presenter stores the holder and both callbacks; the holder comes back as the
		/// argument of endOfStream.
		/// </summary>
		[DllImport("libManaged.dll", EntryPoint = "EVRCustomPresenterWrapper_Create")]
		unsafe static extern EVRCustomPresenterWrapper* EVRCustomPresenterWrapper_Create(IntPtr holder, PresentSurfaceCallback presentSurface, PresenterCallback endOfStream);

		[DllImport("libManaged.dll", EntryPoint = "EVRCustomPresenterWrapper_Release")]
		unsafe static extern void EVRCustomPresenterWrapper_Release(EVRCustomPresenterWrapper* presenter);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_Create")]
		unsafe static extern CPlayer* CPlayer_Create(IntPtr hwnd, EVRCustomPresenterWrapper* presenter);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_OpenURL")]
		unsafe static extern int CPlayer_OpenURL(CPlayer* player, string url, int lastPos);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_Play")]
		unsafe static extern int CPlayer_Play(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_Pause")]
		unsafe static extern int CPlayer_Pause(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_Seek")]
		unsafe static extern int CPlayer_Seek(CPlayer* player, int sec);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_SetRate")]
		unsafe static extern int CPlayer_SetRate(CPlayer* player, int rate);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_GetTime")]
		unsafe static extern int CPlayer_GetTime(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_GetDuration")]
		unsafe static extern int CPlayer_GetDuration(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_GetTotalSec")]
		unsafe static extern int CPlayer_GetTotalSec(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_HandleEvent")]
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe static extern bool CPlayer_HandleEvent(CPlayer* player, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_Shutdown")]
		unsafe static extern int CPlayer_Shutdown(CPlayer* player, IntPtr hwnd);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_Release")]
		unsafe static extern void CPlayer_Release(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "LorrazoHdcpManager_Create")]
		unsafe static extern LorrazoHdcpManager* LorrazoHdcpManager_Create();

		[DllImport("libManaged.dll", EntryPoint = "LorrazoHdcpManager_CheckProtect")]
		unsafe static extern int LorrazoHdcpManager_CheckProtect(LorrazoHdcpManager* manager);

		[DllImport("libManaged.dll", EntryPoint = "LorrazoHdcpManager_Release")]
		unsafe static extern void LorrazoHdcpManager_Release(LorrazoHdcpManager* manager);

		[DllImport("libManaged.dll", EntryPoint = "LorrazoRemoteLiveClient_Create")]
		unsafe static extern LorrazoRemoteLiveClient* LorrazoRemoteLiveClient_Create();

		/// <summary>
		/// U1 reads the native result as a single-byte bool.
		/// </summary>
		[DllImport("libManaged.dll", EntryPoint = "LorrazoRemoteLiveClient_Start")]
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe static extern bool LorrazoRemoteLiveClient_Start(LorrazoRemoteLiveClient* client, string ip, int port, int tuner_id);

		[DllImport("libManaged.dll", EntryPoint = "LorrazoRemoteLiveClient_Stop")]
		unsafe static extern void LorrazoRemoteLiveClient_Stop(LorrazoRemoteLiveClient* client);

		[DllImport("libManaged.dll", EntryPoint = "LorrazoRemoteLiveClient_Release")]
		unsafe static extern void LorrazoRemoteLiveClient_Release(LorrazoRemoteLiveClient* client);

	}

	/// <summary>
	/// These structs are empty and are used only as pointer types for native objects whose layout
	/// is never read here.
	/// </summary>
	internal struct LorrazoHdcpManager
	{
	}

	internal struct LorrazoRemoteLiveClient
	{
	}

}
