using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SWFTools
{
    /// <summary>
    /// Reads the SWF data types from a stream: byte-aligned little-endian fields and bit fields,
    /// most significant bit first. The stream can be swapped mid-file, as FlashFile does for a
    /// compressed body.
    /// </summary>
    public class SWFReader
    {
        private Stream stream;
        /// <summary>
        /// Counted here rather than taken from the stream, because an inflating stream reports
        /// the compressed position.
        /// </summary>
        private long position;
        private byte bitBuffer;
        private int bitsLeft;

        public Stream Stream
        {
            get { return stream; }
            set { stream = value; }
        }

        /// <summary>
        /// Bytes consumed since the start of the file.
        /// </summary>
        public long Position
        {
            get { return position; }
        }

        public SWFReader(Stream stream)
        {
            this.stream = stream;
        }

        private byte ReadNextByte()
        {
            int value = stream.ReadByte();

            if (value < 0)
            {
                throw new EndOfStreamException();
            }

            position++;

            return (byte)value;
        }

        /// <summary>
        /// Drops the bits left over from the last bit read, so the next read starts on a byte.
        /// </summary>
        public void AlignByte()
        {
            bitsLeft = 0;
        }

        public byte ReadByte()
        {
            AlignByte();

            return ReadNextByte();
        }

        public byte ReadUI8()
        {
            return ReadByte();
        }

        public byte[] ReadUI8(int count)
        {
            AlignByte();

            byte[] bytes = new byte[count];
            int offset = 0;

            while (offset < count)
            {
                int read = stream.Read(bytes, offset, count - offset);

                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }

                offset += read;
                position += read;
            }

            return bytes;
        }

        public ushort ReadUI16()
        {
            AlignByte();

            return (ushort)(ReadNextByte() | (ReadNextByte() << 8));
        }

        public uint ReadUI32()
        {
            AlignByte();

            return (uint)(ReadNextByte() | (ReadNextByte() << 8) | (ReadNextByte() << 16) | (ReadNextByte() << 24));
        }

        public short ReadSI16()
        {
            return (short)ReadUI16();
        }

        public int ReadSI32()
        {
            return (int)ReadUI32();
        }

        /// <summary>
        /// Reads bytes up to a terminating 0 and decodes them as UTF-8.
        /// </summary>
        public string ReadSTRING()
        {
            AlignByte();

            List<byte> bytes = new List<byte>();
            byte value;

            while ((value = ReadNextByte()) != 0)
            {
                bytes.Add(value);
            }

            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        public uint ReadUB(int bits)
        {
            uint value = 0;

            for (int i = 0; i < bits; i++)
            {
                if (bitsLeft == 0)
                {
                    bitBuffer = ReadNextByte();
                    bitsLeft = 8;
                }

                bitsLeft--;
                value = (value << 1) | (uint)((bitBuffer >> bitsLeft) & 1);
            }

            return value;
        }

        /// <summary>
        /// A signed bit field: the top bit of the field is the sign, e.g. 3 bits 111 give -1.
        /// </summary>
        public int ReadSB(int bits)
        {
            uint value = ReadUB(bits);

            if (bits > 0 && bits < 32 && (value & (1u << (bits - 1))) != 0)
            {
                value |= uint.MaxValue << bits;
            }

            return (int)value;
        }

        public bool ReadBit()
        {
            return ReadUB(1) == 1;
        }
    }
}
