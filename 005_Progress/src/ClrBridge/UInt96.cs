/*
 * Represents an unsigned 96-bit integer as three 32-bit limbs, most significant first, with
 * arithmetic, comparison, bit access and conversions. Equals, CompareTo and every comparison
 * operator go through Compare. Addition, subtraction, shifts and GetBit/SetBit are the pieces that
 * multiplication and the bit-by-bit Divide are built from. Formatting and float conversion go
 * through System.Decimal, whose 96-bit integer mantissa holds every value exactly. + and - throw
 * when a result leaves the range 0 to 2^96 − 1, and the narrowing conversions throw
 * OverflowException when the value does not fit.
 */
using System;

namespace Progress.ClrBridge {
   /// <summary>
   /// A 96 bit unsigned integer
   /// </summary>
   [Serializable()]
   public struct UInt96:IFormattable, IComparable
   {
      public static readonly UInt96 Zero = (UInt96)0;
      public static readonly UInt96 One = (UInt96)1;
      /// <summary>
      /// All three limbs at 4294967295 give 2^96 − 1, the largest representable value.
      /// </summary>
      public static readonly UInt96 MaxValue = new UInt96(4294967295, 4294967295, 4294967295);
      /// <summary>
      /// Equal to Zero, since the type has no negative values.
      /// </summary>
      public static readonly UInt96 MinValue = (UInt96)0;

      /// <summary>
      /// The value is higher·2^64 + medial·2^32 + lesser.
      /// </summary>
      private UInt32 higher;
      private UInt32 medial;
      private UInt32 lesser;

      /// <summary>
      /// In an unchecked context a negative argument keeps its two's-complement low 32 bits, so -1
      /// becomes 4294967295.
      /// </summary>
      public UInt96(int value)
      {
         lesser = (UInt32)value;
         medial = 0;
         higher = 0;
      }

      public UInt96(uint value)
      {
         lesser = value;
         medial = 0;
         higher = 0;
      }

      /// <summary>
      /// value &gt;&gt; 32 is an arithmetic shift, so a negative long fills medial with sign bits:
      /// -1L gives 4294967295 in both medial and lesser.
      /// </summary>
      public UInt96(long value)
      {
         lesser = (UInt32) value;
         medial = (UInt32) (value >> 32);
         higher = 0;
      }

      
      public UInt96(ulong value)
      {
         lesser = (UInt32)value;
         medial = (UInt32)(value >> 32);
         higher = 0;
      }

      public UInt96(byte value)
      {
         lesser = (UInt32)value;
         medial = 0;
         higher = 0;
      }

      public UInt96(sbyte value)
      {
         lesser = (UInt32)value;
         medial = 0;
         higher = 0;
      }

      public UInt96(UInt32 higher, UInt32 medial, UInt32 lesser)
      {
         this.lesser = lesser;
         this.medial = medial;
         this.higher = higher;
      }

      /// <summary>
      /// Compares limb by limb from higher down to lesser, which matches numeric order because each
      /// limb is unsigned. It returns -1, 0 or 1.
      /// </summary>
      public static Int32 Compare(UInt96 arg1, UInt96 arg2)
      {
         if (arg1.higher < arg2.higher)
            return -1;
         if (arg1.higher > arg2.higher)
            return 1;

         if (arg1.higher == arg2.higher) {
            if (arg1.medial < arg2.medial)
               return -1;
            if (arg1.medial > arg2.medial)
               return 1;

            if (arg1.medial == arg2.medial) {
               if (arg1.lesser < arg2.lesser)
                  return -1;
               if (arg1.lesser > arg2.lesser)
                  return 1;
            }
         }
         return 0;
      }

      /// <summary>
      /// Null sorts before any value. An argument that is not a UInt96 is rejected instead of being
      /// converted.
      /// </summary>
      public int CompareTo(object intval)
      {
         if (intval == null)
            return 1;
         if (!(intval is UInt96))
            throw new System.ArgumentException("Argument must be a UInt96");
         return Compare(this, (UInt96)intval);
      }

      public override bool Equals(object value)
      {
         if (!(value is UInt96))
            return false;
         return Compare(this, (UInt96)value) == 0;
      }


      /// <summary>
      /// XORs the three limbs. Equal values always share a hash because Equals compares the same
      /// limbs.
      /// </summary>
      public override int GetHashCode()
      {
         return (int)(lesser ^ medial ^ higher);
      }

      public override String ToString()
      {
         return ToString(null, null);
      }

      public String ToString(String format)
      {
         return ToString(format, null);
      }

