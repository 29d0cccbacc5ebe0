/*
 * Exposes three String constructors as static methods: from a whole char array, from a char
 * repeated count times, or from a slice of an array.
 */
using System;

namespace Progress.Util {

  public sealed class StringHelper {

    public static String Create(Char[] val) {
      return new String(val);
    }

    public static String Create(Char c, Int32 count) {
      return new String(c, count);
    }

    public static String Create(Char[] val, Int32 startIndex, Int32 length) {
      return new String(val, startIndex, length);
    }

  }  // end of StringHelper class
}  // end of Progress.Util namespace
