/*
 * Holds one edge of a shape: its end points, a control point, its fill and line style, and fields
 * linking it to other segments. The constructor sets only the geometry and styles, leaving the
 * links, edgeFillType, lineSegmentMorph and usedStatus at their defaults.
 */
namespace SWFTools
{
    public class LineSegment
    {
        public EdgeTypes edgeType;
        public int x1;
        public int y1;
        public int x2;
        public int y2;
        public int controlX;
        public int controlY;
        public FillStyle fillStyle;
        public LineStyle lineStyle;
        public EdgeFillTypes edgeFillType;
        public LineSegment nextSegment;
        public LineSegment previousSegment;
        public LineSegment lineSegmentMorph;
        public byte usedStatus; // 0: not used, 1: not finished, 2: finished

        public LineSegment(EdgeTypes edgeType, int x1, int y1, int x2, int y2, int controlX, int controlY, 
            FillStyle fillStyle, LineStyle lineStyle)
        {
            this.edgeType = edgeType;
            this.x1 = x1;
            this.y1 = y1;
            this.x2 = x2;
            this.y2 = y2;
            this.controlX = controlX;
            this.controlY = controlY;
            this.fillStyle = fillStyle;
            this.lineStyle = lineStyle;
        }
    }
}
