/*
 * Turns a license key string into a LicenseKeyModel: each key character is taken as a byte, the
 * first is an ASCII digit giving the format, and each later logical byte is rebuilt from a pair of
 * characters. Decode picks the field sequence for format 0–1 or 2 and drives the nested reader
 * through chained calls that each pass one field out and return the same reader. The reader keeps
 * a running count of byte reads whose parity changes how each byte is decoded, so the calls must
 * happen in exactly the order Decode makes them. Format 2 keys also carry a checksum checked last;
 * TryDecode turns every failure into false.
 */
using Obverel.Domain.Licensing.Common.LicenseKeyModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// ReSharper disable once CheckNamespace
namespace Obverel.Domain.LicenseKey.Reader;

using Encoding = System.Text.Encoding;

/// <summary>
/// <para>Provides methods for decoding Obverel license key blobs to model structure.</para>
/// </summary>
public class LicenseKeyReader
{
	/// <summary>
	/// <para>Decodes a license key text.</para>
	/// </summary>
	/// <param name="licenseKeyText">License key text to be decoded.</param>
	/// <returns>Decoded license key data.</returns>
	public static LicenseKeyModel? Decode(string? licenseKeyText)
	{
		if (string.IsNullOrWhiteSpace(licenseKeyText))
		{
			return null;
		}

		// GetFormatId reads character 0 directly without advancing the byte-read counter, so the
		// first decoded byte below is read with the counter at zero.
		var reader = new LicenseKeyReaderInternal().FromLicenseKeyText(licenseKeyText).GetFormatId(out var format);

		// Formats 0 and 1 share one layout: a hardware id field, a separate expiration date, no
		// test flag and no checksum, with parameter 3 supplying the productivity value.
		if (format <= 1)
		{
			reader.GetApplicationId(out var applicationId)
				.GetHwId(out var hwId)
				.GetFlags(out var modules)
				.GetLegacyExpirationDate(out var expiration)
				.GetCreationDate(out var creation)
				.GetParameters(out var parameters);

			return new LicenseKeyModel
			{
				HWID = hwId,
				FormatID = format,
				ApplicationID = applicationId,
				LicenseExpirationDate = expiration,
				IsTimedLicense = expiration.HasValue,
				LicenseCreationDate = creation,
				IsAssetManagementModuleEnabled = modules[1],
				IsActiveDirectoryModuleEnabled = modules[2],
				IsBillingModuleEnabled = modules[3],
				IsSupportSurveyModuleEnabled = modules[5],
				IsDemoLicense = modules[7],
				DeploymentEnvironmentParameterValue = modules[8] ? 1 : 0,
				IsNextActionGrandfatherClauseEnabled = modules[9],
				IsTestLicense = false,
				AgentsCount = parameters[0],
				ProductivityModelParameterValue = parameters[3],
				SiteId = null,
			};
		}

		// Here the four bytes at the hardware id position hold the expiration date, so HWID is
		// fixed at 1; flags are read before that field, and since every field is four bytes each
		// later field keeps the same counter parity as in the sequence above.
		if (format == 2)
		{
			reader.GetApplicationId(out var applicationId)
				.GetFlags(out var modules)
				.GetExpirationDateFromHwId(out var expiration)
				.GetCreationDate(out var creation)
				.GetParameters(out var parameters)
				.VerifyChecksum();

			return new LicenseKeyModel
			{
				HWID = 1,
				FormatID = format,
				ApplicationID = applicationId,
				LicenseExpirationDate = expiration,
				IsTimedLicense = expiration.HasValue,
				LicenseCreationDate = creation,
				IsAssetManagementModuleEnabled = modules[1],
				IsActiveDirectoryModuleEnabled = modules[2],
				IsBillingModuleEnabled = modules[3],
				IsSupportSurveyModuleEnabled = modules[5],
				IsDemoLicense = modules[7],
				DeploymentEnvironmentParameterValue = modules[8] ? 1 : 0,
				IsNextActionGrandfatherClauseEnabled = modules[9],
				IsTestLicense = modules[10],
				AgentsCount = parameters[0],
				ProductivityModelParameterValue = modules[4] ? 1u : 0u,
				SiteId = GetSiteId(parameters),
			};
		}

		// Any other format digit ends decoding here, which TryDecode reports as false.
		throw new("LicenseKeyInvalid");
	}

