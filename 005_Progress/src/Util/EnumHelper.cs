/*
 * Performs arithmetic, comparison and bitwise operations on boxed enum values of any integer
 * underlying type, and turns enum types named by string into comma-separated names, decimal
 * values, a member name or a member value. Every operator follows the same path: reject null, take
 * the enum type from the first argument, and switch on its underlying type code. Both operands are
 * then converted with Convert to that integer type and the operation is computed. Operators that
 * yield an enum box the result back into the first argument's type with Enum.ToObject. The
 * string-based lookups resolve the type with Type.GetType and throw if it cannot be found.
 */
using System;
using Progress.ClrBridge;
using Progress.Message;

namespace Progress.Util {
  /// <summary>
  /// Holds only static methods and no fields, so calls share no state and can be made in any order.
  /// </summary>
  public sealed class EnumHelper {

    /// <summary>
    /// Adds the numeric values of two enum values and returns the sum as a value of arg1's enum
    /// type, whether or not that sum names a defined member. arg2 is read only by its numeric
    /// value, so it may be of another enum type, but a value outside the range of arg1's underlying
    /// type makes Convert throw OverflowException.
    /// </summary>
    public static Enum Add(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      // The result type and the width of the arithmetic come from arg1 alone.
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          // sbyte operands are promoted to int, so the sum is computed without overflow and the
          // cast narrows it; in an unchecked context 100 + 100 = 200 becomes -56.
          return (Enum)Enum.ToObject(enumType,
                                     (sbyte)(Convert.ToSByte(arg1) + Convert.ToSByte(arg2)));
        case TypeCode.Byte:
          return (Enum)Enum.ToObject(enumType,
                                     (byte)(Convert.ToByte(arg1) + Convert.ToByte(arg2)));
        case TypeCode.Int16:
          return (Enum)Enum.ToObject(enumType,
                                     (short)(Convert.ToInt16(arg1) + Convert.ToInt16(arg2)));
        case TypeCode.UInt16:
          return (Enum)Enum.ToObject(enumType,
                                     (ushort)(Convert.ToUInt16(arg1) + Convert.ToUInt16(arg2)));
        case TypeCode.Int32:
          // int, uint, long and ulong add in their own width, so an overflowing sum wraps in an
          // unchecked context and throws OverflowException in a checked one.
          return (Enum)Enum.ToObject(enumType, Convert.ToInt32(arg1) + Convert.ToInt32(arg2));
        case TypeCode.UInt32:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt32(arg1) + Convert.ToUInt32(arg2));
        case TypeCode.Int64:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt64(arg1) + Convert.ToInt64(arg2));
        case TypeCode.UInt64:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt64(arg1) + Convert.ToUInt64(arg2));
        // Reached only when the underlying type is none of the eight integer types handled above.
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Subtracts arg2's numeric value from arg1's and returns the difference as arg1's enum type,
    /// with the same operand rules as Add.
    /// </summary>
    public static Enum Subtract(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return (Enum)Enum.ToObject(enumType,
                                     (sbyte)(Convert.ToSByte(arg1) - Convert.ToSByte(arg2)));
        case TypeCode.Byte:
          // The byte difference is formed as int and then narrowed, so in an unchecked context 1 -
          // 2 = -1 becomes 255.
          return (Enum)Enum.ToObject(enumType,
                                     (byte)(Convert.ToByte(arg1) - Convert.ToByte(arg2)));
        case TypeCode.Int16:
          return (Enum)Enum.ToObject(enumType,
                                     (short)(Convert.ToInt16(arg1) - Convert.ToInt16(arg2)));
        case TypeCode.UInt16:
          return (Enum)Enum.ToObject(enumType,
                                     (ushort)(Convert.ToUInt16(arg1) - Convert.ToUInt16(arg2)));
        case TypeCode.Int32:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt32(arg1) - Convert.ToInt32(arg2));
        case TypeCode.UInt32:
          // Unsigned subtraction below zero wraps in an unchecked context, for example 1u - 2u
          // gives 4294967295, and throws OverflowException in a checked one.
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt32(arg1) - Convert.ToUInt32(arg2));
        case TypeCode.Int64:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt64(arg1) - Convert.ToInt64(arg2));
        case TypeCode.UInt64:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt64(arg1) - Convert.ToUInt64(arg2));
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Compares numeric values only, so two values of different enum types that carry the same
    /// number count as equal.
    /// </summary>
    public static bool AreEqual(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return Convert.ToSByte(arg1) == Convert.ToSByte(arg2);
        case TypeCode.Byte:
          return Convert.ToByte(arg1) == Convert.ToByte(arg2);
        case TypeCode.Int16:
          return Convert.ToInt16(arg1) == Convert.ToInt16(arg2);
        case TypeCode.UInt16:
          return Convert.ToUInt16(arg1) == Convert.ToUInt16(arg2);
        case TypeCode.Int32:
          return Convert.ToInt32(arg1) == Convert.ToInt32(arg2);
        case TypeCode.UInt32:
          return Convert.ToUInt32(arg1) == Convert.ToUInt32(arg2);
        case TypeCode.Int64:
          return Convert.ToInt64(arg1) == Convert.ToInt64(arg2);
        case TypeCode.UInt64:
          return Convert.ToUInt64(arg1) == Convert.ToUInt64(arg2);
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Returns the negation of the same numeric equality test AreEqual uses, with both operands
    /// converted to arg1's underlying type.
    /// </summary>
    public static bool AreNotEqual(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return !(Convert.ToSByte(arg1) == Convert.ToSByte(arg2));
        case TypeCode.Byte:
          return !(Convert.ToByte(arg1) == Convert.ToByte(arg2));
        case TypeCode.Int16:
          return !(Convert.ToInt16(arg1) == Convert.ToInt16(arg2));
        case TypeCode.UInt16:
          return !(Convert.ToUInt16(arg1) == Convert.ToUInt16(arg2));
        case TypeCode.Int32:
          return !(Convert.ToInt32(arg1) == Convert.ToInt32(arg2));
        case TypeCode.UInt32:
          return !(Convert.ToUInt32(arg1) == Convert.ToUInt32(arg2));
        case TypeCode.Int64:
          return !(Convert.ToInt64(arg1) == Convert.ToInt64(arg2));
        case TypeCode.UInt64:
          return !(Convert.ToUInt64(arg1) == Convert.ToUInt64(arg2));
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Tests arg1 &gt; arg2 on their numeric values in arg1's underlying type; signedness follows
    /// that type, so for an sbyte-based enum -1 is less than 0.
    /// </summary>
    public static bool IsGreater(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return Convert.ToSByte(arg1) > Convert.ToSByte(arg2);
        case TypeCode.Byte:
          return Convert.ToByte(arg1) > Convert.ToByte(arg2);
        case TypeCode.Int16:
          return Convert.ToInt16(arg1) > Convert.ToInt16(arg2);
        case TypeCode.UInt16:
          return Convert.ToUInt16(arg1) > Convert.ToUInt16(arg2);
        case TypeCode.Int32:
          return Convert.ToInt32(arg1) > Convert.ToInt32(arg2);
        case TypeCode.UInt32:
          return Convert.ToUInt32(arg1) > Convert.ToUInt32(arg2);
        case TypeCode.Int64:
          return Convert.ToInt64(arg1) > Convert.ToInt64(arg2);
        case TypeCode.UInt64:
          return Convert.ToUInt64(arg1) > Convert.ToUInt64(arg2);
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Tests arg1 &lt; arg2 numerically; equal values give false here and in IsGreater, and true in
    /// the two OrEqual variants.
    /// </summary>
    public static bool IsLess(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return Convert.ToSByte(arg1) < Convert.ToSByte(arg2);
        case TypeCode.Byte:
          return Convert.ToByte(arg1) < Convert.ToByte(arg2);
        case TypeCode.Int16:
          return Convert.ToInt16(arg1) < Convert.ToInt16(arg2);
        case TypeCode.UInt16:
          return Convert.ToUInt16(arg1) < Convert.ToUInt16(arg2);
        case TypeCode.Int32:
          return Convert.ToInt32(arg1) < Convert.ToInt32(arg2);
        case TypeCode.UInt32:
          return Convert.ToUInt32(arg1) < Convert.ToUInt32(arg2);
        case TypeCode.Int64:
          return Convert.ToInt64(arg1) < Convert.ToInt64(arg2);
        case TypeCode.UInt64:
          return Convert.ToUInt64(arg1) < Convert.ToUInt64(arg2);
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Tests arg1 &gt;= arg2 on numeric values converted to arg1's underlying type.
    /// </summary>
    public static bool IsGreaterOrEqual(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return Convert.ToSByte(arg1) >= Convert.ToSByte(arg2);
        case TypeCode.Byte:
          return Convert.ToByte(arg1) >= Convert.ToByte(arg2);
        case TypeCode.Int16:
          return Convert.ToInt16(arg1) >= Convert.ToInt16(arg2);
        case TypeCode.UInt16:
          return Convert.ToUInt16(arg1) >= Convert.ToUInt16(arg2);
        case TypeCode.Int32:
          return Convert.ToInt32(arg1) >= Convert.ToInt32(arg2);
        case TypeCode.UInt32:
          return Convert.ToUInt32(arg1) >= Convert.ToUInt32(arg2);
        case TypeCode.Int64:
          return Convert.ToInt64(arg1) >= Convert.ToInt64(arg2);
        case TypeCode.UInt64:
          return Convert.ToUInt64(arg1) >= Convert.ToUInt64(arg2);
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Tests arg1 &lt;= arg2 on numeric values converted to arg1's underlying type.
    /// </summary>
    public static bool IsLessOrEqual(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return Convert.ToSByte(arg1) <= Convert.ToSByte(arg2);
        case TypeCode.Byte:
          return Convert.ToByte(arg1) <= Convert.ToByte(arg2);
        case TypeCode.Int16:
          return Convert.ToInt16(arg1) <= Convert.ToInt16(arg2);
        case TypeCode.UInt16:
          return Convert.ToUInt16(arg1) <= Convert.ToUInt16(arg2);
        case TypeCode.Int32:
          return Convert.ToInt32(arg1) <= Convert.ToInt32(arg2);
        case TypeCode.UInt32:
          return Convert.ToUInt32(arg1) <= Convert.ToUInt32(arg2);
        case TypeCode.Int64:
          return Convert.ToInt64(arg1) <= Convert.ToInt64(arg2);
        case TypeCode.UInt64:
          return Convert.ToUInt64(arg1) <= Convert.ToUInt64(arg2);
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Bitwise AND of the two numeric values, returned as arg1's enum type; with flags such as Read
    /// = 1 and Write = 2, And(Read | Write, Write) computes 3 &amp; 2 and yields 2.
    /// </summary>
    public static Enum And(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          // The narrow types are promoted to int before the operator and cast back; AND, OR and
          // XOR set no bits beyond the original width, so the cast loses nothing.
          return (Enum)Enum.ToObject(enumType,
                                     (sbyte)(Convert.ToSByte(arg1) & Convert.ToSByte(arg2)));
        case TypeCode.Byte:
          return (Enum)Enum.ToObject(enumType,
                                     (byte)(Convert.ToByte(arg1) & Convert.ToByte(arg2)));
        case TypeCode.Int16:
          return (Enum)Enum.ToObject(enumType,
                                     (short)(Convert.ToInt16(arg1) & Convert.ToInt16(arg2)));
        case TypeCode.UInt16:
          return (Enum)Enum.ToObject(enumType,
                                     (ushort)(Convert.ToUInt16(arg1) & Convert.ToUInt16(arg2)));
        case TypeCode.Int32:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt32(arg1) & Convert.ToInt32(arg2));
        case TypeCode.UInt32:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt32(arg1) & Convert.ToUInt32(arg2));
        case TypeCode.Int64:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt64(arg1) & Convert.ToInt64(arg2));
        case TypeCode.UInt64:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt64(arg1) & Convert.ToUInt64(arg2));
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Bitwise OR of the two numeric values as arg1's enum type, for example 1 | 4 = 5, which need
    /// not be a defined member.
    /// </summary>
    public static Enum Or(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return (Enum)Enum.ToObject(enumType,
                                     (sbyte)(Convert.ToSByte(arg1) | Convert.ToSByte(arg2)));
        case TypeCode.Byte:
          return (Enum)Enum.ToObject(enumType,
                                     (byte)(Convert.ToByte(arg1) | Convert.ToByte(arg2)));
        case TypeCode.Int16:
          return (Enum)Enum.ToObject(enumType,
                                     (short)(Convert.ToInt16(arg1) | Convert.ToInt16(arg2)));
        case TypeCode.UInt16:
          return (Enum)Enum.ToObject(enumType,
                                     (ushort)(Convert.ToUInt16(arg1) | Convert.ToUInt16(arg2)));
        case TypeCode.Int32:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt32(arg1) | Convert.ToInt32(arg2));
        case TypeCode.UInt32:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt32(arg1) | Convert.ToUInt32(arg2));
        case TypeCode.Int64:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt64(arg1) | Convert.ToInt64(arg2));
        case TypeCode.UInt64:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt64(arg1) | Convert.ToUInt64(arg2));
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Bitwise XOR as arg1's enum type; it toggles arg2's bits in arg1, so 5 ^ 4 = 1 and 1 ^ 4 = 5.
    /// </summary>
    public static Enum Xor(Enum arg1, Enum arg2) {
      if (arg1 == null)
        throw new ArgumentNullException("arg1");
      if (arg2 == null)
        throw new ArgumentNullException("arg2");
      Type enumType = arg1.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return (Enum)Enum.ToObject(enumType,
                                     (sbyte)(Convert.ToSByte(arg1) ^ Convert.ToSByte(arg2)));
        case TypeCode.Byte:
          return (Enum)Enum.ToObject(enumType,
                                     (byte)(Convert.ToByte(arg1) ^ Convert.ToByte(arg2)));
        case TypeCode.Int16:
          return (Enum)Enum.ToObject(enumType,
                                     (short)(Convert.ToInt16(arg1) ^ Convert.ToInt16(arg2)));
        case TypeCode.UInt16:
          return (Enum)Enum.ToObject(enumType,
                                     (ushort)(Convert.ToUInt16(arg1) ^ Convert.ToUInt16(arg2)));
        case TypeCode.Int32:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt32(arg1) ^ Convert.ToInt32(arg2));
        case TypeCode.UInt32:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt32(arg1) ^ Convert.ToUInt32(arg2));
        case TypeCode.Int64:
          return (Enum)Enum.ToObject(enumType, Convert.ToInt64(arg1) ^ Convert.ToInt64(arg2));
        case TypeCode.UInt64:
          return (Enum)Enum.ToObject(enumType, Convert.ToUInt64(arg1) ^ Convert.ToUInt64(arg2));
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Returns the bitwise complement of a single enum value in its own type, flipping every bit of
    /// the underlying width.
    /// </summary>
    public static Enum Complement(Enum arg) {
      if (arg == null)
        throw new ArgumentNullException("arg");
      Type enumType = arg.GetType();
      Type enumVar = Enum.GetUnderlyingType(enumType);
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          return (Enum)Enum.ToObject(enumType, (sbyte)~Convert.ToSByte(arg));
        case TypeCode.Byte:
          // ~ on a byte works on the promoted int, so 15 gives -16, and the byte cast keeps the
          // low eight bits, 240; the casts on the other narrow types work the same way.
          return (Enum)Enum.ToObject(enumType, (byte)~Convert.ToByte(arg));
        case TypeCode.Int16:
          return (Enum)Enum.ToObject(enumType, (short)~Convert.ToInt16(arg));
        case TypeCode.UInt16:
          return (Enum)Enum.ToObject(enumType, (ushort)~Convert.ToUInt16(arg));
        case TypeCode.Int32:
          return (Enum)Enum.ToObject(enumType, ~Convert.ToInt32(arg));
        case TypeCode.UInt32:
          return (Enum)Enum.ToObject(enumType, ~Convert.ToUInt32(arg));
        case TypeCode.Int64:
          return (Enum)Enum.ToObject(enumType, ~Convert.ToInt64(arg));
        case TypeCode.UInt64:
          return (Enum)Enum.ToObject(enumType, ~Convert.ToUInt64(arg));
        default:
          throw new ArgumentException(ProMessage.GetMessage(BRMsg.brMSG004));
      }
    }

    /// <summary>
    /// Loads the enum type named by enumName, throwing if it cannot be resolved, and returns its
    /// member names joined by commas with no spaces. The result is an empty string when the enum
    /// has no members; for members A, B and C it is "A,B,C". Type.GetType searches only the calling
    /// assembly and the core library unless the name is assembly-qualified.
    /// </summary>
    public static Object GetEnumNames(String enumName) {
      Type eType = Type.GetType(enumName, true);
      String[] enumNames = eType.GetEnumNames();
      String formatted = "";
      // The first element is written without a separator so that only inner positions get commas.
      if (enumNames.Length > 0) {
        formatted = enumNames[0];
        for (int i = 1; i < enumNames.Length; i++)
          formatted += "," + enumNames[i];
      }

      return formatted;
    }

    /// <summary>
    /// Returns the enum's member values as decimal numbers joined by commas, in the order
    /// Type.GetEnumValues returns them, or an empty string when there are none.
    /// </summary>
    public static Object GetEnumValues(String enumName) {
      Type eType = Type.GetType(enumName, true);
      Array values = eType.GetEnumValues();
      String formatted = "";
      if (values.Length > 0) {
        // Format with "d" writes the underlying number rather than the member name, so a member
        // with value 4 contributes "4".
        formatted = Enum.Format(eType, values.GetValue(0), "d");
        for (int i = 1; i < values.Length; i++)
          formatted += "," + Enum.Format(eType, values.GetValue(i), "d");
      }

      return formatted;
    }

    /// <summary>
    /// Returns the name of the member whose value is val in the enum named by enumName, or null
    /// when no member has that value.
    /// </summary>
    public static Object GetEnumName(String enumName, Int64 val) {
      Type eType = Type.GetType(enumName, true);
      Type enumVar = Enum.GetUnderlyingType(eType);
      Object underlyingVal = null;
      // The Int64 argument is converted to the exact underlying type, because Type.GetEnumName
      // expects a value of the enum or its underlying type. A val outside that type's range, such
      // as 300 for a byte-based enum, makes Convert throw OverflowException.
      switch (Type.GetTypeCode(enumVar)) {
        case TypeCode.SByte:
          underlyingVal = Convert.ToSByte(val);
          break;
        case TypeCode.Byte:
          underlyingVal = Convert.ToByte(val);
          break;
        case TypeCode.Int16:
          underlyingVal = Convert.ToInt16(val);
          break;
        case TypeCode.UInt16:
          underlyingVal = Convert.ToUInt16(val);
          break;
        case TypeCode.Int32:
          underlyingVal = Convert.ToInt32(val);
          break;
        case TypeCode.UInt32:
          underlyingVal = Convert.ToUInt32(val);
          break;
        case TypeCode.Int64:
          underlyingVal = Convert.ToInt64(val);
          break;
        case TypeCode.UInt64:
          underlyingVal = Convert.ToUInt64(val);
          break;
      }

      return eType.GetEnumName(underlyingVal);
    }

    /// <summary>
    /// Returns the numeric value of a named member as Int64; for a member with value 5 the parse
    /// yields that member, "d" formats it as "5", and the conversion gives 5.
    /// </summary>
    public static Object GetEnumVal(String enumName, String memberName) {
      Type eType = Type.GetType(enumName, true);
      // Enum.Parse is case-sensitive in this overload and throws ArgumentException when memberName
      // matches nothing; it also accepts a comma-separated list of names or a numeric string.
      Object result = Enum.Parse(eType, memberName);
      // Going through the decimal string gives one path for every underlying type; a ulong value
      // above Int64.MaxValue makes Convert.ToInt64 throw OverflowException.
      return Convert.ToInt64(Enum.Format(eType, result, "d"));
    }
  }  // end of EnumHelper class
}  // end of Progress.Util namespace
