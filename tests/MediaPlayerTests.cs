using System;
using System.IO;
using System.Threading;
using NorroDex;
using Xunit;

public class MediaPlayerTests
{
	static string Recording(int bytes)
	{
		string path = Path.GetTempFileName();
		File.WriteAllBytes(path, new byte[bytes]);
		return path;
	}

	[Fact]
	public void PlaysARecordingFromItsLastPositionToItsEnd()
	{
		MediaPlayer.Initialize("");
		var player = new MediaPlayer();
		var ended = new ManualResetEventSlim();
		int frames = 0;
		player.NewAllocatorFrame += () => Interlocked.Increment(ref frames);
		player.EndOfStream += () => ended.Set();

		player.Open(IntPtr.Zero, "lorrazo://file?" + Recording(3000000), 1);
		Assert.Equal(3, player.GetTotalSec());
		Assert.Equal(1, player.GetTime());

		player.Pause();
		Thread.Sleep(300);
		Assert.Equal(1, player.GetTime());

		player.SetRate(2);
		player.Seek(2);
		Assert.True(ended.Wait(2000));
		Assert.Equal(3, player.GetTime());
		Assert.True(frames > 0);

		player.Shutdown(IntPtr.Zero);
		player.Dispose();
		MediaPlayer.Terminate();
	}

	[Fact]
	public void KeepsVolumeAndMute()
	{
		var player = new MediaPlayer();
		player.Open(IntPtr.Zero, "lorrazo://live?0");
		player.SetVolume(0.25f);
		player.SetMute(true);
		Assert.Equal(0.25f, player.GetVolume());
		Assert.True(player.GetMute());
		player.Shutdown(IntPtr.Zero);
		Assert.Equal(1f, player.GetVolume());
		player.Dispose();
	}

	[Fact]
	public void CopyProtectionCheckRefusesThisDisplay()
	{
		Assert.NotEqual(0, MediaPlayer.CheckProtect());
	}

	[Fact]
	public void PlaysALiveChannelThroughTheRemoteLiveClient()
	{
		var player = new MediaPlayer();
		player.StartRemoteLive("127.0.0.1", 7165, 1);
		player.Open(IntPtr.Zero, "lorrazo://live?1");
		Thread.Sleep(1100);
		Assert.True(player.GetTime() >= 1);
		Assert.False(player.WndProc(0x0010, IntPtr.Zero, IntPtr.Zero));
		player.StopRemoteLive();
		player.Shutdown(IntPtr.Zero);
		player.Dispose();
	}
}
