/*
 * Runs the DeviceStub Device in the test process: the constructor writes a state text to a
 * temporary file, loads it into a Device and starts it on a free loopback port, plus a search port
 * when asked; Dispose stops it. Tests pass Scanned or their own state and point clients at Port.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using DeviceStub;

/// <summary>
/// The device stand-in, started in-process on a free loopback port with the state given.
/// </summary>
public sealed class TestDevice : IDisposable
{
	/// <summary>
	/// The default state: two type-1 services with events 7 and 8, only TV1 shown, three tuners of
	/// which the third is empty, one recording and one recording folder.
	/// </summary>
	public const string Scanned = @"{
		'DeviceName': 'TEST', 'MacAddress': '00:00:00:00:00:01', 'BcasNo': '0000 0000 0000 0000 0001',
		'Services': [
			{ 'Type': 1, 'ServiceID': 1024, 'ChannelNo': '27', 'RemokonNo': 1, 'Frequency': 557143, 'ServiceName': 'TV1', 'SignalLevel': 30.5, 'SignalPower': -48, 'EventID': 7, 'Title': 'News', 'Detail': 'Today' },
			{ 'Type': 1, 'ServiceID': 1032, 'ChannelNo': '26', 'RemokonNo': 2, 'Frequency': 551143, 'ServiceName': 'TV2', 'SignalLevel': 28.0, 'SignalPower': -52, 'EventID': 8, 'Title': 'Drama', 'Detail': 'Part 2' }
		],
		'Channels': [
			{ 'Type': 1, 'ServiceID': 1024, 'ChannelNo': '27', 'ServiceName': 'TV1', 'RemokonNo': 1, 'View': 1, 'Keyword': 0, 'MaxSignalLevel': 30.5 },
			{ 'Type': 1, 'ServiceID': 1032, 'ChannelNo': '26', 'ServiceName': 'TV2', 'RemokonNo': 2, 'View': 0, 'Keyword': 0, 'MaxSignalLevel': 28.0 }
		],
		'Tuners': [ { 'Type': 1, 'ServiceID': 1024 }, { 'Type': 1, 'ServiceID': 1032, 'DoEpg': 1 }, {} ],
		'Recordings': [ { 'Id': 1, 'FileName': 'rec1.ts', 'FilePath': '/rec', 'Title': 'Drama', 'LastPos': 120 } ],
		'Hdds': [ { 'Id': 1, 'HddId': 'HDD1', 'Path': '/rec', 'AutoDelete': 0 } ], 'CurrentHddId': 1,
		'Env': { 'do_epg': '0' },
		'Keywords': []
	}";

	public readonly int Port;
	public readonly int SearchPort;
	private readonly Device device;

	public TestDevice(string state = Scanned, bool search = false)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, state);
		this.device = new Device(file);
		this.Port = FreePort();
		// SearchPort stays 0 when search is off, and Start is given that 0.
		this.SearchPort = search ? FreePort() : 0;
		this.device.Start(this.Port, this.SearchPort);
	}

	public static int FreePort()
	{
		// Binding port 0 lets the system pick a free port, which is read and released at once so
		// the Device, or a test needing a closed port, can use it.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public void Dispose()
	{
		this.device.Stop();
	}
}
