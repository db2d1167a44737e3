/*
 * Tests the TelviRa settings client and view models: scanning, live start and stop, manual scan,
 * channel edits, keywords, environment values, card number and recording folders go through
 * LorrazoHttpIF to a TestDevice, while the dialog models are also checked on their own. Device
 * tests mostly use the Scanned state; the scan tests start from Unscanned so that the channel list
 * fills only through a scan. Negative Results are the device's refusals, which the tests provoke
 * with IDs or keys the state lacks.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TelviRa;
using Xunit;

public class TelviRaTests
{
	/// <summary>
	/// Three services are on air here, two of type 1 and one of type 2, but there is no Channels
	/// list, so no channel is shown and live cannot start until a scan of type 1 adds TV1 and TV2.
	/// </summary>
	const string Unscanned = @"{
		'DeviceName': 'LOCAL', 'MacAddress': '00:00:00:00:00:02',
		'Services': [
			{ 'Type': 1, 'ServiceID': 1024, 'ChannelNo': '27', 'RemokonNo': 1, 'Frequency': 557143, 'ServiceName': 'TV1', 'SignalLevel': 30.5, 'SignalPower': -48 },
			{ 'Type': 1, 'ServiceID': 1032, 'ChannelNo': '26', 'RemokonNo': 2, 'Frequency': 551143, 'ServiceName': 'TV2', 'SignalLevel': 28.0, 'SignalPower': -52 },
			{ 'Type': 2, 'ServiceID': 101, 'ChannelNo': '1', 'RemokonNo': 1, 'Frequency': 1049480, 'ServiceName': 'BS1', 'SignalLevel': 12.0, 'SignalPower': -60 }
		],
		'Tuners': [ {}, {}, {} ]
	}";

	static LorrazoHttpIF Client(TestDevice device)
	{
		return new LorrazoHttpIF { IPAddress = "127.0.0.1", PortNo = device.Port };
	}

	[Fact]
	public void FirstTimeSetupScansTheChannelsOfTheBand()
	{
		using (var device = new TestDevice(Unscanned))
		{
			LorrazoHttpIF http = Client(device);
			// While unscanned the status Result is expected to be 2; it drops to 0 once the scan
			// is done and maintenance mode is left.
			Assert.Equal(2, http.GetDeviceStatus(0).Result);
			Assert.True(http.StartLocalLive(0, -1, -1).Result < 0);
			http.SetMaintenanceMode(1);

			// as ChannelScanView polls it: the list grows at its end until Result is 0
			http.StartScan(1);
			ScanStatus status;
			int polls = 0;
			// The cap of 10 polls keeps the test from looping forever if Result never reaches 0.
			do
			{
				status = http.GetScanStatus();
				polls++;
			} while (status.Result != 0 && polls < 10);
			Assert.Equal(100, status.Progress);
			// ChannelNo strings "27" and "26" become 10027 and 10026, in the order of the
			// Services; BS1 is left out because it is type 2.
			Assert.Equal(new[] { 10027, 10026 }, status.Channel.Select(c => 10000 + int.Parse(c.ChannelNo)));

			// as ChannelScanResultView shows it
			Assert.Equal(new[] { "TV1", "TV2" }, http.GetChannels(1, 1).Select(c => c.ServiceName));
			http.SetMaintenanceMode(0);
			Assert.Equal(0, http.GetDeviceStatus(0).Result);
		}
	}

	[Fact]
	public void StopScanEndsTheScanWithoutChannels()
	{
		using (var device = new TestDevice(Unscanned))
		{
			LorrazoHttpIF http = Client(device);
			http.StartScan(1);
			http.StopScan();
			Assert.Equal(0, http.GetScanStatus().Result);
			Assert.Empty(http.GetChannels(1, 1));
		}
	}

	[Fact]
	public void StatusPollShowsTheTunersStates()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			Assert.Equal(0, http.StartLocalLive(0, 1, 1024).Result);
			// A second client reads the status, so the live state is held by the device and not by
			// the client object; DoEpg comes from tuner 1's DoEpg 1 in the Scanned state.
			var tuners = Client(device).GetDeviceStatus(0).Tuner;
			Assert.Equal(new[] { 1, 0, 0 }, tuners.Select(t => t.DoLive));
			Assert.Equal(new[] { 0, 1, 0 }, tuners.Select(t => t.DoEpg));
			Assert.Equal("TV1", tuners[0].ServiceName);
		}
	}

	[Fact]
	public void AnUnreachableDeviceThrowsSoTheMenuDisconnects()
	{
		// FreePort releases the port it found, so nothing listens there and the request is
		// refused.
		var http = new LorrazoHttpIF { IPAddress = "127.0.0.1", PortNo = TestDevice.FreePort() };
		Assert.Throws<WebException>(() => http.GetDeviceStatus(0));
	}

	[Fact]
	public void WatchStartsAndStopsLocalAndRemoteLive()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			// no channel known to the menu yet (-1): the device's first shown channel
			Assert.Equal(0, http.StartLocalLive(1, -1, -1).Result);
			Assert.Equal("TV1", http.GetDeviceStatus(0).Tuner[1].ServiceName);
			// Service 999 is not in the state, so this start is refused.
			Assert.True(http.StartLocalLive(1, 1, 999).Result < 0);
			http.StopLocalLive(1);
			http.StartRemoteLive(2, 1, 1024);
			Assert.Equal(new[] { 0, 0, 1 }, http.GetDeviceStatus(0).Tuner.Select(t => t.DoLive));
			http.StopRemoteLive(2);
			Assert.Equal(0, http.GetDeviceStatus(0).Tuner[2].DoLive);
		}
	}

	[Fact]
	public void ManualScanLocksOnlyWhereAServiceIsOnAir()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			var model = new ManualScanDialogModel();
			model.SelectedType = model.Types[0];
			// Counting 6 MHz a channel from 13ch at 473.143 MHz, 27ch is 557.143 MHz, matching
			// TV1's Frequency 557143, so the device reports a lock with TV1's level 30.5.
			model.SelectedFreq = model.Freqs.First(f => f.Title.StartsWith("27ch"));
			http.StartManualScan(0, model.SelectedTuner - 1, model.SelectedType.Type, model.SelectedFreq.Frequency, 0);
			ScanStatus status = http.GetScanStatus();
			Assert.Equal(1, status.SignalLock);
			Assert.Equal(30.5, status.SignalLevel);

			// Freqs[0] is 13ch at 473.143 MHz, where no service of the state is on air, so there
			// is no lock.
			http.StartManualScan(0, 0, 1, model.Freqs[0].Frequency, 0);
			Assert.Equal(0, http.GetScanStatus().SignalLock);
			http.StopManualScan();
			Assert.Equal(0, http.GetScanStatus().Result);
		}
	}

	[Fact]
	public void ChannelListSendsOnlyTheChangedRows()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			var rows = http.GetChannels(1, 1).Select(r => new ChannelListItemModel(r)).ToList();
			Assert.Equal(2, rows.Count);
			rows[1].View = true;
			rows[1].RemokonNo = 3;
			// Only the second row differs from what the device sent (TV2 had View 0 and RemokonNo
			// 2), so only it is marked changed and sent.
			Assert.Equal(new[] { false, true }, rows.Select(r => r.IsChanged));
			foreach (ChannelListItemModel row in rows.Where(r => r.IsChanged))
			{
				http.UpdateChannel(row.Record.Type, row.Record.ServiceID, row.RemokonNo, row.View ? 1 : 0, row.Keyword ? 1 : 0);
			}
			ChannelRecord updated = http.GetChannels(1, 1)[1];
			Assert.Equal(new[] { 3, 1 }, new[] { updated.RemokonNo, updated.View });
		}
	}

	[Fact]
	public void KeywordsAreAddedAndRemoved()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			Assert.Empty(http.GetKeywords());
			// The & and the Japanese text check that the keyword comes back unchanged through the
			// request and response.
			int id = http.AddKeyword(new KeywordRecord { Keyword = "R&B ニュース", Priority = 2, OnlyOne = 1 }).Result;
			Assert.True(id > 0);
			KeywordRecord added = http.GetKeywords().Single();
			Assert.Equal(new object[] { "R&B ニュース", 2, 1 }, new object[] { added.Keyword, added.Priority, added.OnlyOne });
			Assert.Equal(0, http.RemoveKeyword(id).Result);
			// A removed ID is gone, so removing it again is refused.
			Assert.True(http.RemoveKeyword(id).Result < 0);
		}
	}

	[Fact]
	public void GuideSettingIsReadAndSaved()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			string value;
			Assert.Equal(0, http.GetEnvValue("do_epg", out value));
			Assert.Equal("0", value);
			Assert.Equal(0, http.SetEnvValue("do_epg", "1"));
			http.GetEnvValue("do_epg", out value);
			Assert.Equal("1", value);
			Assert.True(http.GetEnvValue("unknown", out value) < 0);
			Assert.Equal("", value);
			Assert.True(http.SetEnvValue("unknown", "1") < 0);
		}
	}

	[Fact]
	public void ReadsTheCardNumber()
	{
		using (var device = new TestDevice())
		{
			// The number comes straight from the BcasNo of the Scanned state.
			Assert.Equal("0000 0000 0000 0000 0001", Client(device).GetBcasNo());
		}
	}

	[Fact]
	public void RecordingFoldersAreKept()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			HddRecordResult hdd = http.GetHdd();
			Assert.Equal(1, hdd.CurrentHddId);
			Assert.Equal("HDD1", hdd.Hdd.Single().HddId);

			int added = http.AddHdd("録画 2", "D:\\rec 2", 1);
			Assert.True(added > 0);
			// Importing a folder that does not exist is refused; the temp folder exists, and its
			// ID is expected above the one AddHdd gave.
			Assert.True(http.ImportHdd("old", Path.Combine(Path.GetTempPath(), "missing-folder-x"), 0) < 0);
			int imported = http.ImportHdd("old", Path.GetTempPath(), 0);
			Assert.True(imported > added);
			Assert.Equal(0, http.UpdateHdd(added, "録画 3", 0));
			Assert.Equal(0, http.SelectHdd(added));
			// With added selected, removing HDD1 leaves "録画 3" and "old", and the current ID stays
			// on added.
			Assert.Equal(0, http.RemoveHdd(1));

			hdd = http.GetHdd();
			Assert.Equal(added, hdd.CurrentHddId);
			Assert.Equal(new[] { "録画 3", "old" }, hdd.Hdd.Select(h => h.HddId));
			Assert.Equal("D:\\rec 2", hdd.Hdd[0].Path);
			Assert.True(http.UpdateHdd(99, "x", 0) < 0);
			Assert.True(http.SelectHdd(99) < 0);
			Assert.True(http.RemoveHdd(99) < 0);
		}
	}

	[Fact]
	public async Task SearchFindsTheDeviceAndSelectIsEnabledByASelection()
	{
		using (var device = new TestDevice(TestDevice.Scanned, search: true))
		{
			var model = new DeviceSearchDialogModel();
			// The one device found must carry the Scanned name and MAC together with the loopback
			// address and the HTTP port of the TestDevice.
			await model.Search("127.0.0.1", device.SearchPort, TestDevice.FreePort(), 1000);
			DeviceModel found = model.Devices.Single();
			Assert.Equal(new object[] { "TEST", "127.0.0.1", device.Port, "00:00:00:00:00:01" },
				new object[] { found.DeviceName, found.IpAddress, found.PortNo, found.MacAddress });

			Assert.False(model.IsEnabledSelect);
			// Select is enabled only while a device is selected.
			model.SelectedDevice = found;
			Assert.True(model.IsEnabledSelect);
			model.SelectedDevice = null;
			Assert.False(model.IsEnabledSelect);
		}
	}

	[Fact]
	public void MenusAreEnabledOnlyWithADevice()
	{
		var main = new MainWindowViewModel();
		Assert.False(main.IsDetectDevice);
		main.IpAddress = "192.0.2.10";
		Assert.True(main.IsDetectDevice);
		main.IpAddress = "";
		Assert.False(main.IsDetectDevice);

		var menu = new SettingMenuDialogModel();
		// IsDetectDevice follows any non-empty address, while IsDetectLocalDevice is also true
		// only for "localhost".
		menu.IpAddress = "localhost";
		Assert.Equal(new[] { true, true }, new[] { menu.IsDetectDevice, menu.IsDetectLocalDevice });
		menu.IpAddress = "192.0.2.10";
		Assert.Equal(new[] { true, false }, new[] { menu.IsDetectDevice, menu.IsDetectLocalDevice });
		menu.IpAddress = null;
		Assert.Equal(new[] { false, false }, new[] { menu.IsDetectDevice, menu.IsDetectLocalDevice });
	}

	[Fact]
	public void ManualScanChannelTablesFollowTheBand()
	{
		var model = new ManualScanDialogModel();
		model.SelectedType = model.Types[1];
		// The band at Types[1] has 12 entries, BS-1 to BS-23, and changing the band resets
		// SelectedFreq to its first entry.
		Assert.Equal(12, model.Freqs.Count);
		Assert.Equal(new[] { "BS-1 1049.480MHz", "BS-23 1471.440MHz" }, new[] { model.Freqs[0].Title, model.Freqs[11].Title });
		Assert.Same(model.Freqs[0], model.SelectedFreq);
		model.SelectedType = model.Types[2];
		Assert.Equal(new[] { 1613000, 2053000 }, new[] { model.Freqs[0].Frequency, model.Freqs[11].Frequency });
		model.SelectedType = model.Types[0];
		Assert.Equal(new[] { "13ch 473.143MHz", "52ch 707.143MHz" }, new[] { model.Freqs[0].Title, model.Freqs[39].Title });
		model.SelectedType = null;
		Assert.Empty(model.Freqs);
		Assert.Null(model.SelectedFreq);
	}
}
