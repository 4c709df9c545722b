/*
 * Checks single rules directly: status message mapping, the CRC, complete settings, language
 * lookup and readout filtering by the last readout date. Tests that need services build a cProgram
 * and take them from its container.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;
using Dorbetia.DrasaLio.Services;
using Dorbetia.DrasaLio.UI.Core.Localization;
using static Dorbetia.DrasaLio.Models.Messages.cLoggingMessages;

namespace Dorbetia.DrasaLio.Tests
{
	/// <summary>
	/// The rules the jobs rest on.
	/// </summary>
	public class cRuleTests
	{
		[Fact]
		public void StatusMessageMatchesSingleFlagsOnly()
		{
			Assert.Equal(ST_OK, GetStatusMessage((int)eStatusField.ST_OK));
			Assert.Equal(ST_UNRECOVERABLE_ERR, GetStatusMessage((int)eStatusField.ST_UNRECOVERABLE_ERR));
			// A corrupted-CRC flag maps to the recoverable message, and a combination of two flags
			// maps to the default error.
			Assert.Equal(ST_RECOVERABLE_ERR, GetStatusMessage((int)eStatusField.ST_CRC_CORRUPTED));
			Assert.Equal(ST_DEFAULT_ERR, GetStatusMessage((int)(eStatusField.ST_WARNING_EOL | eStatusField.ST_SENSOR_ERR)));
		}

		[Fact]
		public void CrcIsTheReflectedCcittCrcInFourHexDigits()
		{
			using var loProgram = new cProgram().Start();
			var loSmartPix = loProgram.Resolve<ISmartPixConnectionService>();

			// CRC-16 with polynomial 0x1021, initial value 0xFFFF, reflected, no final XOR: the
			// published check value of "123456789" is 0x6F91.
			Assert.Equal("6F91", loSmartPix.CalculateCRCValue("123456789"));
			// Taken over the code page 1252 bytes of the text: "ä" is the one byte 0xE4.
			Assert.Equal("AEAD", loSmartPix.CalculateCRCValue("ä"));
			// An empty string gives null rather than a checksum.
			Assert.Null(loSmartPix.CalculateCRCValue(""));
		}

		[Fact]
		public void SettingsAreCompleteOnlyWithEveryValueSet()
		{
			var loSettings = new cSettings
			{
				SmartPixLocation = "a", SmartPixDataLocation = "b", UserLanguage = "en", LoggingLevel = "Information",
				UpdateInfoURL = new Uri("http://127.0.0.1/"), DNSName = "c"
			};
			Assert.True(loSettings.AllValuesSet());

			loSettings.UserLanguage = " ";
			Assert.False(loSettings.AllValuesSet());
			// AllValuesSet can be called on a null cSettings and returns false.
			Assert.False(((cSettings)null).AllValuesSet());
		}

		[Fact]
		public void LanguagesAreFoundByCodeOrCultureName()
		{
			var loLocalization = new cLocalizationService();

			Assert.Equal("de-DE", loLocalization.GetCultureForLanguage("de").LanguageName);
			Assert.Equal("Deutsch", loLocalization.GetCultureForLanguage("de-DE").DisplayName);
			// An unknown language gives null, and applying it leaves English texts in place.
			Assert.Null(loLocalization.GetCultureForLanguage("fr"));

			loLocalization.ApplyLanguage("en");
			loLocalization.ApplyLanguage("fr");
			Assert.Equal("Save", DrasaLioTranslation.UI_Save);
		}

		[Fact]
		public async Task ReadoutSkipsRecordsOlderThanTheLastOne()
		{
			using var loProgram = new cProgram();
			loProgram.Pen.PadConnected = false;
			loProgram.Start();
			// The pen data is set after start, and the readout below is started directly.
			loProgram.Pen.Data = cPenDouble.Stream("SN9", (60, 2, 0), (600, 4, 0), (3600, 6, 0), (7200, 8, 0));
			var loStorage = loProgram.Resolve<IStorageService>();
			// The stored type 2 shows as Basal in the dialog. A last readout 30 minutes ago must
			// leave out the earlier records, so only two amounts remain.
			loStorage.SaveJsonDataToLocalPC(@"{ ""LtSerialNumber"": ""SN9"", ""LoInsulintype"": 2 }", "SN9", ".enc", loProgram.SmartPix);
			loStorage.UpdateLastReadOut("SN9", DateTime.Now.AddSeconds(-1800), loProgram.SmartPix);

			var loRecords = await loProgram.Resolve<IPenConnectionService>().ReadOutPen();

			Assert.Equal(new[] { 1.0, 2.0 }, loRecords.Select(x => x.Amount));
			Assert.Equal("SN9 Basal 2 ST_OK", loProgram.Dialog.InsulinDialog);
			Assert.Equal("2/2", loProgram.Dialog.Transfer);
		}
	}
}
