/*
 * Reads the dose log from a pen through IDrasaLioService and parses its bytes into header values
 * and dose records. It then asks the user for the insulin type through IDialogService, stores the
 * header as JSON and publishes a transfer message. ReadOutPen drives the whole path: it fetches
 * the bytes and calls FormateData. FormateData fills the shared fields (serial number, counters,
 * newest time, status, record list), which ReadOutPen then reads. The public properties return
 * what the latest readout left in those fields, so they have meaning only after ReadOutPen has
 * run. Records are expected newest first, and parsing stops at the first record older than the
 * stored last readout.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;


using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.Models.Messages;

using Newtonsoft.Json;
using MvvmCross.Plugin.Messenger;

using Dorbetia.DrasaLio.Services;

namespace Dorbetia.DrasaLio.Services.Implementation
{
	/// <summary>
	/// Service that contains the functionality to connect to the pen and retrieve the data
	/// </summary>
	public class cPenConnectionService : IPenConnectionService
	{
		/// <summary>
		/// Set to true when the user cancels the insulin-type dialog and to false when they
		/// confirm; ReadOutPen leaves it unchanged when it returns earlier.
		/// </summary>
		public Boolean CanceldTransferring { get; set; }

		private cPenData moPenData;

		private IStorageService moStorageService;
		private ILoggingService moLoggingService;
		private IDrasaLioService moDrasaLioService;
		private ISettingsService moSettingsService;
		private IDialogService moDialogService;

		private String mtPenSerialNumber = null;
		private String mtModel;
		private String mtFirmware;

		private int miLen;
		private int miPos;
		private int miAmountDatasets;
		private int miAmountOfReadOutDataPackets;
		private int miAmountInvalidDataPackets;
		private const int MAX_INJECTION_AMOUNT = 99;

		public const String PENDATA_FILETYPE = ".enc";

		private String mtRecordLine;
		private Double mdSeconds;
		private DateTime mdtTS;
		private DateTime mdtNewestReadoutDateTime;
		private Double mdAmount;
		private int mlStatus;

		/// <summary>
		/// Set to the dataset count from the header, not to the number of records kept.
		/// </summary>
		private int miLastReadOutIndex = 0;
		/// <summary>
		/// Stored last readout time for this serial number plus three seconds; parsing stops at the
		/// first record older than this.
		/// </summary>
		private DateTime mdtLastReadOutDateTime;

		/// <summary>
		/// One accepted dose entry. Only DtTS and Amount are exposed; the other fields take part
		/// only in equality, which compares all seven fields.
		/// </summary>
		public struct RecordData : IEquatable<RecordData>
		{
			/// <summary>
			/// Position of the record in the pen's list, counted from zero over all records, valid
			/// or not.
			/// </summary>
			private Int32 liRecordIndex;
			private Double llRTC;
			/// <summary>
			/// llRTC minus this value is the record's age in seconds, which is kept in ldSeconds.
			/// </summary>
			private Double llRelTS;
			private Double ldSeconds;
			private DateTime ldtTS;

			public DateTime DtTS
			{
				get
				{
					return ldtTS;
				}
				set
				{
					ldtTS = value;
				}
			}

			private Double ldAmount;

			public Double Amount
			{
				get
				{
					return ldAmount;
				}
				set
				{
					ldAmount = value;
				}
			}

			private Int64 llStatus;

			public RecordData(Int32 piRecordIndex, Double plRTC, Double plRelTS, Double pdSeconds, DateTime pdtTS, Double pdAmount, Int64 plStatus)
			{
				liRecordIndex = piRecordIndex;
				llRTC = plRTC;
				llRelTS = plRelTS;
				ldSeconds = pdSeconds;
				ldtTS = pdtTS;
				ldAmount = pdAmount;
				llStatus = plStatus;
			}


			public override bool Equals(Object obj)
			{
				try
				{
					// An object that is not a RecordData fails this unboxing cast, and the method
					// returns false.
					RecordData item = (RecordData)obj;

					return
						(

							liRecordIndex == item.liRecordIndex &&
							llRTC == item.llRTC &&
							llRelTS == item.llRelTS &&
							ldSeconds == item.ldSeconds &&
							ldtTS == item.ldtTS &&
							ldAmount == item.ldAmount &&
							llStatus == item.llStatus
						);
				}
				catch (InvalidCastException)
				{
					return false;
				}
			}

            public bool Equals(RecordData other)
            {
				return
                    (

                        liRecordIndex == other.liRecordIndex &&
                        llRTC == other.llRTC &&
                        llRelTS == other.llRelTS &&
                        ldSeconds == other.ldSeconds &&
                        ldtTS == other.ldtTS &&
                        ldAmount == other.ldAmount &&
                        llStatus == other.llStatus
                    );
            }

            public static bool operator ==(RecordData left, RecordData right)
			{
				return left.Equals(right);
			}

			public static bool operator !=(RecordData left, RecordData right)
			{
				return !(left == right);
			}
		}

		/// <summary>
		/// Static and reassigned on every FormateData call; this code page 1252 encoding is what
		/// Asc converts with.
		/// </summary>
		private static Encoding moFileIoEncoding;
		private List<RecordData> moRecordDatas;

		/// <summary>
		/// Messenger plugin to send the information to a subscriber
		/// </summary>
		private IMvxMessenger moMvxMessenger;

		private const String MESSAGE_ERROR = "String Error";

		private cLoggingMessages.eStatusField mePenErrorMessage = cLoggingMessages.eStatusField.ST_OK;
        private eInsulinUsageType meInsulintype;

        /// <summary>
        /// Constructor with the needed services
        /// </summary>
        public cPenConnectionService
			(
				IStorageService poStorageService,
				ILoggingService poLoggingService,
				IDrasaLioService poDrasaLioService,
				IMvxMessenger poMvxMessenger,
				ISettingsService poSettingsService,
				IDialogService poDialogService
			)
		{
			moStorageService = poStorageService;
			moLoggingService = poLoggingService;
			moDrasaLioService = poDrasaLioService;
			moMvxMessenger = poMvxMessenger;
			moSettingsService = poSettingsService;
			moDialogService = poDialogService;
		}

		/// <summary>
		/// formates the incomming data from the dll
		/// </summary>
		private cPenData FormateData
			(
				byte[] pbyDrasaLioInputData
			)
		{
			// Registering the code pages provider makes code page 1252 available to
			// Encoding.GetEncoding on .NET Core and later.
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

			moFileIoEncoding = Encoding.GetEncoding(1252);

			// The bytes are converted from 1252 to UTF-8 and decoded, so each input byte becomes
			// one character, which Asc can turn back into its byte value.
			String ltDrasaLioData = Encoding.UTF8.GetString
				(
					Encoding.Convert
						(
							moFileIoEncoding,
							Encoding.UTF8,
							pbyDrasaLioInputData
						)
				);

			moRecordDatas = new List<RecordData>();

			miPos = 0;
			// The header starts with a length byte followed by that many characters of serial
			// number; model and firmware follow later in the same form.
			miLen = Asc(ltDrasaLioData.Substring(miPos, 1), moFileIoEncoding);
			mtPenSerialNumber = ltDrasaLioData.Substring(miPos + 1, miLen);
			mtPenSerialNumber = mtPenSerialNumber.Trim();
			moLoggingService.LogInfo($"{cLoggingMessages.LOGMSG_READOUT_PEN_DATA}{mtPenSerialNumber}");
			miPos += miLen + 1;

			// This length-prefixed field is skipped without being read.
			miLen = Asc(ltDrasaLioData.Substring(miPos, 1), moFileIoEncoding);
			miPos += miLen + 1;

			miLen = Asc(ltDrasaLioData.Substring(miPos, 1), moFileIoEncoding);
			mtModel = ltDrasaLioData.Substring(miPos + 1, miLen);
			miPos += miLen + 1;

			miLen = Asc(ltDrasaLioData.Substring(miPos, 1), moFileIoEncoding);
			mtFirmware = ltDrasaLioData.Substring(miPos + 1, miLen);

			moLoggingService.LogInfo($"Model: {mtModel}Firmware: {mtFirmware}");
			// Two more bytes after the firmware text are skipped.
			miPos += miLen + 1 + 2;

			// The byte at miPos is skipped, and the next three form a big-endian count; for
			// example, bytes 0x00, 0x01, 0x02 give 258 records. Because of the skipped byte, miPos
			// then moves on 4 to the first record.
			miAmountDatasets =
				Asc(ltDrasaLioData.Substring(miPos + 1, 1), moFileIoEncoding) * 65536 +
				Asc(ltDrasaLioData.Substring(miPos + 2, 1), moFileIoEncoding) * 256 +
				Asc(ltDrasaLioData.Substring(miPos + 3, 1), moFileIoEncoding);

			moLoggingService.LogInfo($"{cLoggingMessages.LOGMSG_TOTAL_DATA_ON_PEN}{miAmountDatasets.ToString()}");
			miPos += 4;

			// With an empty serial number, the lower bound keeps its value from the previous call,
			// or DateTime.MinValue on the first call.
			if (mtPenSerialNumber.Length > 0)
            {
                mdtLastReadOutDateTime = moStorageService.GetLastReadoutDateForSerialNumber(
					mtPenSerialNumber,
					moSettingsService.GetSettingsFromStorage().SmartPixLocation);

				// The added three seconds also exclude records up to three seconds after the
				// stored time.
				mdtLastReadOutDateTime = mdtLastReadOutDateTime.AddSeconds(3.0);
			}

			miAmountOfReadOutDataPackets = 0;
			miAmountInvalidDataPackets = 0;
			mePenErrorMessage = cLoggingMessages.eStatusField.ST_OK;
			mdtNewestReadoutDateTime = DateTime.MinValue;

			for (int liCount = 0; liCount < miAmountDatasets; liCount++)
			{
				// Each record is 13 bytes: bytes 0-3 and 4-7 are two big-endian 32-bit counters,
				// byte 8 is the amount in half units, bytes 9-10 are not read, and bytes 11-12
				// hold a 16-bit status. A stream shorter than the header's count makes Substring
				// throw ArgumentOutOfRangeException.
				mtRecordLine = ltDrasaLioData.Substring(miPos, 13);

				long llRTC = 0;
				long llRelTS = 0;

				llRTC =
					Asc(mtRecordLine.Substring(0, 1), moFileIoEncoding) * 16777216L +
					Asc(mtRecordLine.Substring(1, 1), moFileIoEncoding) * 65536L +
					Asc(mtRecordLine.Substring(2, 1), moFileIoEncoding) * 256L +
					Asc(mtRecordLine.Substring(3, 1), moFileIoEncoding);

				llRelTS =
					Asc(mtRecordLine.Substring(4, 1), moFileIoEncoding) * 16777216L +
					Asc(mtRecordLine.Substring(5, 1), moFileIoEncoding) * 65536L +
					Asc(mtRecordLine.Substring(6, 1), moFileIoEncoding) * 256L +
					Asc(mtRecordLine.Substring(7, 1), moFileIoEncoding);

				// A record with either counter at zero has no time and counts as invalid, but
				// parsing goes on.
				if (llRTC > 0 && llRelTS > 0)
				{
					// The difference is the record's age in seconds at readout; with RTC 1000 and
					// RelTS 400, the dose is dated 600 seconds before DateTime.Now.
					mdSeconds = llRTC - llRelTS;

					mdtTS = DateTime.Now;
					mdtTS = mdtTS.AddSeconds(-mdSeconds);

					// The record that causes the break is counted neither as read nor as invalid.
					if (mdtTS.CompareTo(mdtLastReadOutDateTime) < 0)
					{
						//IF times of the entries are older then the last readout, ignore them
						break;
					}

					// Records come newest first, so the first dated record of this readout gives
					// the newest time, even when undated records stand before it.
					if (mdtNewestReadoutDateTime == DateTime.MinValue)
					{
						mdtNewestReadoutDateTime = mdtTS;
					}

					// The amount byte holds half units, so 7 gives 3.5, and 200 gives 100, which
					// exceeds MAX_INJECTION_AMOUNT.
					mdAmount = Asc(mtRecordLine.Substring(8, 1), moFileIoEncoding) / 2f;
					mlStatus = Asc(mtRecordLine.Substring(11, 1), moFileIoEncoding) * 256
						+ Asc(mtRecordLine.Substring(12, 1), moFileIoEncoding);

					// A record with a too large amount or any nonzero status is logged and counted
					// as invalid instead of being kept.
					if (mdAmount > MAX_INJECTION_AMOUNT || mlStatus > 0)
					{
						//Amount > 99IE = ERROR !!

						if (mdAmount > MAX_INJECTION_AMOUNT && mlStatus == 0)
						{
							moLoggingService.LogError(cLoggingMessages.ST_BIG_DOSE);
						}
						else
						{
							string ltMsg = cLoggingMessages.GetStatusMessage(mlStatus);

							moLoggingService.LogError(ltMsg);

							if (ltMsg.Equals(cLoggingMessages.ST_EXP_END_OF_LIFE) ||
								ltMsg.Equals(cLoggingMessages.ST_UNRECOVERABLE_ERR) ||
								ltMsg.Equals(cLoggingMessages.ST_DOSE_IN_PROGRESS))
							{
								// Only these three statuses are passed on to the dialog, as the
								// status value cast to the enum; when several occur, the last one
								// found wins.
								mePenErrorMessage = (cLoggingMessages.eStatusField)mlStatus;
							}
						}

						miAmountInvalidDataPackets++;
					}
					else
					{
						moRecordDatas.Add(
							new RecordData(liCount, llRTC, llRelTS, mdSeconds, mdtTS, mdAmount, mlStatus));
					}
				}
				else
				{
					miAmountInvalidDataPackets++;
				}

				// Counts every record examined before the loop ended, valid or not.
				miAmountOfReadOutDataPackets++;
				miPos += 13;
			}

			moLoggingService.LogInfo($"{cLoggingMessages.LOGMSG_RETRIEVED_TOTAL_DATA}{miAmountOfReadOutDataPackets.ToString()}");
			moLoggingService.LogInfo($"{cLoggingMessages.LOGMSG_RETRIEVED_INVALID_DATA}{miAmountInvalidDataPackets.ToString()}");
			moLoggingService.LogInfo($"{cLoggingMessages.LOGMSG_RETRIEVED_VALID_DATA}{(miAmountOfReadOutDataPackets - miAmountInvalidDataPackets).ToString()}");

			miLastReadOutIndex = miAmountDatasets;

			// The returned object takes the header count as its last index and the newest dated
			// record's time as its timestamp, or DateTime.MinValue when no record was dated.
			return new cPenData(mtModel, mtFirmware, mtPenSerialNumber, miAmountDatasets, mdtNewestReadoutDateTime);
		}

		/// <summary>
		/// function to return the ascii Value from a given character
		/// </summary>
		private static int Asc
			(
				Char pcCharToConvert,
				Encoding poFileIoEncoding
			)
		{
			// Returns the character's byte value in poFileIoEncoding. Characters below 128 map to
			// themselves; with a single-byte encoding such as 1252, other characters go through
			// GetBytes and give 128 to 255. With a multibyte encoding, a two-byte result is read
			// big-endian as a signed Int16.
			Int32 liAskey = Convert.ToInt32(pcCharToConvert);

			// ASCII
			if (liAskey < 128)
			{
				return liAskey;
			}

			// non-ASCII
			Char[] lcChar = { pcCharToConvert };
			byte[] lbyBytes;

			if (poFileIoEncoding.IsSingleByte)
			{
				// Single-byte encoding
				byte[] lbyArray1 = new byte[1];
				poFileIoEncoding.GetBytes(lcChar, 0, 1, lbyArray1, 0);
				return lbyArray1[0];
			}

			// Assume 2-bytes
			lbyBytes = new byte[2];
			// GetBytes returns how many bytes it wrote, so a one-byte result is returned as it is.
			var llByte = poFileIoEncoding.GetBytes(lcChar, 0, 1, lbyBytes, 0);
			// char could be encoded in 1 or 2 bytes
			if (llByte == 1)
			{
				// 1-byte encoding
				return lbyBytes[0];
			}

			// 2-byte encoding
			if (BitConverter.IsLittleEndian)
			{
				// swap bytes for bitConverter
				var byt = lbyBytes[0];
				lbyBytes[0] = lbyBytes[1];
				lbyBytes[1] = byt;
			}
			return BitConverter.ToInt16(lbyBytes, 0);
		}

		/// <summary>
		/// Conversion ascii to integer (only 1. characters interpreted)
		/// </summary>
		/// <returns>The asc.</returns>
		/// <param name="ptStringToConvert">Pt string to convert.</param>
		/// <param name="poFileIoEncoding">Po file io encoding.</param>
		public static int Asc
			(
				String ptStringToConvert,
				Encoding poFileIoEncoding
			)
		{
			// Null or empty input, or a null encoding, throws ArgumentException with
			// MESSAGE_ERROR; otherwise only the first character is converted.
			if
				(
					ptStringToConvert == null ||
					ptStringToConvert.Length == 0 ||
					poFileIoEncoding == null
				)
			{
				throw new ArgumentException(MESSAGE_ERROR);
			}

			// only for first Char
			return Asc(ptStringToConvert[0], poFileIoEncoding);
		}

		/// <summary>
		/// function to get the data from the connected Pen
		/// </summary>
		public async Task<List<RecordData>> ReadOutPen()
		{
			moRecordDatas = new List<RecordData>();

			byte[] lbyDrasaLioDataArray;
			try
			{
				// Only DllNotFoundException is handled here; other exceptions from the read reach
				// the caller.
				lbyDrasaLioDataArray = moDrasaLioService.GetDataStreamFromPen();
			}
			catch (DllNotFoundException dllEx)
            {
                moLoggingService.LogException("Exception in native DLL before readout", dllEx);

                return null;
			}

			// GetDataStreamFromPen gives null when the native read fails, so both null and empty
			// mean no data.
			if (lbyDrasaLioDataArray == null || lbyDrasaLioDataArray.Length == 0)
			{
				moLoggingService.LogInfo("No data received from Pen");
				return null;
			}

			moPenData = FormateData(lbyDrasaLioDataArray);
			mtPenSerialNumber = PenSerialNumber;

            if (moPenData != null && mtPenSerialNumber != null)
            {
                meInsulintype = cInsulinUsageTypeExtension.AsInsulinTypeEnum(moStorageService.GetLastInsulintype(mtPenSerialNumber, moSettingsService.GetSettingsFromStorage().SmartPixLocation));
                // The dialog receives the count of accepted records and any stored pen error, and
                // returns whether to go on together with the chosen insulin type.
                var loResult = await moDialogService.GetInsulinTypeUsage(mtPenSerialNumber, meInsulintype, moRecordDatas.Count, mePenErrorMessage).ConfigureAwait(false);

				// The chosen type is stored on the pen data before the cancel check.
				moPenData.LoInsulintype = loResult.Item2;
				if (!loResult.Item1)
				{
					CanceldTransferring = true;
					// On cancel, nothing is saved and no message is sent.
					return null;
				}
				CanceldTransferring = false;

				if (moRecordDatas.Count == 0)
				{
					// With no accepted records, the timestamp becomes now when the last parsed
					// status was zero; otherwise it is set to the stored last readout time.
					moPenData.LdtLastReadOutTimestamp =
						(mlStatus == 0) ? DateTime.Now
						: moStorageService.GetLastReadoutDateForSerialNumber(
							mtPenSerialNumber,
							moSettingsService.GetSettingsFromStorage().SmartPixLocation);
				}


				// The JSON holds the cPenData header only; the dose records are only returned.
				String ltJsonPenData = JsonConvert.SerializeObject(moPenData);

				moStorageService.SaveJsonDataToLocalPC(
					ltJsonPenData,
					mtPenSerialNumber,
					PENDATA_FILETYPE,
					moSettingsService.GetSettingsFromStorage().SmartPixLocation);

				// The message carries the number of records examined and the valid count, which is
				// the examined count minus the invalid count.
				if (moRecordDatas.Count > 0)
				{
					// Send info message
					cTransferCompleteMessage loMessage = new cTransferCompleteMessage(this,
						miAmountOfReadOutDataPackets,
						(miAmountOfReadOutDataPackets - miAmountInvalidDataPackets));

					moMvxMessenger.Publish(loMessage);
				}
			}

			// Returns the accepted records, which may be an empty list.
			return moRecordDatas;
		}



        public eInsulinUsageType LoInsulintype { get => meInsulintype; set => meInsulintype = value; }

        // Interface functions to get LastReadoutIndex and PenDataObject
        public int LastReadoutIndex
		{
			get
			{
				return miLastReadOutIndex;
			}
		}

		public cPenData PenDataObject
        {
            get
            {
                return moPenData;
            }
        }

		/// <summary>
		/// DateTime.MinValue when the latest readout had no dated record.
		/// </summary>
		public DateTime LastReadoutDateTime
		{
			get
			{
				return mdtNewestReadoutDateTime;
			}
		}

		public String PenSerialNumber
		{
			get
			{
				return mtPenSerialNumber;
			}
		}

		/// <summary>
		/// function to return if a pen is connected to the pad
		/// </summary>
		public bool GetPenConnectionState()
		{
			// True only when both the NFC pad and the pen report 1 from the native library.
			return moDrasaLioService.GetPenConnectionState();
		}

		public bool GetNFCPadConnectionState()
			=> moDrasaLioService.GetNFCPadConnectionState();

		/// <summary>
		/// Includes invalid records, so it can exceed the number of records ReadOutPen returns.
		/// </summary>
		public int RecordAmount
		{
			get
			{
				return miAmountOfReadOutDataPackets;
			}
		}
	}
}
