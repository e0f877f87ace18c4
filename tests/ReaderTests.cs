/*
 * Checks SWFReader and the record readers built on it against bytes written with Bits. The tests
 * cover bit fields that cross byte boundaries, sign extension, little-endian byte fields and
 * strings, the position count through an inflater, and the parsing of RECT, MATRIX, morph
 * blending, CXFORM and button records. Each test reads its fields in the order Bits wrote them.
 * Many then read one trailing marker byte to show that the parser consumed exactly its own fields.
 */
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Xunit;

namespace SWFTools.Tests
{
    public class ReaderTests
    {
        [Fact]
        public void BitFieldsCrossBytesAndSignExtend()
        {
            // The bit fields take 3+5+9+3+1 = 21 bits, which spread over three bytes; 0xab is
            // aligned into the fourth byte.
            SWFReader swf = new Bits().UB(5, 3).UB(-1, 5).UB(0x1a5, 9).UB(3, 3).UB(1, 1).UI8(0xab).Reader();

            Assert.Equal(5u, swf.ReadUB(3));
            // Five one bits read as signed sign-extend to -1.
            Assert.Equal(-1, swf.ReadSB(5));
            Assert.Equal(0x1a5u, swf.ReadUB(9));
            // The bits 011 read as signed stay 3, because the top bit is clear.
            Assert.Equal(3, swf.ReadSB(3));
            // A width of zero yields 0 and consumes no bits.
            Assert.Equal(0, swf.ReadSB(0));
            Assert.True(swf.ReadBit());
            // The byte read drops the three bits left in the byte before it.
            Assert.Equal(0xab, swf.ReadUI8());
            // Position counts three bytes of bit fields plus the 0xab byte.
            Assert.Equal(4, swf.Position);
        }

        [Fact]
        public void ByteFieldsAreLittleEndian()
        {
            // The accented letter takes two bytes in UTF-8, so the five-letter string is written
            // as six bytes.
            byte[] text = Encoding.UTF8.GetBytes("h\u00e9llo");
            Bits bits = new Bits().UI16(0x1234).UI32(0x89abcdef).UI16(0xfffe).UI32(0xfffffffd);
            foreach (byte b in text)
            {
                bits.UI8(b);
            }
            // The zero byte ends the STRING, and 7 is a marker after it.
            SWFReader swf = bits.UI8(0, 7).Reader();

            Assert.Equal(0x1234, swf.ReadUI16());
            Assert.Equal(0x89abcdefu, swf.ReadUI32());
            // 0xfffe read as signed 16-bit is -2, and 0xfffffffd as signed 32-bit is -3.
            Assert.Equal(-2, swf.ReadSI16());
            Assert.Equal(-3, swf.ReadSI32());
            Assert.Equal("h\u00e9llo", swf.ReadSTRING());
            Assert.Equal(7, swf.ReadByte());
            // Every byte has been consumed, so a further read throws. The counted ReadUI8(4) also
            // throws when given only three bytes.
            Assert.Throws<EndOfStreamException>(() => swf.ReadUI16());
            Assert.Throws<EndOfStreamException>(() => new SWFReader(new MemoryStream(new byte[3])).ReadUI8(4));
        }

        [Fact]
        public void PositionCountsInflatedBytesOfACompressedBody()
        {
            MemoryStream file = new MemoryStream();
            // A compressed file: the three-letter signature and five more header bytes, followed
            // by a deflated body of 1000 zeros and then 42.
            file.Write(Encoding.ASCII.GetBytes("CWS"), 0, 3);
            file.Write(new byte[5], 0, 5);
            DeflaterOutputStream deflater = new DeflaterOutputStream(file);
            deflater.Write(new byte[1000], 0, 1000);
            deflater.WriteByte(42);
            deflater.Finish();
            file.Position = 0;

            SWFReader swf = new SWFReader(file);
            swf.ReadUI8(8);
            // The stream is swapped after the 8 header bytes. Position must keep counting across
            // the swap, so 8 + 1000 inflated bytes give 1008.
            swf.Stream = new InflaterInputStream(file);
            swf.ReadUI8(1000);

            Assert.Equal(1008, swf.Position);
            Assert.Equal(42, swf.ReadUI8());
        }

