using System;

namespace SWFTools
{
    /// <summary>
    /// Tag 8: the encoding tables shared by every DefineBits image. They are kept on the display
    /// list without their SOI and EOI markers; DefineBits writes the SOI itself.
    /// </summary>
    public class JPEGTables : Tag
    {
        public JPEGTables(SWFReader swf, DisplayList displayList, ushort tagId, long tagLength)
        {
            this.tagId = tagId;
            this.length = tagLength;

            byte[] data = swf.ReadUI8((int)tagLength);
            int start = 0;
            int end = data.Length;

            if (end >= 2 && data[0] == 0xff && data[1] == 0xd8)
            {
                start = 2;
            }

            if (end - start >= 2 && data[end - 2] == 0xff && data[end - 1] == 0xd9)
            {
                end -= 2;
            }

            displayList.jpegTables = new byte[end - start];
            Array.Copy(data, start, displayList.jpegTables, 0, end - start);

            Program.OutputLine("Tables      : {0} bytes", displayList.jpegTables.Length);
        }
    }
}
