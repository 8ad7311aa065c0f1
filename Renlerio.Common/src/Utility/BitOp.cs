/*
 * Sets, clears, flips and tests bit masks on int, long, uint and ulong values, with an overload
 * for each mask type from byte up to ulong, plus BitField.Bit. The setting, clearing and toggling
 * methods write the new value back through the ref parameter and also return it, so a call can sit
 * inside an expression. Narrower masks are widened before they are combined. The overloads differ
 * in whether a signed mask is first reinterpreted at its unsigned width, and that decides how many
 * of the value's bits a negative mask can reach. The test methods check for any, all, or exactly
 * one of the mask's bits; the exactly-one checks share one bit scanner.
 */
using System;
using System.Runtime.CompilerServices;
using Renlerio.Common.Utility;

namespace Renlerio.Core.Utility
{
    /// <summary>
    /// Marked as not CLS-compliant because the public signatures take and return uint, ulong and
    /// ushort.
    /// </summary>
    [CLSCompliant(false)]
    public static class BitOp
    {
        #region Bit Toggle On
        /// <summary>
        /// BitField.Bit is cast to the value's own width so its bits land at the same positions;
        /// every group below repeats this pattern for each value type.
        /// </summary>
        public static int SetOn(ref int value, BitField.Bit bits)
        {
            return value |= (int)bits;
        }

        public static int SetOn(ref int value, byte bits)
        {
            return value |= bits;
        }

        public static int SetOn(ref int value, short bits)
        {
            // The cast to ushort stops sign extension: a short of -32768 (0x8000) ORs in only
            // 0x8000, not 0xFFFF8000, so only the low 16 bits can be turned on.
            return value |= (ushort)bits;
        }

        public static int SetOn(ref int value, ushort bits)
        {
            return value |= bits;
        }

        public static int SetOn(ref int value, int bits)
        {
            return value |= bits;
        }


        public static long SetOn(ref long value, BitField.Bit bits)
        {
            return value |= (long)bits;
        }

        public static long SetOn(ref long value, byte bits)
        {
            return value |= bits;
        }

        public static long SetOn(ref long value, short bits)
        {
            return value |= (ushort)bits;
        }

        public static long SetOn(ref long value, ushort bits)
        {
            return value |= bits;
        }

        public static long SetOn(ref long value, int bits)
        {
            // Going through uint keeps a negative int from filling the upper half: a mask of -1
            // sets bits 0 to 31 of the long and leaves bits 32 to 63 as they were.
            return value |= (uint)bits;
        }

        public static long SetOn(ref long value, uint bits)
        {
            return value |= bits;
        }

        public static long SetOn(ref long value, long bits)
        {
            return value |= bits;
        }


        public static uint SetOn(ref uint value, BitField.Bit bits)
        {
            return value |= (uint)bits;
        }

        public static uint SetOn(ref uint value, byte bits)
        {
            return value |= bits;
        }

        public static uint SetOn(ref uint value, short bits)
        {
            return value |= (ushort)bits;
        }

        public static uint SetOn(ref uint value, ushort bits)
        {
            return value |= bits;
        }

        public static uint SetOn(ref uint value, int bits)
        {
            // In C#, uint | int widens to long, so the value is reinterpreted as int and the
            // result cast back to keep 32 bits; a mask of -1 sets all 32 bits.
            return value = (uint)((int)value | bits);
        }

        public static uint SetOn(ref uint value, uint bits)
        {
            return value |= bits;
        }


        public static ulong SetOn(ref ulong value, BitField.Bit bits)
        {
            return value |= (ulong)bits;
        }

        public static ulong SetOn(ref ulong value, byte bits)
        {
            return value |= bits;
        }

        public static ulong SetOn(ref ulong value, short bits)
        {
            return value |= (ushort)bits;
        }

        public static ulong SetOn(ref ulong value, ushort bits)
        {
            return value |= bits;
        }

        public static ulong SetOn(ref ulong value, int bits)
        {
            return value |= (uint)bits;
        }

        public static ulong SetOn(ref ulong value, uint bits)
        {
            return value |= bits;
        }

