/*
 * Reads a non-edge shape record: five flag bits, then in fixed order an optional move-to, fill
 * style 0, fill style 1 and line style indices, and finally an optional new style table. All five
 * flags clear marks the end of the shape; the constructor then returns early, and its caller
 * stores a ShapeRecordEnd in its place. New styles replace the caller's table through the ref
 * parameter.
 */
namespace SWFTools
{
    public class ShapeRecordSetup : ShapeRecord
    {
        public bool shapeHasNewStyles;
        public bool shapeHasLineStyle;
        public bool shapeHasFillStyle1;
        public bool shapeHasFillStyle0;
        public bool shapeHasMoveTo;
        public byte shapeMoveSize;
        public int shapeMoveX;
        public int shapeMoveY;
        public ushort shapeFillStyle0;
        public ushort shapeFillStyle1;
        public ushort shapeLineStyle;

        public ShapeRecordSetup(SWFReader swf, ref Styles styles, byte fillBitsCount, byte lineBitsCount, ushort tagId)
        {
            shapeRecordType = 0;

            shapeHasNewStyles = swf.ReadBit();
            shapeHasLineStyle = swf.ReadBit();
            shapeHasFillStyle1 = swf.ReadBit();
            shapeHasFillStyle0 = swf.ReadBit();
            shapeHasMoveTo = swf.ReadBit();

            if (!shapeHasNewStyles && !shapeHasLineStyle && !shapeHasFillStyle1 && !shapeHasFillStyle0 &&
                !shapeHasMoveTo)
            {
                // End flag, no other fields
                return;
            }

            Program.OutputLine("Record type  : ShapeRecordSetup");
            Program.OutputLine("HasNewStyles : {0}", shapeHasNewStyles);
            Program.OutputLine("HasLineStyle : {0}", shapeHasLineStyle);
            Program.OutputLine("HasFillStyle1: {0}", shapeHasFillStyle1);
            Program.OutputLine("HasFillStyle0: {0}", shapeHasFillStyle0);
            Program.OutputLine("HasMoveTo    : {0}", shapeHasMoveTo);

            if (shapeHasMoveTo)
            {
                // The 5-bit size is the width of each signed coordinate; a size of 10 holds -512
                // to 511 twips.
                shapeMoveSize = (byte)swf.ReadUB(5);
                shapeMoveX = swf.ReadSB(shapeMoveSize);
                shapeMoveY = swf.ReadSB(shapeMoveSize);
                Program.OutputLine("MoveX (TWIPS): {0} ({1} pixels)", shapeMoveX, shapeMoveX / 20);
                Program.OutputLine("MoveY (TWIPS): {0} ({1} pixels)", shapeMoveY, shapeMoveY / 20);
            }

            if (shapeHasFillStyle0)
            {
                // Index widths come from the caller's current bit counts; 2 bits address styles 0
                // to 3.
                shapeFillStyle0 = (ushort)swf.ReadUB(fillBitsCount);
                Program.OutputLine("FillStyle0   : {0}", shapeFillStyle0);
            }

            if (shapeHasFillStyle1)
            {
                shapeFillStyle1 = (ushort)swf.ReadUB(fillBitsCount);
                Program.OutputLine("FillStyle1   : {0}", shapeFillStyle1);
            }

            if (shapeHasLineStyle)
            {
                shapeLineStyle = (ushort)swf.ReadUB(lineBitsCount);
                Program.OutputLine("LineStyle    : {0}", shapeLineStyle);
            }

            if (shapeHasNewStyles)
            {
                // The new table is read last, and the caller's later index lookups use it.
                styles = new Styles(swf, tagId);
            }
        }
    }
}
