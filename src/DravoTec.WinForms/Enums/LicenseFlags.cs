using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// One enum for the licence state read from a key (which fields follow, registration, trial
	/// and activation state) and for the licence result. StartDate | TrialDays (0x05) is a trial
	/// with a window; Activated is 0x20000000 (ClearActivated masks ~0x20000000). Bits 20..23 of
	/// a result carry a detail code (the hardware check ORs in the mismatching line there); the
	/// failure codes of key unpacking are HardwareKey (invalid) with such a code. A result with
	/// StartDate (a) is an expired trial, one with HardwareKey (x) an invalid key.
	/// </summary>
	[Flags]
	public enum LicenseFlags
	{
		StartDate		= 0x00000001,
		a				= StartDate,
		ExplicitFlags	= 0x00000002,
		TrialDays		= 0x00000004,
		SerialNumber	= 0x00000008,
		BuildNumber		= 0x00000010,
		RegisteredName	= 0x00000020,
		Company			= 0x00000040,
		ExtraData		= 0x00000080,
		Platform		= 0x00000100,
		PrimaryCode		= 0x00000200,
		ExpirationDays	= 0x00000400,
		Distributor		= 0x00000800,
		Comments		= 0x00001000,
		SecondaryCode	= 0x00002000,
		HardwareKey		= 0x00004000,
		x				= HardwareKey,
		Reseller		= 0x00008000,
		KindInfo		= 0x00010000,
		Notice			= 0x00020000,
		ExpiredNotice	= 0x00040000,
		Registered		= 0x00080000,
		s				= 0x00100000,
		t				= 0x00200000,
		u				= 0x00400000,
		y				= 0x00800000,
		Extended		= 0x01000000,
		aa				= 0x02000000,
		Evaluation		= 0x04000000,
		Watermark		= Evaluation,
		TrialMode		= 0x08000000,
		Activated		= 0x20000000,
		CallerMismatch	= 0x40000000,

		// Failure codes of key unpacking (ref status).
		ae				= HardwareKey | 0x00100000,
		af				= HardwareKey | 0x00200000,
		ag				= HardwareKey | 0x00300000,
		ah				= HardwareKey | 0x00400000,
		aj				= HardwareKey | 0x00500000,
		ak				= HardwareKey | 0x00600000,
		al				= HardwareKey | 0x00700000,
		am				= HardwareKey | 0x00800000,
		an				= HardwareKey | 0x00900000,
	}
}
