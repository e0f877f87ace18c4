using System.Collections.Generic;

namespace SWFTools
{
    public class FillStyleArray
    {
        public ushort count;
        public List<FillStyle> fillStyle = new List<FillStyle>();

        public FillStyleArray(SWFReader swf, ushort tagId)
        {
            // A count byte of 0xff means a 16-bit count follows, except in DefineShape, where 0xff
            // is taken literally.
            count = swf.ReadUI8();

            if (tagId != TagType.DefineShape)
            {
                if (count == 0xff)
                {
                    count = swf.ReadUI16();
                }
            }

            Program.OutputLine("Fill styles : {0}", count);

            for (ushort index = 0; index < count; index++)
            {
                fillStyle.Add(new FillStyle(swf, tagId));
            }
        }
    }
}