	/// <summary>
	/// Each parameter is a 16-bit value, so parameters 1 to 4 fill the 64-bit site id from low to
	/// high in 16-bit steps; parameter 0 is the agent count and is not part of it.
	/// </summary>
	private static ulong GetSiteId(IReadOnlyList<uint> parameters) =>
		parameters[1] + ((ulong)parameters[2] << 16) + ((ulong)parameters[3] << 32) + ((ulong)parameters[4] << 48);

	/// <summary>
	/// <para>Tries decoding input license key text.</para>
	/// </summary>
	/// <param name="licenseKeyText">Text to be decoded.</param>
	/// <param name="licenseKeyModel">Decoded data.</param>
	/// <returns><c>true</c> if decoding succeeded, otherwise <c>false</c>.</returns>
	public static bool TryDecode(string? licenseKeyText, out LicenseKeyModel? licenseKeyModel)
	{
		licenseKeyModel = null;

		try
		{
			licenseKeyModel = Decode(licenseKeyText);

			return licenseKeyModel != null;
		}
		catch
		{
			// Non-digit format characters, keys too short for their fields, out-of-range dates and
			// checksum mismatches all throw and end up here.
			return false;
		}
	}

	/// <summary>
	/// Holds the key characters and the byte-read counter for one key; Decode creates a fresh
	/// instance each time because the counter carries over between reads.
	/// </summary>
	private class LicenseKeyReaderInternal
	{
		private const int HwIdByteSize = 4;
		private const int DateByteSize = 4;
		private const int ParametersByteCount = 5;
		private const int ParameterEncodingSize = 2;
		private const int FlagsCount = 32;

		/// <summary>
		/// Character offsets of each field; a decoded byte spans two characters, so a four-byte
		/// field advances the offset by eight: Checksum 1, ApplicationID 3, HwId 5, Modules 13,
		/// LegacyExpirationDate 21, CreationDate 29, Parameters 37, LastByte 57.
		/// </summary>
		private enum ElementIndices
		{
			Format = 0,
			Checksum = 1,
			ApplicationID = Checksum + 2,
			HwId = ApplicationID + 2,
			Modules = HwId + HwIdByteSize * 2,
			LegacyExpirationDate = Modules + 4 * 2,
			CreationDate = LegacyExpirationDate + DateByteSize * 2,
			Parameters = CreationDate + DateByteSize * 2,
			ExpirationDate = 49,
			LastByte = ExpirationDate + DateByteSize * 2,
		}

		private const byte _commonObfuscationByte = 243;

		public void VerifyChecksum()
		{
			// no checksum before format version 2
			if (_format <= 1)
			{
				return;
			}
			
			byte sum = 0;
			// Sums the raw key characters 3 to 56 with byte wraparound and compares them with the
			// decoded checksum; the checksum is read after every other field, so its counter
			// parity depends on the whole call sequence in Decode.
			for (var i = (int)ElementIndices.ApplicationID; i < (int)ElementIndices.LastByte; i++)
			{
				sum += _keyBytes[i];
			}

			var checksum = ExtractSingleByte(ElementIndices.Checksum);
			if (sum != checksum)
			{
				throw new("LicenseKeyInvalid");
			}
		}

		public LicenseKeyReaderInternal FromLicenseKeyText(string licenseKeyText)
		{
			// Non-ASCII characters become '?' here, and the round trip through chars leaves the
			// byte values unchanged.
			var ascii = Encoding.ASCII.GetBytes(licenseKeyText);
			var ch = Encoding.ASCII.GetChars(ascii);
			_keyBytes = ch.Select(Convert.ToByte).ToArray();

			return this;
		}

		private byte[] _keyBytes = [];

		public LicenseKeyReaderInternal GetFormatId(out uint formatId)
		{
			formatId = ExtractValueAsAscii(ElementIndices.Format);
			_format = formatId;

			return this;
		}

		/// <summary>
		/// Stays 1 until GetFormatId runs, so VerifyChecksum does nothing if called before it.
		/// </summary>
		private uint _format = 1;

		public LicenseKeyReaderInternal GetApplicationId(out uint applicationId)
		{
			applicationId = ExtractSingleByte(ElementIndices.ApplicationID);

			return this;
		}

		public LicenseKeyReaderInternal GetHwId(out uint hwId)
		{
			hwId = ExtractUint(ElementIndices.HwId);

			return this;
		}

		public LicenseKeyReaderInternal GetFlags(out bool[] modules)
		{
			modules = ExtractFlags().ToArray();

			return this;
		}

