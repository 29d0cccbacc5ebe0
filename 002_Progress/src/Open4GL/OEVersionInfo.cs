using Progress.Open4GL.DynamicAPI;

namespace Progress.Open4GL
{

    /// <summary>
    /// Simple class which supplies standard Progress product version information.
    /// Primarily used by the Open4GL logging service to stamp log files with
    /// service identification information.
    /// </summary>
    /// 
    public class OEVersionInfo
    {
        /// <summary>
        /// Constructor. Stamps version information with the current values
        /// for Open4GL internal version information.
        /// 
        /// </summary>
        /// 
        public OEVersionInfo()
        {
            // Each component is stored as text, so this constructor and the three-string
            // constructor produce the same kind of object and toString treats both alike.
            m_majorVersion = Versions.LOCAL_MAJOR_VERSION.ToString();
            m_minorVersion = Versions.LOCAL_MINOR_VERSION.ToString();
            m_maintVersion = Versions.LOCAL_MAINT_VERSION.ToString();
        } // OEVersionInfo


        /// <summary>
        /// Constructor. Values for the major, minor, and patch build versions are specified by the caller.
        /// 
        /// </summary>
        /// <param name="majorVersion">A String object containing the major build version.</param>
        /// <param name="minorVersion">A String object containing the minor build version.</param>
        /// <param name="maintVersion">A String object containing the patch build version.</param>
        /// 
        public OEVersionInfo(string majorVersion,
                             string minorVersion,
                             string maintVersion)
        {
            // No check is made on the arguments. A null component becomes an empty segment in
            // toString, so null, "2", "3" gives "..2.3" with a leading empty part, shown here as
            // ".2.3".
            m_majorVersion = majorVersion;
            m_minorVersion = minorVersion;
            m_maintVersion = maintVersion;
        } // OEVersionInfo


        /// <summary>
        /// Returns a String object which combines the Major, Minor, and Patch build versions.
        /// </summary>
        /// <returns>A String object containing the combined Major, Minor, and Patch build version.</returns>
        /// 
        public string toString()
        {
            // Joins the components with dots, so "1", "2" and "3" give "1.2.3". The name is
            // lower-case, so this method does not override Object.ToString, and string
            // interpolation of the object will not call it.
            string v = m_majorVersion + "." + m_minorVersion + "." + m_maintVersion;
            return v;
        } // toString


        /// <summary>
        /// Returns the Major build version.
        /// </summary>
        /// <returns>A String object containing the Major build version.</returns>
        /// 
        public string getMajorVersion()
        {
            return m_majorVersion;
        } // getMajorVersion


        /// <summary>
        /// Set the Major build version.
        /// </summary>
        /// <param name="val">A String object containing the Major build version.</param>
        /// 
        public void setMajorVersion(string val)
        {
            m_majorVersion = val;
        } // setMajorVersion


        /// <summary>
        /// Returns the Minor build version.
        /// </summary>
        /// <returns>A String object containing the Minor build version.</returns>
        /// 
        public string getMinorVersion()
        {
            return m_minorVersion;
        } // getMinorVersion


        /// <summary>
        /// SEts the Minor build version.
        /// </summary>
        /// <param name="val">A String object containing the Minor build version.</param>
        /// 
        public void setMinorVersion(string val)
        {
            m_minorVersion = val;
        } // setMinorVersion


        /// <summary>
        /// Returns the Patch build version.
        /// </summary>
        /// <returns>A String object containing the Patch build version.</returns>
        /// 
        public string getMaintVersion()
        {
            return m_maintVersion;
        } // getMaintVersion


        /// <summary>
        /// Sets the Patch build version.
        /// </summary>
        /// <param name="val">A String object containing the Patch build version.</param>
        /// 
        public void setMaintVersion(string val)
        {
            m_maintVersion = val;
        } // setMaintVersion


        // Private attributes --------------------------------------------

        // Holds the three-component version number for the major, minor and maint build identifiers.
        private string m_majorVersion;
        /// <summary>
        /// The three fields are independent, and each setter replaces one component without
        /// touching the others.
        /// </summary>
        private string m_minorVersion;
        private string m_maintVersion;

    } // OEVersionInfo
}