        [Fact]
        public void RectangleReadsFourSignedFieldsOfOneWidth()
        {
            // The rectangle is written from the next byte boundary. The reader is left mid-byte by
            // ReadBit, so the expected values only come out if Rectangle starts at that boundary.
            // Its four fields are signed with a width of 15.
            SWFReader swf = new Bits().UB(1, 1).Align().UB(15, 5).UB(-20, 15).UB(11000, 15).UB(0, 15).UB(8000, 15).Reader();
            swf.ReadBit();

            Rectangle rectangle = new Rectangle(swf);

            Assert.Equal(new[] { -20, 11000, 0, 8000 },
                new[] { rectangle.XMin, rectangle.XMax, rectangle.YMin, rectangle.YMax });
        }

        [Fact]
        public void MatrixReadsScaleRotateAndTranslate()
        {
            // The first matrix has 19-bit scales of 0x20000 and 0x8000, which as 16.16 values are
            // 2 and 0.5. It has 18-bit rotate terms of 1 and -1 and 10-bit translates of 100 and
            // -200. The second matrix is the identity. The third has only an 8-bit translate of 20
            // and 0.
            SWFReader swf = new Bits()
                .UB(1, 1).UB(19, 5).UB(0x20000, 19).UB(0x8000, 19)
                .UB(1, 1).UB(18, 5).UB(0x10000, 18).UB(-0x10000, 18)
                .UB(10, 5).UB(100, 10).UB(-200, 10)
                .IdentityMatrix()
                .Align().UB(0, 1).UB(0, 1).UB(8, 5).UB(20, 8).UB(0, 8)
                .Reader();

            Matrix matrix = new Matrix(swf);
            Assert.Equal(new double[] { 2, 0.5, 1, -1 },
                new[] { matrix.scaleX, matrix.scaleY, matrix.rotateSkew0, matrix.rotateSkew1 });
            Assert.Equal(100, matrix.translateX);
            Assert.Equal(-200, matrix.translateY);
            Assert.False(matrix.IsIdentity);

            Matrix identity = new Matrix(swf);
            Assert.Equal(new double[] { 1, 1, 0, 0 },
                new[] { identity.scaleX, identity.scaleY, identity.rotateSkew0, identity.rotateSkew1 });
            Assert.True(identity.IsIdentity);

            Matrix translated = new Matrix(swf);
            Assert.Equal(20, translated.translateX);
            // A translation alone is enough to make IsIdentity false.
            Assert.False(translated.IsIdentity);
        }

        [Fact]
        public void MorphMatrixBlendsFromStartToEnd()
        {
            // The start matrix is the identity. The end matrix has scales 2 and 3, rotate terms 1
            // and -1, and translates 200 and -100.
            SWFReader swf = new Bits()
                .IdentityMatrix()
                .Align().UB(1, 1).UB(19, 5).UB(0x20000, 19).UB(0x30000, 19)
                .UB(1, 1).UB(18, 5).UB(0x10000, 18).UB(-0x10000, 18)
                .UB(10, 5).UB(200, 10).UB(-100, 10)
                .Reader();
            Matrix start = new Matrix(swf);
            Matrix end = new Matrix(swf);

            // The ratio runs from 0 (start) to 65535 (end). At 32768, about half, scaleX becomes 1
            // + (2 - 1) * 0.5 = 1.5 and translateX becomes 200 * 0.5 = 100. The doubles are
            // compared to three decimal places.
            Matrix atStart = start.MorphMatrix(end, 0);
            Matrix half = start.MorphMatrix(end, 32768);
            Matrix atEnd = start.MorphMatrix(end, 65535);

            Assert.True(atStart.IsIdentity);
            Assert.Equal(1.5, half.scaleX, 3);
            Assert.Equal(2, half.scaleY, 3);
            Assert.Equal(-0.5, half.rotateSkew1, 3);
            Assert.Equal(100, half.translateX);
            Assert.Equal(-50, half.translateY);
            Assert.Equal(new double[] { 2, 3, 1, -1 },
                new[] { atEnd.scaleX, atEnd.scaleY, atEnd.rotateSkew0, atEnd.rotateSkew1 });
            Assert.Equal(200, atEnd.translateX);
            Assert.Equal(-100, atEnd.translateY);
        }

