/*
 * Reads a count of line styles, then that many LineStyle records. Outside DefineShape, an 8-bit
 * count of 0xFF means a 16-bit count follows.
 */
using System.Collections.Generic;

namespace SWFTools
{
    public class LineStyleArray
    {
        public uint count;
        public List<LineStyle> lineStyle = new List<LineStyle>();

        public LineStyleArray(SWFReader swf, ushort tagId)
        {
            count = swf.ReadUI8();
            if (tagId != TagType.DefineShape && count == 0xff)
            {
                count = swf.ReadUI16();
            }
            Program.OutputLine("Line styles : {0}", count);
            for (uint i = 0; i < count; i++)
            {
                lineStyle.Add(new LineStyle(swf, tagId));
            }
        }
    }
}
