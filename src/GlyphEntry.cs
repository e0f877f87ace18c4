/*
 * Reads one glyph of a text record as two bit fields: an unsigned index into the font's shapes,
 * then a signed advance that moves the pen's x.
 */
namespace SWFTools
{
    public class GlyphEntry
    {
        public uint glyphIndex;
        public int glyphAdvance;

        public GlyphEntry(SWFReader swf, ushort tagId, byte glyphBits, byte advanceBits)
        {
            glyphIndex = swf.ReadUB(glyphBits);
            glyphAdvance = swf.ReadSB(advanceBits);

            Program.OutputLine("Glyph index : {0}", glyphIndex);
            Program.OutputLine("Advance     : {0}", glyphAdvance);
        }
    }
}