        [Fact]
        public void ColorTransformReadsAlphaForPlaceObject2ButNotPlaceObject()
        {
            // The first transform has the add flag and the mult flag and a 9-bit width, with four
            // mults followed by four adds. The second has only the add flag and a 6-bit width; it
            // writes four adds, and the fourth one (31) is the marker.
            SWFReader swf = new Bits().UB(1, 1).UB(1, 1).UB(9, 4).UB(128, 9).UB(64, 9).UB(32, 9).UB(16, 9)
                .UB(-10, 9).UB(20, 9).UB(-30, 9).UB(40, 9)
                .Align().UB(1, 1).UB(0, 1).UB(6, 4).UB(-10, 6).UB(20, 6).UB(-30, 6).UB(31, 6)
                .Reader();

            ColorTransform withAlpha = new ColorTransform(swf, TagType.PlaceObject2);
            ColorTransform withoutAlpha = new ColorTransform(swf, TagType.PlaceObject);

            Assert.Equal(new[] { 128, 64, 32, 16, -10, 20, -30, 40 }, new[] {
                withAlpha.ColorRedMult, withAlpha.ColorGreenMult, withAlpha.ColorBlueMult, withAlpha.ColorAlphaMult,
                withAlpha.ColorRedAdd, withAlpha.ColorGreenAdd, withAlpha.ColorBlueAdd, withAlpha.ColorAlphaAdd });
            // Without mult terms, each mult expects 256, and the missing alpha add expects 0.
            Assert.Equal(new[] { 256, 256, 256, 256, -10, 20, -30, 0 }, new[] {
                withoutAlpha.ColorRedMult, withoutAlpha.ColorGreenMult, withoutAlpha.ColorBlueMult, withoutAlpha.ColorAlphaMult,
                withoutAlpha.ColorRedAdd, withoutAlpha.ColorGreenAdd, withoutAlpha.ColorBlueAdd, withoutAlpha.ColorAlphaAdd });
            // Without alpha the fourth add field is left for whatever follows.
            Assert.Equal(31, swf.ReadSB(6));
        }

        [Fact]
        public void ButtonRecordsReadTheirFieldsUntilTheEndFlag()
        {
            // 0x0f sets the four state bits, and DefineButton reads no colour transform. 0x21 sets
            // blend mode and up; its DefineButton2 record carries an add-only transform and blend
            // mode 12. 0x31 adds the filter flag, and the single zero byte after its matrix is an
            // empty transform. Its filters are a nine-byte Blur and a GradientGlow with ten bytes
            // of colours and ratios plus nineteen of settings, followed by blend mode 5. The zero
            // byte ends the records, and 99 is the marker.
            SWFReader swf = new Bits()
                .UI8(0x0f).UI16(5).UI16(1).IdentityMatrix()
                .UI8(0x21).UI16(6).UI16(2).IdentityMatrix()
                .Align().UB(1, 1).UB(0, 1).UB(8, 4).UB(1, 8).UB(2, 8).UB(3, 8).UB(-4, 8)
                .UI8(12)
                // Filters and blend mode: a Blur, then a GradientGlow of two colours.
                .UI8(0x31).UI16(7).UI16(3).IdentityMatrix().UI8(0)
                .UI8(2).UI8(1).UI8(Enumerable.Repeat(0xff, 9).ToArray())
                .UI8(4, 2).UI8(Enumerable.Repeat(0xff, 10 + 19).ToArray())
                .UI8(5)
                .UI8(0)
                .UI8(99)
                .Reader();

            ButtonRecord plain = new ButtonRecord(swf, TagType.DefineButton);
            ButtonRecord second = new ButtonRecord(swf, TagType.DefineButton2);
            ButtonRecord filtered = new ButtonRecord(swf, TagType.DefineButton2);
            ButtonRecord end = new ButtonRecord(swf, TagType.DefineButton2);

            Assert.True(plain.buttonStateUp && plain.buttonStateOver && plain.buttonStateDown && plain.buttonStateHitTest);
            Assert.Equal(5, plain.id);
            Assert.Equal(1, plain.depth);
            Assert.True(plain.placeMatrix.IsIdentity);
            Assert.Null(plain.colorTransform);

            Assert.True(second.buttonHasBlendMode && second.buttonStateUp && !second.buttonStateOver);
            Assert.Equal(6, second.id);
            Assert.Equal(2, second.depth);
            Assert.Equal(-4, second.colorTransform.ColorAlphaAdd);
            Assert.Equal(12, second.blendMode);

            Assert.True(filtered.buttonHasFilterList);
            Assert.Equal(7, filtered.id);
            Assert.Equal(5, filtered.blendMode);

            // The end record sets no flags, and the marker 99 shows that it read nothing after its
            // flag byte.
            Assert.False(end.buttonStateUp || end.buttonHasBlendMode);
            Assert.Equal(99, swf.ReadUI8());
        }
    }
}
