/*
 * getBundle and getString return null for every input, so callers receive neither a bundle nor any
 * text.
 */
namespace Progress.Java.Util
{
    using System;
    public class ResourceBundle
    {
        public ResourceBundle()
        {
        }

        public static ResourceBundle getBundle(string name)
        {
            return null;
        }

        public string getString(string str)
        {
            return null;
        }
    }
}