		public LicenseKeyReaderInternal GetLegacyExpirationDate(out DateTime? legacyExpiration)
		{
			legacyExpiration = ExtractDate(ElementIndices.LegacyExpirationDate);

			return this;
		}

		public LicenseKeyReaderInternal GetExpirationDateFromHwId(out DateTime? expiration)
		{
			expiration = ExtractDate(ElementIndices.HwId);

			return this;
		}

		public LicenseKeyReaderInternal GetCreationDate(out DateTime? creation)
		{
			creation = ExtractDate(ElementIndices.CreationDate);

			return this;
		}

		public LicenseKeyReaderInternal GetParameters(out uint[] parameters)
		{
			parameters = ExtractParameterValues().ToArray();

			return this;
		}

		/// <summary>
		/// Five 2-byte parameters of four characters each: parameter i starts at character 37 + 4i,
		/// the last ending at character 56.
		/// </summary>
		private IEnumerable<uint> ExtractParameterValues() => Enumerable.Range(0, ParametersByteCount).Select(i => ExtractUint(ElementIndices.Parameters + 2 * ParameterEncodingSize * i, 2));

		/// <summary>
		/// An all-zero field means no date and yields null.
		/// </summary>
		private DateTime? ExtractDate(ElementIndices index) => ExtractUint(index) is var code and not 0 ? ParseDateTime(code) : null;

		/// <summary>
		/// The upper 16 bits are the year, the next 8 the month, the lowest 8 the day; a month or
		/// day outside the calendar makes the DateTime constructor throw.
		/// </summary>
		private static DateTime ParseDateTime(uint dateCode)
		{
			var year = (dateCode >> 16 & 0xffff); 
			var month =(int)(dateCode >>> 8 & 0xff);
			var day =(int) (dateCode & 0xff);

			return new((int)year, month, day);
		}

		private IEnumerable<bool> ExtractFlags() => ExtractFlags(ExtractUint(ElementIndices.Modules));
		/// <summary>
		/// Entry i is bit i of the flags value, least significant first, always 32 entries.
		/// </summary>
		private static IEnumerable<bool> ExtractFlags(uint flags) => Enumerable.Range(0, FlagsCount).Select(i => Convert.ToBoolean((flags >> i) & 1));

		/// <summary>
		/// Parses a single character as a decimal digit; anything else makes uint.Parse throw.
		/// </summary>
		private uint ExtractValueAsAscii(ElementIndices index) => uint.Parse(Encoding.ASCII.GetString([_keyBytes[(int)index]]));

		private uint ExtractUint(ElementIndices arrayStartingIndex, int bytesToDecode = HwIdByteSize) => ExtractUint((int)arrayStartingIndex, bytesToDecode);

		/// <summary>
		/// Little-endian: decoded byte i comes from the characters at offset 2i and is shifted left
		/// by 8i.
		/// </summary>
		private uint ExtractUint(int arrayStartingIndex, int bytesToDecode = HwIdByteSize) => Enumerable.Range(0, bytesToDecode).Aggregate(0U, (value, i) => value | (ExtractSingleByte(arrayStartingIndex, 2 * i) << (8 * i)));

		/// <summary>
		/// Counts every ExtractSingleByte call; its parity decides whether the next byte is
		/// inverted, so an odd number of extra or missing reads flips every later byte.
		/// </summary>
		private int _operationCounter;

		private uint ExtractSingleByte(ElementIndices indexForExtractionStart, int startingIndexOffset = 0) => ExtractSingleByte((int)indexForExtractionStart, startingIndexOffset);

		private uint ExtractSingleByte(int indexForExtractionStart, int startingIndexOffset = 0)
		{
			var index = indexForExtractionStart + startingIndexOffset;

			var byteValue = ExtractIntFromBytes(_keyBytes[index], _keyBytes[index + 1]);

			// Even-numbered reads are inverted; after the byte cast below this equals 255 minus
			// the pair value.
			if (_operationCounter % 2 == 0)
			{
				byteValue = ~byteValue;
			}
			_operationCounter++;

			// Example: characters 'A' (65) and 'B' (66) give 131; on an even read this inverts to
			// 124, and subtracting 243 wraps to 137.
			return (byte)((byte)byteValue - _commonObfuscationByte);
		}
		
		private static int ExtractIntFromBytes(byte first, byte second)
		{
			// The parity of the first character picks addition or subtraction, both truncated to a
			// byte: 'A','B' give 131, while 'B','A' give 255.
			if (first % 2 != 0)
			{
				return (byte)(second + first);
			}

			return (byte)(second - first);
		}
	}
}