      public String ToString(String format, IFormatProvider provider)
      {
         // With scale 0 and isNegative false, Decimal's lo/mid/hi constructor yields exactly this
         // integer. The int casts only pass each limb's bits through.
         Decimal d = new Decimal((int)lesser, (int)medial, (int)higher, false, 0);
         return (d.ToString(format, provider));
      }

      /// <summary>
      /// Indexing starts at the most significant end: 0–31 address higher, 32–63 medial, and 64
      /// onward lesser. The mask is 0x80000000 shifted right by index % 32, so index 70 uses
      /// 0x02000000 in lesser. This order is what lets Divide walk from the top bit down.
      /// </summary>
      public bool GetBit(int index)
      {
         bool result;
         UInt32 bitMask = (UInt32)0x80000000 >> (index % 32);

         if (index < 32) {
            result = (higher & bitMask) != 0;
         } else if (index < 64) {
            result = (medial & bitMask) != 0;
         } else {
            result = (lesser & bitMask) != 0;
         }

         return result;
      }

      /// <summary>
      /// Uses GetBit's indexing. Because the struct is mutated in place, the call only has an
      /// effect on a variable. When clearing, the inverted mask zeros just the chosen bit and keeps
      /// every other one.
      /// </summary>
      public void SetBit(int index, bool value)
      {
         UInt32 bitMask = (UInt32)0x80000000 >> (index % 32);

         if (!value)
            bitMask = ~bitMask;

         if (index < 32) {
            higher = (value ? higher | bitMask : higher & bitMask);
         } else {
            if (index < 64) {
               medial = (value ? medial | bitMask : medial & bitMask);
            } else {
               lesser = (value ? lesser | bitMask : lesser & bitMask);
            }
         }
      }

      public static byte ToByte(UInt96 intval)
      {
         // Rejects any nonzero upper limb first. Convert.ToByte then throws OverflowException if
         // lesser exceeds 255.
         if (intval.higher > 0 || intval.medial > 0)
            throw new System.OverflowException("Byte Overflow");
         return Convert.ToByte(intval.lesser);
      }

      public static sbyte ToSByte(UInt96 intval)
      {
         if (intval.higher > 0 || intval.medial > 0)
            throw new System.OverflowException("SByte Overflow");
         return Convert.ToSByte(intval.lesser);
      }

      public static short ToInt16(UInt96 intval)
      {
         if (intval.higher > 0 || intval.medial > 0)
            throw new System.OverflowException("Int16 Overflow");
         return Convert.ToInt16(intval.lesser);
      }

      public static int ToInt32(UInt96 intval)
      {
         if (intval.higher > 0 || intval.medial > 0)
            throw new System.OverflowException("Int32 Overflow");
         return Convert.ToInt32(intval.lesser);
      }

      public static long ToInt64(UInt96 intval)
      {
         // Only higher has to be zero, since medial and lesser together fill 64 bits.
         // Convert.ToInt64 still throws when that ulong exceeds long.MaxValue, for example when
         // medial is 0x80000000.
         if (intval.higher > 0)
            throw new System.OverflowException("Int64 Overflow");
         ulong temp = (ulong)intval.medial << 32 | intval.lesser;
         return Convert.ToInt64(temp);
      }

      public static ushort ToUInt16(UInt96 intval)
      {
         // ToUInt32 performs the upper-limb check; anything above 65535 is then rejected here.
         uint temp = ToUInt32(intval);
         if ((temp < (uint)0) || (temp > (uint)ushort.MaxValue))
            throw new OverflowException("UInt16 Overflow");
         return ((ushort)temp);
      }

      public static uint ToUInt32(UInt96 intval)
      {
         if (intval.higher > 0 || intval.medial > 0)
            throw new System.OverflowException("UInt32 Overflow");
         return intval.lesser;
      }

      public static ulong ToUInt64(UInt96 intval)
      {
         if (intval.higher > 0)
            throw new System.OverflowException("UInt64 Overflow");
         return (ulong)intval.medial << 32 | intval.lesser;
      }

      public static float ToSingle(UInt96 intval)
      {
         // Goes through Decimal, as ToString does, so all 96 bits feed the float and not just the
         // low limbs.
         return (float)new Decimal((int)intval.lesser, (int)intval.medial, (int)intval.higher, false, 0);
      }

      public String ToString(IFormatProvider provider)
      {
         return ToString(null, provider);
      }

      public static implicit operator UInt96(byte bval)
      {
         return new UInt96(bval);
      }

      /// <summary>
      /// These implicit conversions let integer literals mix with UInt96, as in Divide's remainder
      /// + 1. Negative inputs follow the constructors' bit handling.
      /// </summary>
      public static implicit operator UInt96(Int32 intval)
      {
         return new UInt96(intval);
      }

