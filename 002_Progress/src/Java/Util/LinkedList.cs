/*
 * Subclass of List that adds only a parameterless constructor.
 */
namespace Progress.Java.Util
{
    using System;
    public class LinkedList : List
    {
        public LinkedList()
        {
        }
    }
}
