/*
 * Exercises NorroDex's MediaPlayer through playback of a zero-filled temporary recording, volume
 * and mute, the copy-protection check and the remote live client against a loopback listener. Each
 * test gets a fresh player, which Dispose shuts down and disposes afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NorroDex;
using Xunit;

public class MediaPlayerTests : IDisposable
{
	// Shut down after each test, passed or failed: a player left playing keeps Mono from exiting.
	readonly MediaPlayer player = new MediaPlayer();

	public void Dispose()
	{
		this.player.Shutdown(IntPtr.Zero);
		this.player.Dispose();
	}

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
		var ended = new ManualResetEventSlim();
		int surfaces = 0, frames = 0;
		player.NewAllocatorSurface += surface => Interlocked.Increment(ref surfaces);
		player.NewAllocatorFrame += () => Interlocked.Increment(ref frames);
		player.EndOfStream += () => ended.Set();

		// The test expects 3,000,000 bytes to give 3 seconds in all and playback to start at the
		// passed position 1.
		player.Open(IntPtr.Zero, "lorrazo://file?" + Recording(3000000), 1);
		Assert.Equal(3, player.GetTotalSec());
		Assert.Equal(1, player.GetTime());

		player.Pause();
		Thread.Sleep(1100);
		Assert.Equal(1, player.GetTime());

		player.SetRate(2);
		player.Seek(2);
		// At rate 2 the one second left after seeking to 2 takes about half a second, well inside
		// the 2000 ms wait.
		Assert.True(ended.Wait(2000));
		Assert.Equal(3, player.GetTime());
		Assert.Equal(1, surfaces);
		Assert.True(frames > 0);

		MediaPlayer.Terminate();
	}

	[Fact]
	public void KeepsVolumeAndMute()
	{
		player.Open(IntPtr.Zero, "lorrazo://live?0");
		player.SetVolume(0.25f);
		player.SetMute(true);
		Assert.Equal(0.25f, player.GetVolume());
		Assert.True(player.GetMute());
	}

	[Fact]
	public void CopyProtectionCheckRefusesThisDisplay()
	{
		Assert.NotEqual(0, MediaPlayer.CheckProtect());
	}

	[Fact]
	public void PlaysALiveChannelThroughTheRemoteLiveClient()
	{
		var device = new TcpListener(IPAddress.Loopback, 0);
		device.Start();
		player.StartRemoteLive("127.0.0.1", ((IPEndPoint)device.LocalEndpoint).Port, 1);
		// Pending right after the call means StartRemoteLive has already connected before
		// returning.
		Assert.True(device.Pending());
		using (TcpClient live = device.AcceptTcpClient())
		{
			player.Open(IntPtr.Zero, "lorrazo://live?1");
			Thread.Sleep(1100);
			Assert.True(player.GetTime() >= 1);
			Assert.False(player.WndProc(0x0010, IntPtr.Zero, IntPtr.Zero));
			player.StopRemoteLive();
			live.ReceiveTimeout = 2000;
			// A Read that returns 0 means the player closed its end of the connection.
			Assert.Equal(0, live.GetStream().Read(new byte[1], 0, 1));
		}
		device.Stop();
	}
}