        public static ulong SetOn(ref ulong value, long bits)
        {
            // C# defines no | between ulong and long, so both go through long, which keeps the
            // 64-bit pattern; a mask of -1 sets every bit.
            return value = (ulong)((long)value | bits);
        }

        public static ulong SetOn(ref ulong value, ulong bits)
        {
            return value |= bits;
        }
        #endregion

        #region Bit Toggle Off
        public static int SetOff(ref int value, BitField.Bit bits)
        {
            // Clearing ANDs the value with the mask's complement: a mask of 0x5 keeps every bit
            // except bits 0 and 2.
            return value &= ~(int)bits;
        }

        public static int SetOff(ref int value, byte bits)
        {
            // Applying ~ to a byte yields an int, so the complement already spans 32 bits: a mask
            // of 0x01 becomes 0xFFFFFFFE and only bit 0 is cleared.
            return value &= ~bits;
        }

        public static int SetOff(ref int value, short bits)
        {
            return value &= ~bits;
        }

        public static int SetOff(ref int value, ushort bits)
        {
            return value &= ~bits;
        }

        public static int SetOff(ref int value, int bits)
        {
            return value &= ~bits;
        }


        public static long SetOff(ref long value, BitField.Bit bits)
        {
            return value &= ~(long)bits;
        }

        public static long SetOff(ref long value, byte bits)
        {
            return value &= ~bits;
        }

        public static long SetOff(ref long value, short bits)
        {
            return value &= ~bits;
        }

        public static long SetOff(ref long value, ushort bits)
        {
            return value &= ~bits;
        }

        public static long SetOff(ref long value, int bits)
        {
            return value &= ~bits;
        }

        public static long SetOff(ref long value, uint bits)
        {
            // Widening to long before ~ matters here: ~1u is 0xFFFFFFFE, which would zero-extend
            // and also clear bits 32 to 63, while ~(long)1 keeps them.
            return value &= ~(long)bits;
        }

        public static long SetOff(ref long value, long bits)
        {
            return value &= ~bits;
        }


        public static uint SetOff(ref uint value, BitField.Bit bits)
        {
            return value &= ~(uint)bits;
        }

        public static uint SetOff(ref uint value, byte bits)
        {
            // ~bits is an int, and uint & int widens to long, so the value is handled as int and
            // cast back; the complement of a byte mask keeps every bit above bit 7.
            return value = (uint)((int)value & ~bits);
        }

        public static uint SetOff(ref uint value, short bits)
        {
            return value = (uint)((int)value & ~bits);
        }

        public static uint SetOff(ref uint value, ushort bits)
        {
            return value = (uint)((int)value & ~bits);
        }

        public static uint SetOff(ref uint value, int bits)
        {
            return value = (uint)((int)value & ~bits);
        }

        public static uint SetOff(ref uint value, uint bits)
        {
            return value &= ~bits;
        }


        public static ulong SetOff(ref ulong value, BitField.Bit bits)
        {
            // C# has no & between ulong and long, so the value and mask go through long, which
            // preserves the 64-bit pattern.
            return value = (ulong)((long)value & ~(long)bits);
        }

        public static ulong SetOff(ref ulong value, byte bits)
        {
            // Converting to ulong before ~ gives a 64-bit complement, so bits 8 to 63 survive.
            return value &= ~(ulong)bits;
        }

        public static ulong SetOff(ref ulong value, short bits)
        {
            return value = (ulong)((long)value & ~(long)bits);
        }

        public static ulong SetOff(ref ulong value, ushort bits)
        {
            return value &= ~(ulong)bits;
        }

        public static ulong SetOff(ref ulong value, int bits)
        {
            return value = (ulong)((long)value & ~(long)bits);
        }

        public static ulong SetOff(ref ulong value, uint bits)
        {
            return value &= ~(ulong)bits;
        }

        public static ulong SetOff(ref ulong value, long bits)
        {
            return value = (ulong)((long)value & ~bits);
        }

        public static ulong SetOff(ref ulong value, ulong bits)
        {
            return value &= ~bits;
        }
        #endregion

        #region Toggle Bit
        public static int Toggle(ref int value, BitField.Bit bits)
        {
            // XOR flips each mask bit: 0b1010 toggled with 0b0011 gives 0b1001, and toggling with
            // the same mask twice restores the value.
            return value ^= (int)bits;
        }

