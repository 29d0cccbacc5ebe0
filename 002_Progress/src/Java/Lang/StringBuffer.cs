/*
 * Empty class with only a parameterless constructor and no stored state.
 */
namespace Progress.Java.Lang
{
    using System;
    public class StringBuffer
    {
        public StringBuffer()
        {
        }
    }
}
