/*
 * Accumulates test bytes in a list that grows one byte at a time. UB packs the low bits of a
 * value, most significant first, into the partly filled last byte. The byte writers call Align
 * first, so each byte field starts a fresh byte, and UI16 and UI32 split their value low byte
 * first. Reader wraps the finished bytes for SWFReader, so a test chains its writes and then reads
 * them back in the same order.
 */
using System.Collections.Generic;
using System.IO;

namespace SWFTools.Tests
{
    /// <summary>
    /// Builds SWF bytes for a test: bit fields most significant bit first, byte fields aligned
    /// and little-endian.
    /// </summary>
    class Bits
    {
        private List<byte> bytes = new List<byte>();
        /// <summary>
        /// Counts the bits already used in the last byte, from 0 to 7; at zero the next bit needs a
        /// new byte.
        /// </summary>
        private int usedBits;

        public Bits UB(long value, int bits)
        {
            // Shifts are arithmetic, so a negative value writes its two's complement bits: UB(-1,
            // 5) writes five ones. A width of zero writes nothing.
            for (int i = bits - 1; i >= 0; i--)
            {
                if (usedBits == 0)
                {
                    bytes.Add(0);
                }

                if (((value >> i) & 1) != 0)
                {
                    bytes[bytes.Count - 1] |= (byte)(0x80 >> usedBits);
                }

                usedBits = (usedBits + 1) % 8;
            }

            return this;
        }

        public Bits Align()
        {
            // Only resets the counter: the unused low bits of a partly filled byte stay zero, and
            // an already aligned builder is unchanged.
            usedBits = 0;
            return this;
        }

        public Bits UI8(params int[] values)
        {
            Align();
            foreach (int value in values)
            {
                bytes.Add((byte)value);
            }
            return this;
        }

        public Bits UI16(int value)
        {
            // For example, 0x1234 becomes the bytes 0x34 and then 0x12.
            return UI8(value & 0xff, (value >> 8) & 0xff);
        }

        public Bits UI32(long value)
        {
            return UI16((int)(value & 0xffff)).UI16((int)((value >> 16) & 0xffff));
        }

        /// <summary>
        /// A MATRIX with neither scale nor rotation and a zero translation.
        /// </summary>
        public Bits IdentityMatrix()
        {
            // Seven zero bits: the scale and rotate flags, then a five-bit translate width of
            // zero, so no translate fields follow.
            return Align().UB(0, 7);
        }

        public byte[] ToArray()
        {
            return bytes.ToArray();
        }

        public SWFReader Reader()
        {
            return new SWFReader(new MemoryStream(ToArray()));
        }
    }
}