        public static int Toggle(ref int value, byte bits)
        {
            return value ^= bits;
        }

        public static int Toggle(ref int value, short bits)
        {
            return value ^= bits;
        }

        public static int Toggle(ref int value, ushort bits)
        {
            return value ^= bits;
        }

        public static int Toggle(ref int value, int bits)
        {
            return value ^= bits;
        }


        public static long Toggle(ref long value, BitField.Bit bits)
        {
            return value ^= (long)bits;
        }

        public static long Toggle(ref long value, byte bits)
        {
            return value ^= bits;
        }

        public static long Toggle(ref long value, short bits)
        {
            // As in SetOn, the ushort cast keeps a negative short mask to the low 16 bits.
            return value ^= (ushort)bits;
        }

        public static long Toggle(ref long value, ushort bits)
        {
            return value ^= bits;
        }

        public static long Toggle(ref long value, int bits)
        {
            // The uint cast limits a negative int mask to bits 0 to 31 of the long.
            return value ^= (uint)bits;
        }

        public static long Toggle(ref long value, uint bits)
        {
            return value ^= bits;
        }

        public static long Toggle(ref long value, long bits)
        {
            return value ^= bits;
        }

        public static uint Toggle(ref uint value, BitField.Bit bits)
        {
            return value ^= (uint)bits;
        }

        public static uint Toggle(ref uint value, byte bits)
        {
            return value ^= bits;
        }

        public static uint Toggle(ref uint value, short bits)
        {
            // uint ^ short would widen to long, so the value goes through int and back; a short
            // mask of -1 sign-extends and flips all 32 bits.
            return value = (uint)((int)value ^ bits);
        }

        public static uint Toggle(ref uint value, ushort bits)
        {
            return value ^= bits;
        }

        public static uint Toggle(ref uint value, int bits)
        {
            return value = (uint)((int)value ^ bits);
        }

        public static uint Toggle(ref uint value, uint bits)
        {
            return value ^= bits;
        }


        public static ulong Toggle(ref ulong value, BitField.Bit bits)
        {
            return value ^= (ulong)bits;
        }

        public static ulong Toggle(ref ulong value, byte bits)
        {
            return value ^= bits;
        }

        public static ulong Toggle(ref ulong value, short bits)
        {
            return value ^= (ushort)bits;
        }

        public static ulong Toggle(ref ulong value, ushort bits)
        {
            return value ^= bits;
        }

        public static ulong Toggle(ref ulong value, int bits)
        {
            return value ^= (uint)bits;
        }

        public static ulong Toggle(ref ulong value, uint bits)
        {
            return value ^= bits;
        }

        public static ulong Toggle(ref ulong value, long bits)
        {
            // No ^ exists between ulong and long, so both are handled as long and the 64-bit
            // result cast back.
            return value = (ulong)((long)value ^ bits);
        }

        public static ulong Toggle(ref ulong value, ulong bits)
        {
            return value ^= bits;
        }
        #endregion

        #region IsAnySet
        /// <summary>
        /// True when value and mask share at least one set bit; an empty mask always gives false.
        /// </summary>
        public static bool IsAnySet(ref int value, BitField.Bit bits)
        {
            return (value & (int)bits) != 0;
        }

        public static bool IsAnySet(ref int value, byte bits)
        {
            // Testing > 0 is enough because masking with a byte leaves a result from 0 to 255; the
            // int-mask overloads use != 0 because a shared bit 31 makes the result negative.
            return (value & bits) > 0;
        }

        public static bool IsAnySet(ref int value, short bits)
        {
            return (value & (ushort)bits) > 0;
        }

        public static bool IsAnySet(ref int value, ushort bits)
        {
            return (value & bits) > 0;
        }

        public static bool IsAnySet(ref int value, int bits)
        {
            return (value & bits) != 0;
        }


        public static bool IsAnySet(ref long value, BitField.Bit bits)
        {
            return (value & (long)bits) != 0;
        }

        public static bool IsAnySet(ref long value, byte bits)
        {
            return (value & bits) > 0L;
        }

