/*
 * Decodes a license key into trial, serial, registration and message fields, then decides whether
 * the component runs as a trial or as activated. Construction sets evaluation defaults. LoadState
 * unpacks the key through ResourceRegistry and reads a Base64 binary record whose optional fields
 * are present only when their flag bit is set. It may then check the hardware key and finally
 * calls ApplyState. There are two flag sets: stateFlags records what the key holds, and
 * licenseFlags reports the outcome. The static isChecked, validated and checkCount are shared by
 * every instance, so once a hardware check succeeds it is not repeated in the process.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace DravoTec.WinForms.Internal
{
	internal sealed class LicenseChecker : License, ILicense
	{
		internal const string SeedKey = "a1878e2052c08dce";
		/// <summary>
		/// Width that both serial halves are zero-padded to, and the number of character pairs
		/// ComputeSerial appends.
		/// </summary>
		private const int SerialDigits = 6;

		private static bool isChecked = false;
		private static bool showLicensingError = true;
		private bool hideMessages;
		private int serialNumber;

		private Type componentType;
		private string licenseKey;
		private LicenseFlags stateFlags;
		private LicenseFlags licenseFlags;
		private DateTime startDate;
		private int trialDays;
		private int expirationDays;
		private char primaryCode;
		private char secondaryCode;
		private string message;
		private LicenseKind licenseKind;
		private string notice;
		private string expiredNotice;
		/// <summary>
		/// Static, so after one successful hardware validation every later LoadState in the process
		/// skips HardwareIdentifier.
		/// </summary>
		private static bool validated;
		private string registeredName;
		private string extraData;
		private string hardwareKey;
		/// <summary>
		/// Counts ShouldCheck calls made while isChecked is set.
		/// </summary>
		private static int checkCount;

		// caller info
		private string callerKey;

		// app name
		private string callerAppKey;

		/// <summary>
		/// The extra flags are ORed into the evaluation default before loading, so the unpack step
		/// receives them through its ref argument.
		/// </summary>
		public LicenseChecker(Type type, string licenseKey, bool validate, LicenseFlags extraFlags)
			: this(type)
		{
			this.licenseKey = licenseKey;
			if (extraFlags != 0) {
				this.licenseFlags |= extraFlags;
			}

			this.LoadState(validate, null);
		}

		/// <summary>
		/// The defaults describe an evaluation, with 30 trial days and both codes 'T', and they
		/// stay unless a loaded key overrides them.
		/// </summary>
		public LicenseChecker(Type type)
		{
			componentType = type;
			licenseFlags = LicenseFlags.Evaluation;
			trialDays = 30;
			primaryCode = 'T';
			secondaryCode = 'T';
			licenseKind = LicenseKind.Unknown;
		}

		/// <summary>
		/// Lines up to the first empty line are skipped as a header and everything after it is the
		/// key. If the stream ends first, or reading throws, the key is left unchanged.
		/// </summary>
		public void LoadFromStream(Stream stream)
		{
			StreamReader reader = new StreamReader(stream);
			bool keyFollows = false;
			try
			{
				string line = reader.ReadLine();
				while (line != null && line.Length != 0)
				{
					line = reader.ReadLine();
				}
				// line is non-null only when the loop stopped on an empty line.
				keyFollows = line != null;
			}
			catch
			{
			}

			if (keyFollows)
			{
				this.SetKey(reader.ReadToEnd());
			}

			reader.Close();
		}

		public void SetKey(string newKey)
		{
			licenseKey = newKey;
			LoadState(false, null);
		}

		public override string LicenseKey
		{
			get { return licenseKey; }
		}

		public override void Dispose()
		{ }

		/// <summary>
		/// A null key unpacks by component type, otherwise by the given key. Any unpack or Base64
		/// failure returns early, leaving only the evaluation flags set at the top.
		/// </summary>
		internal void LoadState(bool validate, string key)
		{
			// These are cleared first so that values from a previous key never survive a reload
			// that returns early.
			hardwareKey = null;
			callerKey = null;
			callerAppKey = null;
			this.stateFlags |= LicenseFlags.Evaluation;
			this.licenseFlags |= LicenseFlags.TrialMode;
			if (this.licenseKey == null)
			{
				return;
			}

			string content;
			bool extended = false;
			if (key == null)
			{
				if (!ResourceRegistry.AttemptValidation(componentType, licenseKey, out content, out extended, ref licenseFlags))
					return;
			}
			else
			{
				if (!ResourceRegistry.VerifyStream(key, licenseKey, out content, ref licenseFlags))
					return;
			}

			byte[] data;
			try
			{
				data = Convert.FromBase64String(content);
			}
			catch
			{
				return;
			}
			MemoryStream stream = new MemoryStream(data, false);
			BinaryReader reader = new BinaryReader(stream);
			// The first Int32 is skipped; the second holds the field flags merged into stateFlags.
			reader.ReadInt32();
			LicenseFlags previousFlags = this.stateFlags;
			stateFlags = (LicenseFlags)((int)this.stateFlags | reader.ReadInt32());
			// Only the version is used from an extended header. A version above 1 replaces
			// licenseFlags with Extended and stops; otherwise a second flag word replaces the
			// first, merged onto the flags held before the read.
			if ((stateFlags & LicenseFlags.Extended) != 0)
			{
				reader.ReadDouble();
				reader.ReadInt32();
				reader.ReadString();
				int version = reader.ReadInt32();
				if (version > 1)
				{
					licenseFlags = LicenseFlags.Extended;
					return;
				}
				stateFlags = (LicenseFlags)((int)previousFlags | reader.ReadInt32());
			}
			// With ExplicitFlags the next Int32 becomes licenseFlags directly and no other field
			// is read, so ApplyState never runs.
			if ((stateFlags & LicenseFlags.ExplicitFlags) != 0)
			{
				licenseFlags = (LicenseFlags)reader.ReadInt32();
				return;
			}
			// Fields must be read in exactly this order, each only when its bit is set. Discarded
			// reads still advance the stream, so reordering would misalign every later field.
			if ((stateFlags & LicenseFlags.StartDate) != 0)
			{
				startDate = ChartUtils.ToDateTime(reader.ReadDouble());
			}
			if ((stateFlags & LicenseFlags.SerialNumber) != 0)
			{
				serialNumber = reader.ReadInt32();
			}
			// A key without TrialDays gives 0, which makes ILicense.Trial false.
			if ((stateFlags & LicenseFlags.TrialDays) != 0)
			{
				trialDays = reader.ReadInt32();
			}
			else
			{
				trialDays = 0;
			}
			if ((stateFlags & LicenseFlags.BuildNumber) != 0)
			{
				reader.ReadInt32();
			}
			if ((stateFlags & LicenseFlags.RegisteredName) != 0)
			{
				registeredName = reader.ReadString();
			}
			if ((stateFlags & LicenseFlags.Company) != 0)
			{
				reader.ReadString();
			}
			if ((stateFlags & LicenseFlags.ExtraData) != 0)
			{
				extraData = reader.ReadString();
			}
			if ((stateFlags & LicenseFlags.Platform) != 0)
			{
				reader.ReadInt32();
			}
			if ((stateFlags & LicenseFlags.PrimaryCode) != 0)
			{
				string code = reader.ReadString();
				if (code != null && code.Length > 0)
				{
					primaryCode = code[0];
				}
			}
			if ((stateFlags & LicenseFlags.ExpirationDays) == 0)
			{
				expirationDays = 0;
			}
			else
			{
				expirationDays = reader.ReadInt32();
			}
			if ((stateFlags & LicenseFlags.Distributor) != 0)
			{
				reader.ReadString();
				reader.ReadInt32();
			}
			if ((stateFlags & LicenseFlags.Comments) != 0)
			{
				reader.ReadString();
			}
			if ((stateFlags & LicenseFlags.SecondaryCode) != 0)
			{
				string code = reader.ReadString();
				if (code != null && code.Length > 0)
				{
					secondaryCode = code[0];
				}
			}
			if ((stateFlags & LicenseFlags.HardwareKey) != 0)
			{
				hardwareKey = reader.ReadString();
			}
			if ((stateFlags & LicenseFlags.Reseller) != 0)
			{
				reader.ReadString();
			}
			if ((stateFlags & LicenseFlags.KindInfo) != 0)
			{
				licenseKind = (LicenseKind)reader.ReadInt32();
			}
			else
			{
				licenseKind = LicenseKind.Standard;
			}
			if ((stateFlags & LicenseFlags.Notice) != 0)
			{
				notice = reader.ReadString();
			}
			if ((stateFlags & LicenseFlags.ExpiredNotice) != 0)
			{
				expiredNotice = reader.ReadString();
			}
			// extended comes only from unpacking by type, and it forces a 60-day trial.
			if (extended)
			{
				trialDays = 60;
				stateFlags |= (LicenseFlags)0x05;
			}
			licenseFlags = 0;
			stateFlags |= (LicenseFlags)0x12000000;
			reader.Close();
			stream.Close();

			// The hardware check runs when asked to, or when the key is registered. A registered
			// key without a hardware key gets extra state bits. A failed check also gets extra
			// state bits on a registered key loaded without validate. Otherwise a failed check
			// sets HardwareKey and returns before ApplyState.
			if (validate || (stateFlags & LicenseFlags.Registered) != 0)
			{
				if (hardwareKey == null)
				{
					if ((stateFlags & LicenseFlags.Registered) != 0)
					{
						stateFlags |= (LicenseFlags)0x20100000;
					}
				}
				else if (!validated)
				{
					if (!HardwareIdentifier.ValidateLicense(stateFlags, hardwareKey, ref licenseFlags))
					{
						if ((stateFlags & LicenseFlags.Registered) == 0 || validate)
						{
							licenseFlags |= LicenseFlags.HardwareKey;
							return;
						}
						stateFlags |= (LicenseFlags)0x20100000;
					}
					validated = true;
				}
			}

			// These come from the extra data string and are compared later by ResolveCaller.
			this.callerKey = this.GetExtraValue("caller");
			this.callerAppKey = this.GetExtraValue("callerApp");
			this.ApplyState();
		}

		/// <summary>
		/// Acts only when TrialMode is set in stateFlags. The message becomes the notice, or the
		/// expired notice once the expiration window has passed. The outcome is StartDate when the
		/// trial window is over and Activated when activated. Otherwise TrialMode is restored and
		/// licenseFlags is cleared.
		/// </summary>
		internal void ApplyState()
		{
			if ((stateFlags & LicenseFlags.TrialMode) == 0)
			{
				return;
			}
			this.stateFlags &= (LicenseFlags)(-33554433);
			bool exhausted = this.IsTrialExhausted();
			if ((stateFlags & LicenseFlags.Notice) != 0)
			{
				message = notice;
			}
			if (exhausted)
			{
				message = expiredNotice;
			}
			// The kind is a bit set: when exhausted it must share a bit with Server, otherwise
			// with Developer, or a state bit is cleared.
			LicenseKind requiredKind = exhausted ? LicenseKind.Server : LicenseKind.Developer;
			if ((licenseKind & requiredKind) == 0)
			{
				this.stateFlags &= (LicenseFlags)(-268435457);
			}
			if ((stateFlags & (LicenseFlags)0x05) == (LicenseFlags)0x05 && !this.IsWithinDays(this.trialDays))
			{
				this.licenseFlags = LicenseFlags.StartDate;
				return;
			}
			if ((stateFlags & LicenseFlags.Activated) != 0)
			{
				this.licenseFlags = LicenseFlags.Activated;
				return;
			}
			this.stateFlags |= LicenseFlags.TrialMode;
			this.licenseFlags = 0;
		}

		/// <summary>
		/// Uses local time and is inclusive at both ends: with days 30 it is true from startDate
		/// through exactly 30 days later, and false before startDate.
		/// </summary>
		internal bool IsWithinDays(int days)
		{
			DateTime now = System.DateTime.Now;
			DateTime endDate = startDate.AddDays(days);
			return ((now >= startDate) && (now <= endDate));
		}

		/// <summary>
		/// Zero or negative expiration days mean no expiry.
		/// </summary>
		internal bool IsTrialExhausted()
		{
			if (this.expirationDays <= 0)
			{
				return false;
			}
			return !this.IsWithinDays(this.expirationDays);
		}

		/// <summary>
		/// extraData is a list of name=value pairs separated by ';'. Example:
		/// "caller=ab;callerApp=cd" with name "caller" finds index 0 and the next ';' at 9. It then
		/// skips 7 characters and returns "ab".
		/// </summary>
		internal string GetExtraValue(string name)
		{
			int length;
			int index;
			string data = extraData;

			if (data != null)
				index = data.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}=", new object[] { name }));
			else
				index = -1;
			if (index == -1)
				return null;
			length = data.IndexOf(';', index);
			if (length == -1)
				length = data.Length;
			index += (name.Length + 1);
			return data.Substring(index, length - index);
		}

		/// <summary>
		/// Returns false when expirationDays is -1 or the instance is already activated. Returns
		/// true for an unregistered key unless forced, and true when already Extended. Otherwise a
		/// hardware check decides, and success marks the state Extended. Unlike LoadState, this
		/// check ignores the static validated flag.
		/// </summary>
		internal bool TryRegister(bool force)
		{
			LicenseFlags result;
			if (this.expirationDays == -1)
			{
				return false;
			}
			if (!force && (this.stateFlags & LicenseFlags.Registered) == 0)
			{
				return true;
			}
			if ((this.stateFlags & LicenseFlags.Activated) != 0)
			{
				return false;
			}
			if ((this.stateFlags & LicenseFlags.Extended) != 0)
			{
				return true;
			}
			result = 0;
			if (hardwareKey == null)
			{
				return false;
			}
			if (!HardwareIdentifier.ValidateLicense(this.stateFlags | LicenseFlags.Registered, hardwareKey, ref result))
			{
				return false;
			}
			stateFlags |= LicenseFlags.Extended;
			return true;
		}

		internal LicenseChecker Clone()
		{
			return (LicenseChecker)MemberwiseClone();
		}

		/// <summary>
		/// With copy set the flags are changed on a clone, leaving this instance untouched. When
		/// force is off and ShouldCheck declines, the result loses the same licenseFlags bit that
		/// ClearActivated clears; otherwise both flag sets are marked activated.
		/// </summary>
		internal LicenseChecker GetRegistered(bool copy, bool force)
		{
			LicenseChecker result;
			if (copy)
			{
				result = Clone();
			}
			else
			{
				result = this;
			}
			if (!force && !this.ShouldCheck())
			{
				result.licenseFlags &= (LicenseFlags)(-536870913);
				return result;
			}
			result.MarkActivated();
			return result;
		}

		internal bool IsActivated()
		{
			return ((licenseFlags & LicenseFlags.Activated) != 0);
		}

		/// <summary>
		/// Returns true while isChecked is false. Once it is set, only every fifth call returns
		/// true, and that call resets it. Example: checkCount 4 becomes 5, and 5 % 5 is 0, so the
		/// call returns true.
		/// </summary>
		internal bool ShouldCheck()
		{
			if (!isChecked)
			{
				return true;
			}
			checkCount++;
			if ((checkCount % 5) != 0)
			{
				return false;
			}
			isChecked = false;
			return true;
		}

		internal void MarkActivated()
		{
			stateFlags |= LicenseFlags.Activated;
			licenseFlags |= LicenseFlags.Activated;
		}

		internal void ClearActivated()
		{
			stateFlags &= (LicenseFlags)(-536870913);
			licenseFlags &= (LicenseFlags)(-536870913);
		}

		internal LicenseFlags GetLicenseFlags()
		{
			return licenseFlags;
		}

		internal void SetLicenseFlags(LicenseFlags flags)
		{
			licenseFlags = flags;
		}

		internal LicenseFlags GetStateFlags()
		{
			return stateFlags;
		}

		internal void SetStateFlags(LicenseFlags flags)
		{
			stateFlags = flags;
		}

		internal static bool GetChecked()
		{
			return isChecked;
		}

		internal static void SetChecked(bool value)
		{
			isChecked = value;
		}

		internal void ClearKey()
		{
			licenseKey = null;
		}

		/// <summary>
		/// The licence result without the activation bit: zero for a usable licence; otherwise
		/// the error (invalid, expired, caller mismatch) or evaluation bits the chart reports.
		/// </summary>
		internal LicenseFlags GetFlags()
		{
			return licenseFlags & ~LicenseFlags.Activated;
		}

		/// <summary>
		/// Replaces the result bits; the activation bit is kept.
		/// </summary>
		internal void SetFlags(LicenseFlags flags)
		{
			licenseFlags = (flags & ~LicenseFlags.Activated) | (licenseFlags & LicenseFlags.Activated);
		}

		/// <summary>
		/// Whether the licence lets the chart run without the licence message: no error or
		/// evaluation bit is set in the result. With strict set a caller mismatch also counts.
		/// </summary>
		internal bool IsLicensed(bool strict)
		{
			LicenseFlags ignored = LicenseFlags.Activated;
			if (!strict)
			{
				ignored |= LicenseFlags.CallerMismatch;
			}
			return (licenseFlags & ~ignored) == 0;
		}

		/// <summary>
		/// True when the key was invalid (a failed unpack, signature or hardware check).
		/// </summary>
		internal bool IsInvalid()
		{
			return (licenseFlags & LicenseFlags.x) != 0;
		}

		/// <summary>
		/// The licence message the chart shows at its bottom, from the chart's string table
		/// (LicExpired, LicInvalid or LicError, the last two followed by the result code); null
		/// when licensed.
		/// </summary>
		internal string GetErrorText()
		{
			if (IsLicensed(true))
			{
				return null;
			}
			int value = (int)licenseFlags;
			if ((licenseFlags & LicenseFlags.a) != 0)
			{
				return Chart.GetResourceString("LicExpired");
			}
			string key = (licenseFlags & LicenseFlags.x) != 0 ? "LicInvalid" : "LicError";
			return Chart.GetResourceString(key) + " " + value.ToString("X", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Whether the chart's own centred messages (such as a gallery that cannot be drawn) are
		/// kept back while a licence notice is up; the licence line and watermark are not
		/// affected.
		/// </summary>
		internal bool HidesMessages()
		{
			return hideMessages;
		}

		internal void HideMessages()
		{
			hideMessages = true;
		}

		internal void ShowMessages()
		{
			hideMessages = false;
		}

		/// <summary>
		/// Whether the evaluation limitation (watermark) applies to this licence.
		/// </summary>
		internal bool IsLimitationEnabled()
		{
			return (licenseFlags & LicenseFlags.Watermark) != 0;
		}

		/// <summary>
		/// Stops treating an invalid licence as an evaluation: it is reported as invalid.
		/// </summary>
		internal void DisableLicenseLimitation()
		{
			licenseFlags |= LicenseFlags.x;
		}

		internal static bool GetShowLicensingError()
		{
			return showLicensingError;
		}

		internal static void SetShowLicensingError(bool value)
		{
			showLicensingError = value;
		}

		internal char GetPrimaryCode()
		{
			return primaryCode;
		}

		internal char GetSecondaryCode()
		{
			return secondaryCode;
		}

		string ILicense.Extra
		{
			get { return extraData; }
		}

		bool ILicense.Trial
		{
			get { return trialDays != 0; }
		}

		bool ILicense.Expired
		{
			// Uses the same inclusive window as IsWithinDays.
			get { return !IsWithinDays(trialDays); }
		}

		string ILicense.Serial
		{
			get { return ComputeSerial(); }
		}

		string ILicense.Message
		{
			get { return message; }
		}

		int ILicense.DaysRemaining
		{
			get
			{
				DateTime now = System.DateTime.Now;
				DateTime endDate = startDate.AddDays(trialDays);

				// The cast truncates toward zero. With the end 2.5 days away the result is 2 + 1 =
				// 3, and half a day past the end gives 0 + 1 = 1.
				return (int)(endDate - now).TotalDays + 1;
			}
		}

		/// <summary>
		/// The registered name is followed by six digit pairs. Each pair is digit i of the padded
		/// serial number, then digit i from the end of the padded hash. The hash is serialNumber *
		/// 5967, computed in int and reinterpreted as uint. It is then multiplied, with wraparound,
		/// by each ASCII byte of the name up to the first zero byte. Example: serial 1 and name "A"
		/// give hash 387855 and the serial "A050508070813".
		/// </summary>
		internal string ComputeSerial()
		{
			CultureInfo culture = CultureInfo.InvariantCulture;
			// A value longer than six digits is not padded, and only its first six characters are
			// used.
			string text1 = this.serialNumber.ToString(culture).PadLeft(SerialDigits, '0');
			uint num = (uint)(this.serialNumber * 13 * 27 * 17);
			ASCIIEncoding encoding = new ASCIIEncoding();
			byte[] bytes = encoding.GetBytes(this.registeredName ?? string.Empty);
			for (int i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] == 0)
				{
					break;
				}
				num *= (uint)bytes[i];
			}
			string text2 = num.ToString(culture).PadLeft(SerialDigits, '0');
			string text3 = this.registeredName ?? string.Empty;
			for (int i = 0; i < SerialDigits; i++)
			{
				text3 = text3.Insert(text3.Length, text1.Substring(i, 1));
				text3 = text3.Insert(text3.Length, text2.Substring(SerialDigits - i - 1, 1));
			}
			return text3;
		}

		/// <summary>
		/// When callerApp is set, the entry assembly's public key token is compared and callerKey
		/// is ignored. Otherwise the caller key that ResourceRegistry returns for type is compared.
		/// A mismatch only adds CallerMismatch, and nothing is set when neither key is present.
		/// </summary>
		internal void ResolveCaller(Type type)
		{
			if (!ChartUtils.IsEmpty(this.callerAppKey))
			{
				string appKey = ResourceRegistry.GetPublicKeyToken(Assembly.GetEntryAssembly());
				if (this.callerAppKey != appKey)
				{
					licenseFlags |= LicenseFlags.CallerMismatch;
				}
				return;
			}

			if (!ChartUtils.IsEmpty(this.callerKey))
			{
				string assemblyKey = ResourceRegistry.GetCallerLicenseKey(type, null);
				if (this.callerKey != assemblyKey)
				{
					licenseFlags |= LicenseFlags.CallerMismatch;
				}
			}
		}

		/// <summary>
		/// An empty expected value never matches and sets no flag; a non-empty mismatch adds
		/// CallerMismatch.
		/// </summary>
		private bool MatchesKey(string expected, string actual)
		{
			if (ChartUtils.IsEmpty(expected))
				return false;
			if (expected == actual)
				return true;
			licenseFlags |= LicenseFlags.CallerMismatch;
			return false;
		}
	}
}
