namespace Progress.Version
{
    /// <summary>
    /// Defines the current product version for use in
    /// applications.  
    /// </summary>
    public class ProgressVersion
    {
        /// <summary>
        /// Defines the current version for use in applications.
        /// </summary>
        public const string VERSION = "10.1.1.*";
    }

}        
