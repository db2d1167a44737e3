/*
 * Console example that opens the single file named on the command line in a MediaPlayer and prints
 * its length, position, volume and mute state and a protection check. It then pauses, shuts the
 * player down and terminates the library. Initialize and Terminate bracket all player use here.
 */
using System;
using System.Threading;
using NorroDex;

// Plays the file named on the command line through NorroDex's MediaPlayer and prints what it returns.
class Program
{
	static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.WriteLine("usage: NorroDexExample.exe FILE");
			return 1;
		}
		MediaPlayer.Initialize("");
		using (MediaPlayer player = new MediaPlayer())
		{
			player.EndOfStream += () => Console.WriteLine("end of stream");
			// The file path goes after the "?" as given, without escaping.
			player.Open(IntPtr.Zero, "lorrazo://file?" + args[0], -1);
			Console.WriteLine("length: " + player.GetTotalSec() + " s");
			// The sleep lets playback advance before the position is read.
			Thread.Sleep(1500);
			Console.WriteLine("position after 1.5 s: " + player.GetTime() + " s");
			player.SetVolume(0.5f);
			player.SetMute(true);
			Console.WriteLine("volume: " + player.GetVolume() + ", mute: " + player.GetMute());
			Console.WriteLine("copy-protection check: " + MediaPlayer.CheckProtect());
			player.Pause();
			Console.WriteLine("paused at: " + player.GetTime() + " s");
			player.Shutdown(IntPtr.Zero);
		}
		MediaPlayer.Terminate();
		return 0;
	}
}
