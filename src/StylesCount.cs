/*
 * Reads two 4-bit widths for the fill-style and line-style indices in later shape records; a width
 * of 2 allows indices 0 to 3.
 */
namespace SWFTools
{
    public class StylesCount
    {
        public byte fillBitsCount;
        public byte lineBitsCount;

        public StylesCount(SWFReader swf, ushort tagId)
        {
            fillBitsCount = (byte)swf.ReadUB(4);
            lineBitsCount = (byte)swf.ReadUB(4);

            Program.OutputLine("Fill Bits   : {0}", fillBitsCount);
            Program.OutputLine("Line Bits   : {0}", lineBitsCount);
        }
    }
}