      public static implicit operator UInt96(UInt32 intval)
      {
         return new UInt96(intval);
      }

      public static implicit operator UInt96(Int64 intval)
      {
         return new UInt96(intval);
      }

      public static implicit operator UInt96(UInt64 intval)
      {
         return new UInt96(intval);
      }

      public static explicit operator byte(UInt96 intval)
      {
         return ToByte(intval);
      }
      public static UInt96 operator +(UInt96 intval)
      {
         return intval;
      }
      public static UInt96 operator -(UInt96 intval)
      {
         return intval;
      }
      /// <summary>
      /// Built on + and -, so incrementing MaxValue throws OverflowException and decrementing Zero
      /// throws ArithmeticException.
      /// </summary>
      public static UInt96 operator ++(UInt96 intval)
      {
         return intval + One;
      }
      public static UInt96 operator --(UInt96 intval)
      {
         return intval - One;
      }

      /// <summary>
      /// Adds limb by limb in 64-bit arithmetic. Each sum is at most 2^33 − 1, so sum &gt;&gt; 32
      /// is a carry of 0 or 1. For example, lesser 0xFFFFFFFF plus 1 gives sum 2^32, so lesser
      /// becomes 0 and 1 carries into medial. A carry left over after higher means the result needs
      /// 97 bits.
      /// </summary>
      public static UInt96 operator +(UInt96 arg1, UInt96 arg2)
      {
         UInt96 result = new UInt96();
         Int64 sum = (Int64)arg1.lesser + (Int64)arg2.lesser;
         Int64 carry = sum >> 32;
         result.lesser = (UInt32)(sum & 0x0FFFFFFFF);

         sum = (Int64)arg1.medial + (Int64)arg2.medial + carry;
         carry = sum >> 32;
         result.medial = (UInt32)(sum & 0x0FFFFFFFF);

         sum = (Int64)arg1.higher + (Int64)arg2.higher + carry;
         carry = sum >> 32;
         result.higher = (UInt32)(sum & 0x0FFFFFFFF);

         if (carry > 0)
         {
            throw new System.OverflowException("Overflow UInt96");
         }

         return result;
      }

      /// <summary>
      /// A negative limb difference sets borrow to 1, and the mask keeps the difference's low 32
      /// bits. For 2^32 − 1, lesser gives -1, which becomes 0xFFFFFFFF with a borrow, and medial
      /// gives 1 − 0 − 1 = 0. A borrow left over after higher means the result would be negative.
      /// </summary>
      public static UInt96 operator -(UInt96 arg1, UInt96 arg2)
      {
         UInt96 result = new UInt96();

         Int64 diff = (Int64)arg1.lesser - (Int64)arg2.lesser;
         Int64 borrow = (diff < 0 ? 1 : 0);
         result.lesser = (UInt32)(diff & 0x0FFFFFFFF);

         diff = (Int64)arg1.medial - (Int64)arg2.medial - borrow;
         borrow = (diff < 0 ? 1 : 0);
         result.medial = (UInt32)(diff & 0x0FFFFFFFF);

         diff = (Int64)arg1.higher - (Int64)arg2.higher - borrow;
         borrow = (diff < 0 ? 1 : 0);
         result.higher = (UInt32)(diff & 0x0FFFFFFFF);

         if (borrow > 0)
         {
            throw new System.ArithmeticException("Underflow UInt96");
         }

         return result;
      }

      /// <summary>
      /// Adds 32×32-bit partial products, each exact in a ulong, each shifted by the sum of its two
      /// limbs' positions: 0, 32 or 64. Every += goes through the checking + operator.
      /// </summary>
      public static UInt96 operator *(UInt96 arg1, UInt96 arg2)
      {
         UInt96 product = 0;
         UInt96 temp;
         temp = (UInt96)((ulong)arg1.lesser * arg2.lesser);
         product += temp;

         temp = (UInt96)((ulong)arg1.medial * arg2.lesser);
         product += temp << 32;

         temp = (UInt96)((ulong)arg1.higher * arg2.lesser);
         product += temp << 64;

         temp = (UInt96)((ulong)arg1.lesser * arg2.medial);
         product += temp << 32;

         temp = (UInt96)((ulong)arg1.medial * arg2.medial);
         product += temp << 64;

         temp = (UInt96)((ulong)arg1.lesser * arg2.higher);
         product += temp << 64;

         return product;
      }

