/*
 * Subclass of ResourceBundle that adds only an empty parameterless constructor.
 */
namespace Progress.Java.Util
{
    using System;
    public class ListResourceBundle : ResourceBundle
    {
        public ListResourceBundle()
        {
        }
    }
}
