using System;

namespace Progress.Version
{
	/// <summary>
	/// <para>Individual assemblies will need to
	/// create a static call with a fully defined
	/// version number to identify assemblies.</para>
	/// <P>We utilize a central version in this
	/// Class because all of our assemblies are tied
	/// to the Workbook.  Therefore, we must keep the
	/// version numbers synchronize.  This will help
	/// simplify that process.</P>
	/// </summary>
	public class ProgressVersion
	{
        /// <summary>
        /// Shared by all assemblies so their versions stay in step. The '*' lets the compiler
        /// generate the last part.
        /// </summary>
        public const string VERSION = "10.1.1.*";
	    public ProgressVersion() { }
	}
}
