/*
 * Defines a bit-flag enum with one value and a plain enum with two values.
 */
using System;

namespace Progress.ClrBridge {

	[Flags]
	internal enum AsmCacheFlags {
		GAC = 0x2
	}

	internal enum CreateAsmNameObjectFlags {
		CANOF_DEFAULT = 0,
		CANOF_PARSE_DISPLAY_NAME = 1,
	}
}