      /// <summary>
      /// Performs binary long division from the most significant bit down. Each step brings the
      /// next dividend bit into remainder, subtracts divisor when it fits, and records that as the
      /// matching quotient bit. For 7 / 2, bits 93–95 produce remainder 1, then 3 reduced to 1
      /// twice, which sets quotient bits 94 and 95. The result is quotient 3, remainder 1.
      /// </summary>
      private static UInt96 Divide(UInt96 dividend, UInt96 divisor, out UInt96 remainder)
      {
         UInt96 result = 0;

         // This check comes before the zero-dividend shortcut, so 0 / 0 still throws.
         if (divisor == (UInt96)0)
            throw new DivideByZeroException();

         if (dividend == (UInt96)0)
         {
            remainder = Zero;
            return Zero;
         }

         remainder = 0;
         for (int i = 0; i < 96; i++)
         {
            // Adding the bit acts as an OR, because the previous left shift left the low bit
            // clear.
            remainder = remainder + (dividend.GetBit(i) ? 1 : 0);
            bool shift = remainder >= divisor;
            result.SetBit(i, shift);
            if (shift)
               remainder -= divisor;
            // The shift is skipped after bit 95 so the final remainder is not doubled. A zero
            // remainder is left alone because shifting it changes nothing.
            if (i != 95 && remainder != 0)
               remainder <<= 1;
         }
         return result;
      }

      public static UInt96 operator /(UInt96 arg1, UInt96 arg2)
      {
         UInt96 remainder;
         return Divide(arg1, arg2, out remainder);
      }

      /// <summary>
      /// Runs the full division and keeps only the remainder.
      /// </summary>
      public static UInt96 operator %(UInt96 arg1, UInt96 arg2)
      {
         UInt96 remainder;
         Divide(arg1, arg2, out remainder);
         return remainder;
      }

      /// <summary>
      /// Equality operator
      /// </summary>
      /// <param name="arg1">First value</param>
      /// <param name="arg2">Second value</param>
      /// <returns>true if value is equal</returns>
      public static bool operator ==(UInt96 arg1, UInt96 arg2)
      {
         return Compare(arg1, arg2) == 0;
      }

      /// <summary>
      /// Not equality operator
      /// </summary>
      /// <param name="arg1">First value</param>
      /// <param name="arg2">Second value</param>
      /// <returns>true if value is not equal</returns>
      public static bool operator !=(UInt96 arg1, UInt96 arg2)
      {
         return Compare(arg1, arg2) != 0;
      }

      public static bool operator <(UInt96 arg1, UInt96 arg2)
      {
         return Compare(arg1, arg2) < 0;
      }

      public static bool operator <=(UInt96 arg1, UInt96 arg2)
      {
         return Compare(arg1, arg2) <= 0;
      }

      public static bool operator >(UInt96 arg1, UInt96 arg2)
      {
         return Compare(arg1, arg2) > 0;
      }

      public static bool operator >=(UInt96 arg1, UInt96 arg2)
      {
         return Compare(arg1, arg2) >= 0;
      }

      public static UInt96 operator <<(UInt96 arg, Int32 count)
      {
         UInt96 result = (UInt96)0;
         // C# masks a uint shift count to its low five bits. That is why counts 0, 32 and 64 get
         // their own branches: with count 0, the general branch's lesser >> 32 − count would shift
         // by 0 rather than 32.
         if (count == 32)
         {
            result.lesser = 0;
            result.medial = arg.lesser;
            result.higher = arg.medial;
         }
         else if (count == 0)
         {
            result.lesser = arg.lesser;
            result.medial = arg.medial;
            result.higher = arg.higher;
         }
         else if (count == 64)
         {
            result.lesser = 0;
            result.medial = 0;
            result.higher = arg.lesser;
         }
         else if (count < 32)
         {
            result.lesser = arg.lesser << count;
            // Subtraction binds tighter than the shift operators. With count 8, medial receives
            // medial << 8 plus lesser's top 8 bits, taken as lesser >> 24.
            result.medial =
               arg.medial << count |
               arg.lesser >> 32 - count;
            result.higher =
               arg.higher << count |
               arg.medial >> 32 - count;
         }
         else if (count < 64)
         {
            // For counts 33 to 63 lesser empties, and each lower limb moves up one place, shifted
            // by count − 32.
            result.lesser = 0;
            result.medial = arg.lesser << count - 32;
            result.higher =
               arg.medial << count - 32 |
               arg.lesser >> 64 - count;
         }
         else if (count < 96)
         {
            result.lesser = 0;
            result.medial = 0;
            result.higher = arg.lesser << count - 64;
         }
         else
         {
            // Shifting by 96 or more clears every bit.
            result.higher = 0;
            result.medial = 0;
            result.lesser = 0;
         }
         return result;
      }
   }
}