        public static bool IsAnySet(ref long value, short bits)
        {
            return (value & (ushort)bits) > 0L;
        }

        public static bool IsAnySet(ref long value, ushort bits)
        {
            return (value & bits) > 0L;
        }

        public static bool IsAnySet(ref long value, int bits)
        {
            // The uint cast keeps the masked long nonnegative, so > 0 works; a mask of -1 tests
            // only bits 0 to 31.
            return (value & (uint)bits) > 0L;
        }

        public static bool IsAnySet(ref long value, uint bits)
        {
            return (value & bits) > 0L;
        }

        public static bool IsAnySet(ref long value, long bits)
        {
            return (value & bits) != 0L;
        }


        public static bool IsAnySet(ref uint value, BitField.Bit bits)
        {
            return (value & (uint)bits) != 0;
        }

        public static bool IsAnySet(ref uint value, byte bits)
        {
            return (value & bits) != 0;
        }

        public static bool IsAnySet(ref uint value, short bits)
        {
            return (value & (ushort)bits) != 0;
        }

        public static bool IsAnySet(ref uint value, ushort bits)
        {
            return (value & bits) != 0;
        }

        public static bool IsAnySet(ref uint value, int bits)
        {
            // The value is reinterpreted as int so it can be ANDed with an int mask without
            // widening to long.
            return ((int)value & bits) != 0;
        }

        public static bool IsAnySet(ref uint value, uint bits)
        {
            return (value & bits) != 0;
        }


        public static bool IsAnySet(ref ulong value, BitField.Bit bits)
        {
            return (value & (ulong)bits) != 0;
        }

        public static bool IsAnySet(ref ulong value, byte bits)
        {
            return (value & bits) != 0;
        }

        public static bool IsAnySet(ref ulong value, short bits)
        {
            return (value & (ushort)bits) != 0;
        }

        public static bool IsAnySet(ref ulong value, ushort bits)
        {
            return (value & bits) != 0;
        }

        public static bool IsAnySet(ref ulong value, int bits)
        {
            return (value & (uint)bits) != 0;
        }

        public static bool IsAnySet(ref ulong value, uint bits)
        {
            return (value & bits) != 0;
        }

        public static bool IsAnySet(ref ulong value, long bits)
        {
            // As elsewhere, ulong and long are combined through long.
            return ((long)value & bits) != 0;
        }

        public static bool IsAnySet(ref ulong value, ulong bits)
        {
            return (value & bits) != 0;
        }
        #endregion

        #region IsOneSet
        /// <summary>
        /// Returns the one bit set in both input and bitMask, or 0 when there is no such bit or
        /// more than one. It walks from bit 0 upward across bitCount bits, or 64 when bitCount is
        /// 0, shifting both operands right on each step. Example: input 0b0110 with mask 0b0100
        /// gives 0b0100; with mask 0b0110 it finds bit 1 and then bit 2, so it returns 0.
        /// </summary>
        internal static ulong ScanForOnlySetBit(ulong input, ulong bitMask, byte bitCount = 0)
        {
            // Quick exit when nothing is shared; the loop would also return 0, but only after
            // scanning every bit.
            if ((input & bitMask) == 0)
                return 0;

            ulong result = 0;
            // Only the low bitCount bits are scanned: with bitCount 8, a shared bit at position 9
            // passes the check above but is never reached, so the result is 0.
            for (byte i = 0; i < (bitCount != 0 ? bitCount : 64); i++)
            {
                if ((bitMask & 1ul) == 1ul && (input & 1ul) == 1ul)
                {
                    // A second match means several bits are shared, so the scan stops and reports
                    // 0.
                    if (result != 0)
                        return 0;

                    result = (1ul << i);
                }

                input >>= 1;
                bitMask >>= 1;
            }

            return result;
        }

        /// <summary>
        /// True when exactly one mask bit is set in value, and that bit is written to result. When
        /// no bit matches or several do, result is 0 and the call returns false. No bitCount is
        /// passed for BitField.Bit masks, so all 64 bits are scanned.
        /// </summary>
        public static bool IsOneSet(ref int value, BitField.Bit bits, out BitField.Bit result)
        {
            return (result = (BitField.Bit)ScanForOnlySetBit((ulong)value, (ulong)bits)) != 0;
        }

