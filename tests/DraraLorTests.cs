/*
 * Checks the DraraLor client's recording calls on a TestDevice: recording 1 of the Scanned state
 * is read back field by field, its LastPos is rewritten to -1, and an ID the state lacks, such as
 * 99, must throw.
 */
using System;
using System.Threading.Tasks;
using DraraLor;
using Xunit;

public class DraraLorTests
{
	[Fact]
	public async Task LoadsARecordingAndSavesItsPosition()
	{
		using (var device = new TestDevice())
		{
			var http = new LorrazoHttpIF { IPAddress = "127.0.0.1", PortNo = device.Port };
			RecordResult record = await http.GetRecordInfo(1);
			Assert.Equal(new object[] { 0, "rec1.ts", "/rec", "Drama", 120 },
				new object[] { record.Result, record.FileName, record.FilePath, record.Title, record.LastPos });

			await http.UpdateRecordInfo(1, -1);
			Assert.Equal(-1, (await http.GetRecordInfo(1)).LastPos);
		}
	}

	[Fact]
	public async Task AnUnknownRecordingThrowsSoTheWindowCloses()
	{
		using (var device = new TestDevice())
		{
			var http = new LorrazoHttpIF { IPAddress = "127.0.0.1", PortNo = device.Port };
			await Assert.ThrowsAnyAsync<Exception>(() => http.GetRecordInfo(99));
		}
	}
}
