/*
 * Checks that DefineText and DefineText2 read the same record bytes, with alpha read only by
 * DefineText2, and that the text registers itself in Dictionary.Items under its character id.
 */
using Xunit;

namespace SWFTools.Tests
{
    public class TextTests
    {
        [Theory]
        [InlineData(TagType.DefineText)]
        [InlineData(TagType.DefineText2)]
        public void DefineTextReadsRecordsUntilTheEndByte(ushort tagId)
        {
            // The bytes hold character id 3, then a RECT of width zero (five bits, no
            // coordinates), then the identity matrix, then glyph bits 4 and advance bits 6.
            Bits bits = new Bits()
                .UI16(3)
                .UB(0, 5).IdentityMatrix()
                .UI8(4, 6)
                .UI8(0x8f).UI16(9).UI8(10, 20, 30);
            if (tagId == TagType.DefineText2)
            {
                bits.UI8(128);
            }
            // UI16(-40) writes the low 16 bits, which the reader reads back as signed -40.
            SWFReader swf = bits.UI16(-40).UI16(300).UI16(240)
                .UI8(2).UB(3, 4).UB(-5, 6).UB(15, 4).UB(31, 6)
                .UI8(0x81).UI16(500).UI8(1).UB(1, 4).UB(7, 6)
                .UI8(0x80).UI8(1).UB(2, 4).UB(9, 6)
                .UI8(0)
                .UI8(99)
                .Reader();

            DefineText text = new DefineText(swf, tagId);

            Assert.Same(text, Dictionary.Items[3]);
            Assert.Equal(3, text.textRecords.Count);
            TextRecord first = text.textRecords[0];
            Assert.Equal(9, first.fontId);
            // DefineText reads no alpha byte, so its colour's alpha is expected to be 255.
            Assert.Equal(new byte[] { 10, 20, 30, tagId == TagType.DefineText2 ? (byte)128 : (byte)255 },
                new[] { first.color.Red, first.color.Green, first.color.Blue, first.color.Alpha });
            Assert.Equal(-40, first.moveX);
            Assert.Equal(300, first.moveY);
            Assert.Equal(240, first.fontHeight);
            Assert.Equal(new[] { 3u, 15u }, new[] { first.glyphs[0].glyphIndex, first.glyphs[1].glyphIndex });
            Assert.Equal(new[] { -5, 31 }, new[] { first.glyphs[0].glyphAdvance, first.glyphs[1].glyphAdvance });

            TextRecord second = text.textRecords[1];
            Assert.True(second.hasMoveX && !second.hasFont && !second.hasColor && !second.hasMoveY);
            Assert.Equal(500, second.moveX);
            Assert.Equal(1u, second.glyphs[0].glyphIndex);
            Assert.Equal(7, second.glyphs[0].glyphAdvance);
            // A record with no style flags still carries glyphs; only the end byte ends the list.
            Assert.Equal(2u, text.textRecords[2].glyphs[0].glyphIndex);
            Assert.Equal(99, swf.ReadUI8());
        }
    }
}