        public static bool IsOneSet(ref int value, byte bits, out byte result)
        {
            // bitCount follows the mask's width: a byte mask has nothing above bit 7, so the scan
            // stops after 8 steps and the found bit always fits back into a byte.
            return (result = (byte)ScanForOnlySetBit((ulong)value, bits, 8)) != 0;
        }

        public static bool IsOneSet(ref int value, short bits, out short result)
        {
            // (ulong)bits sign-extends a negative short mask, but the scan stops after 16 bits, so
            // only the mask's own bits count; a found 0x8000 casts back to -32768.
            return (result = (short)ScanForOnlySetBit((ulong)value, (ulong)bits, 16)) != 0;
        }

        public static bool IsOneSet(ref int value, ushort bits, out ushort result)
        {
            return (result = (ushort)ScanForOnlySetBit((ulong)value, bits, 16)) != 0;
        }

        public static bool IsOneSet(ref int value, int bits, out int result)
        {
            // Casting a negative int value to ulong sign-extends it, but only bits 0 to 31 are
            // examined.
            return (result = (int)ScanForOnlySetBit((ulong)value, (ulong)bits, 32)) != 0;
        }


        public static bool IsOneSet(ref long value, BitField.Bit bits, out BitField.Bit result)
        {
            return (result = (BitField.Bit)ScanForOnlySetBit((ulong)value, (ulong)bits)) != 0;
        }

        public static bool IsOneSet(ref long value, byte bits, out byte result)
        {
            return (result = (byte)ScanForOnlySetBit((ulong)value, bits, 8)) != 0;
        }

        public static bool IsOneSet(ref long value, short bits, out short result)
        {
            return (result = (short)ScanForOnlySetBit((ulong)value, (ulong)bits, 16)) != 0;
        }

        public static bool IsOneSet(ref long value, ushort bits, out ushort result)
        {
            return (result = (ushort)ScanForOnlySetBit((ulong)value, bits, 16)) != 0;
        }

        public static bool IsOneSet(ref long value, int bits, out int result)
        {
            return (result = (int)ScanForOnlySetBit((ulong)value, (ulong)bits, 32)) != 0;
        }

        public static bool IsOneSet(ref long value, uint bits, out uint result)
        {
            return (result = (uint)ScanForOnlySetBit((ulong)value, bits, 32)) != 0;
        }

        public static bool IsOneSet(ref long value, long bits, out long result)
        {
            return (result = (long)ScanForOnlySetBit((ulong)value, (ulong)bits, 64)) != 0;
        }


        public static bool IsOneSet(ref uint value, BitField.Bit bits, out BitField.Bit result)
        {
            // A uint value widens to ulong with its upper 32 bits zero.
            return (result = (BitField.Bit)ScanForOnlySetBit(value, (ulong)bits)) != 0;
        }

        public static bool IsOneSet(ref uint value, byte bits, out byte result)
        {
            return (result = (byte)ScanForOnlySetBit(value, bits, 8)) != 0;
        }

        public static bool IsOneSet(ref uint value, short bits, out short result)
        {
            return (result = (short)ScanForOnlySetBit(value, (ulong)bits, 16)) != 0;
        }

        public static bool IsOneSet(ref uint value, ushort bits, out ushort result)
        {
            return (result = (ushort)ScanForOnlySetBit(value, bits, 16)) != 0;
        }

        public static bool IsOneSet(ref uint value, int bits, out int result)
        {
            return (result = (int)ScanForOnlySetBit(value, (ulong)bits, 32)) != 0;
        }

        public static bool IsOneSet(ref uint value, uint bits, out uint result)
        {
            return (result = (uint)ScanForOnlySetBit(value, bits, 32)) != 0;
        }


        public static bool IsOneSet(ref ulong value, BitField.Bit bits, out BitField.Bit result)
        {
            return (result = (BitField.Bit)ScanForOnlySetBit(value, (ulong)bits)) != 0;
        }

        public static bool IsOneSet(ref ulong value, byte bits, out byte result)
        {
            return (result = (byte)ScanForOnlySetBit(value, bits, 8)) != 0;
        }

