/*
 * Holds one table entry: a name, a 64-bit value and an index.
 */
namespace Progress.Common.EhnLog
{
	public sealed class _TBL_ENTRYTYPES
	{
		internal string entry_name;
		internal long entry_bits;
		internal int entry_index;
	}
}
