/*
 * Stores nothing. add discards its argument, size and indexOf always return 0, and remove always
 * returns null.
 */
namespace Progress.Java.Util
{
    using System;
    public class List
    {
        public List()
        {
        }

        public System.Int32 size()
        {
            return 0;
        }

        public void add(object o)
        {
        }

        public object remove(object o)
        {
            return null;
        }

        public int indexOf(object o)
        {
            return 0;
        }
    }
}
