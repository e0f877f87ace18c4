/*
 * Reads one kerning pair: two character codes, 16-bit when wideCodes is set and 8-bit otherwise,
 * then a signed 16-bit adjustment.
 */
namespace SWFTools
{
    public class Kerning
    {
        public uint kerningCode1;
        public uint kerningCode2;
        public int kerningAdjustment;

        public Kerning(SWFReader swf, ushort tagId, bool wideCodes)
        {
            if (wideCodes)
            {
                kerningCode1 = swf.ReadUI16();
                kerningCode2 = swf.ReadUI16();
            }
            else
            {
                kerningCode1 = swf.ReadUI8();
                kerningCode2 = swf.ReadUI8();
            }
            kerningAdjustment = swf.ReadSI16();
        }
    }
}
