/*
 * Drives the CalreNo LorrazoHttpIF client against a TestDevice holding the default Scanned state,
 * each test starting its own device on a free loopback port and stopping it when the using block
 * ends. The expected values trace back to that state: three tuners, two services with events 7 and
 * 8, and a channel list where only TV1 is shown.
 */
using System.Linq;
using System.Threading.Tasks;
using CalreNo;
using Xunit;

public class CalreNoTests
{
	static LorrazoHttpIF Client(TestDevice device)
	{
		return new LorrazoHttpIF { IPAddress = "127.0.0.1", PortNo = device.Port };
	}

	[Fact]
	public async Task ReadsTheTunersForTheTitle()
	{
		using (var device = new TestDevice())
		{
			var tuners = await Client(device).GetDeviceStatus();
			Assert.Equal(3, tuners.Count);
			// Tuner 0 is on service 1024, named TV1 with the title News, so the joined text is
			// "TV1 News".
			Assert.Equal("TV1 News", tuners[0].ServiceName + " " + tuners[0].Title);
		}
	}

	[Fact]
	public async Task ReadsTheShownChannelsAndTheProgrammesOnAir()
	{
		using (var device = new TestDevice())
		{
			// Only TV1 is expected because the TV2 row of the channel list has View 0.
			Assert.Equal(new[] { "TV1" }, (await Client(device).GetChannels(1)).Select(c => c.ServiceName));
			Assert.Equal(new[] { 7, 8 }, (await Client(device).GetCurrEvents(1)).Select(e => e.EventID));
		}
	}

	[Fact]
	public async Task ReadsAProgrammeAndNullForOneNotOnAir()
	{
		using (var device = new TestDevice())
		{
			EventRecord record = await Client(device).GetEventInfo(1, 1032, 8);
			Assert.Equal("Part 2", record.Detail);
			Assert.Null(await Client(device).GetEventInfo(1, 1032, 9));
		}
	}

	[Fact]
	public async Task ChangesChannelByServiceIdOrRemoteNumberAndFailsOnAnUnknownOne()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			Assert.True(await http.ChangeChannel(2, 1, 1032, 0));
			Assert.Equal(1032, (await http.GetDeviceStatus())[2].ServiceID);
			// Service ID -1 leaves the choice to remote number 1, which belongs to service 1024;
			// remote number 9 belongs to no service, so that call returns false.
			Assert.True(await http.ChangeChannel(2, 1, -1, 1));
			Assert.Equal(1024, (await http.GetDeviceStatus())[2].ServiceID);
			Assert.False(await http.ChangeChannel(2, 1, -1, 9));
		}
	}

	[Fact]
	public async Task StartsAndStopsARecording()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			await http.StartRecord(0, 1);
			Assert.Equal(1, (await http.GetDeviceStatus())[0].DoRecord);
			await http.StopRecord(0);
			Assert.Equal(0, (await http.GetDeviceStatus())[0].DoRecord);
		}
	}

	[Fact]
	public async Task SwitchesAudioAndBitRateOfAKnownTunerOnly()
	{
		using (var device = new TestDevice())
		{
			LorrazoHttpIF http = Client(device);
			Assert.Equal(0, (await http.SwitchAudio(1, 1)).Result);
			Assert.Equal(0, (await http.SetBitrate(1, 2)).Result);
			// Tuner 5 is past the three tuners of the state, so both calls are expected to give a
			// negative Result.
			Assert.True((await http.SwitchAudio(5, 1)).Result < 0);
			Assert.True((await http.SetBitrate(5, 2)).Result < 0);
		}
	}
}