        public static bool IsOneSet(ref ulong value, short bits, out short result)
        {
            return (result = (short)ScanForOnlySetBit(value, (ulong)bits, 16)) != 0;
        }

        public static bool IsOneSet(ref ulong value, ushort bits, out ushort result)
        {
            return (result = (ushort)ScanForOnlySetBit(value, bits, 16)) != 0;
        }

        public static bool IsOneSet(ref ulong value, int bits, out int result)
        {
            return (result = (int)ScanForOnlySetBit(value, (ulong)bits, 32)) != 0;
        }

        public static bool IsOneSet(ref ulong value, uint bits, out uint result)
        {
            return (result = (uint)ScanForOnlySetBit(value, bits, 32)) != 0;
        }

        public static bool IsOneSet(ref ulong value, long bits, out long result)
        {
            return (result = (long)ScanForOnlySetBit(value, (ulong)bits, 64)) != 0;
        }

        public static bool IsOneSet(ref ulong value, ulong bits, out ulong result)
        {
            return (result = ScanForOnlySetBit(value, bits, 64)) != 0;
        }
        #endregion

        #region IsSet
        /// <summary>
        /// True only when every mask bit is set in value. An empty mask gives true, since (value
        /// &amp; 0) == 0.
        /// </summary>
        public static bool IsSet(ref int value, BitField.Bit bits)
        {
            int b = (int)bits;
            return (value & b) == b;
        }

        public static bool IsSet(ref int value, byte bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref int value, short bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref int value, ushort bits)
        {
            return (value & bits) == bits;
        }

        /// <summary>
        /// With ref this, the method becomes an extension callable on an assignable int variable,
        /// as flags.IsSet(mask).
        /// </summary>
        public static bool IsSet(ref this int value, int bits)
        {
            return (value & bits) == bits;
        }


        public static bool IsSet(ref long value, BitField.Bit bits)
        {
            long b = (long)bits;
            return (value & b) == b;
        }

        public static bool IsSet(ref long value, byte bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref long value, short bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref long value, ushort bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref long value, int bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref long value, uint bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref long value, long bits)
        {
            return (value & bits) == bits;
        }

        /// <summary>
        /// Unlike the ref overloads, this extension takes the long by value, so it also works on
        /// constants and expression results.
        /// </summary>
        public static bool IsSet(this long value, long bits)
        {
            return (value & bits) == bits;
        }


        public static bool IsSet(ref uint value, BitField.Bit bits)
        {
            uint b = (uint)bits;
            return (value & b) == b;
        }

        public static bool IsSet(ref uint value, byte bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref uint value, short bits)
        {
            // The ushort cast keeps a negative short mask to 16 bits: -1 asks whether bits 0 to 15
            // are all set.
            uint b = (ushort)bits;
            return (value & b) == b;
        }

        public static bool IsSet(ref uint value, ushort bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref uint value, int bits)
        {
            uint b = (uint)bits;
            // (uint) reinterprets the int mask, so -1 asks whether all 32 bits are set.
            return (value & b) == b;
        }

        public static bool IsSet(ref uint value, uint bits)
        {
            return (value & bits) == bits;
        }


        public static bool IsSet(ref ulong value, BitField.Bit bits)
        {
            ulong b = (ulong)bits;
            return (value & b) == b;
        }

        public static bool IsSet(ref ulong value, byte bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref ulong value, short bits)
        {
            uint b = (ushort)bits;
            return (value & b) == b;
        }

        public static bool IsSet(ref ulong value, ushort bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref ulong value, int bits)
        {
            // (uint) keeps a negative int mask to the low half of the ulong: -1 checks bits 0 to
            // 31 only.
            uint b = (uint)bits;
            return (value & b) == b;
        }

        public static bool IsSet(ref ulong value, uint bits)
        {
            return (value & bits) == bits;
        }

        public static bool IsSet(ref ulong value, long bits)
        {
            ulong b = (ulong)bits;
            // (ulong) reinterprets the long mask, so -1 requires all 64 bits to be set.
            return (value & b) == b;
        }

        public static bool IsSet(ref ulong value, ulong bits)
        {
            return (value & bits) == bits;
        }
        #endregion
    }
}
