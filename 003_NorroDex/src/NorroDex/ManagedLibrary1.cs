using System;
using System.Runtime.InteropServices;

namespace NorroDex
{
	public class MediaPlayer : IDisposable
	{
		public delegate void NewAllocatorSurfaceHandler(IntPtr pSurface);
		public delegate void NewAllocatorFrameHandler();
		public delegate void EndOfStreamHandler();

		private unsafe CPlayer* m_player;
		private unsafe EVRCustomPresenterWrapper* m_customPresenter;

		private GCHandle m_holder;

		private unsafe LorrazoRemoteLiveClient* m_remote_client;
		private unsafe static LorrazoHdcpManager* m_hdcp_manager;

		public unsafe MediaPlayer()
		{
			this.m_player = null;
			this.m_remote_client = null;
			// The handle roots this object until it is freed, so it stays alive while native code
			// may still call back into it. Dispose must run to release it.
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
			// Copying the delegate to a local first means an unsubscribe on another thread between
			// the null check and the call cannot leave a null to invoke.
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
		/// cannot be finalized at all.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				this.m_holder.Free();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_GetVolume")]
		unsafe static extern float CPlayer_GetVolume(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_SetVolume")]
		unsafe static extern void CPlayer_SetVolume(CPlayer* player, float newValue);

		/// <summary>
		/// U1 marshals bool as one byte, not as the default four-byte Win32 BOOL.
		/// </summary>
		[DllImport("libManaged.dll", EntryPoint = "CPlayer_GetMute")]
		[return: MarshalAs(UnmanagedType.U1)]
		unsafe static extern bool CPlayer_GetMute(CPlayer* player);

		[DllImport("libManaged.dll", EntryPoint = "CPlayer_SetMute")]
		unsafe static extern void CPlayer_SetMute(CPlayer* player,  [MarshalAs(UnmanagedType.U1)] bool isEnabled);

	}

	internal struct LorrazoHdcpManager
	{
	}

	internal struct LorrazoRemoteLiveClient
	{
	}

}
