/*
 * Reads one edge record from the shape bit stream and keeps the fill and line styles in effect for
 * it. After the type bit, a 4-bit field plus 2 gives the bit width of every delta that follows, so
 * a field of 0 to 15 yields 2 to 17 bits. A type of 0 reads a curve as control and anchor deltas.
 * Any other type reads a straight line with either both deltas or, depending on a second flag,
 * just one of them, leaving the other at 0.
 */
namespace SWFTools
{
    public class ShapeRecordEdge : ShapeRecord
    {
        public byte shapeEdgeType;
        public byte shapeCoordSize;
        public int shapeControlDeltaX;
        public int shapeControlDeltaY;
        public int shapeAnchorDeltaX;
        public int shapeAnchorDeltaY;
        public bool shapeLineHasXAndY;
        public int shapeDeltaX = 0;
        public int shapeDeltaY = 0;
        public bool shapeLineHasXOrY;
        public FillStyle fillStyle1;
        public FillStyle fillStyle0;
        public LineStyle lineStyle;

        public ShapeRecordEdge(SWFReader swf, FillStyle fillStyle1, FillStyle fillStyle0, LineStyle lineStyle)
        {
            this.fillStyle1 = fillStyle1;
            this.fillStyle0 = fillStyle0;
            this.lineStyle = lineStyle;
            this.shapeRecordType = 1;

            Program.OutputLine("Record type  : ShapeRecordEdge");
            shapeEdgeType = (byte)swf.ReadUB(1);
            shapeCoordSize = (byte)(swf.ReadUB(4) + 2);
            Program.OutputLine("EdgeType     : {0}", shapeEdgeType);
            Program.OutputLine("CoordSize    : {0}", shapeCoordSize);
            if (shapeEdgeType == 0)
            {
                shapeControlDeltaX = swf.ReadSB(shapeCoordSize);
                shapeControlDeltaY = swf.ReadSB(shapeCoordSize);
                shapeAnchorDeltaX = swf.ReadSB(shapeCoordSize);
                shapeAnchorDeltaY = swf.ReadSB(shapeCoordSize);
                Program.OutputLine("ControlDeltaX: {0}", shapeControlDeltaX);
                Program.OutputLine("ControlDeltaY: {0}", shapeControlDeltaY);
                Program.OutputLine("AnchorDeltaX : {0}", shapeAnchorDeltaX);
                Program.OutputLine("AnchorDeltaY : {0}", shapeAnchorDeltaY);
            }
            else
            {
                shapeLineHasXAndY = swf.ReadBit();
                if (shapeLineHasXAndY)
                {
                    shapeDeltaX = swf.ReadSB(shapeCoordSize);
                    shapeDeltaY = swf.ReadSB(shapeCoordSize);
                }
                else
                {
                    shapeLineHasXOrY = swf.ReadBit();
                    // A flag of 0 reads only DeltaX, giving a horizontal line, and a flag of 1
                    // reads only DeltaY, giving a vertical one.
                    if (!shapeLineHasXOrY)
                    {
                        shapeDeltaX = swf.ReadSB(shapeCoordSize);
                    }
                    else
                    {
                        shapeDeltaY = swf.ReadSB(shapeCoordSize);
                    }
                }
                // The pixel figure is integer division by 20, truncated toward zero, so 50 twips
                // prints 2.
                Program.OutputLine("DeltaX(TWIPS): {0} ({1} pixels)", shapeDeltaX, shapeDeltaX / 20);
                Program.OutputLine("DeltaY(TWIPS): {0} ({1} pixels)", shapeDeltaY, shapeDeltaY / 20);
            }


        }
    }
}
