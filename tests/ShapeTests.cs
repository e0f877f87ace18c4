using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SWFTools.Tests
{
    public class ShapeTests
    {
        /// <summary>
        /// Edge type, start, end, control point and style kind of a segment, on one line.
        /// </summary>
        private static string Describe(LineSegment segment)
        {
            return string.Format("{0} {1},{2}>{3},{4} c{5},{6} {7}", segment.edgeType, segment.x1, segment.y1,
                segment.x2, segment.y2, segment.controlX, segment.controlY, segment.edgeFillType);
        }

        [Fact]
        public void OptimizeLinesWalksThePenAndMakesASegmentPerStyle()
        {
            SWFReader swf = new Bits()
                .UI8(1, 0x00, 255, 0, 0)
                .UI8(1).UI16(20).UI8(0, 0, 255)
                .UI8(0x22)
                // move to 100,200 with fill 0 and line 1
                .UB(0, 1).UB(0x0f, 5).UB(10, 5).UB(100, 10).UB(200, 10).UB(1, 2).UB(0, 2).UB(1, 2)
                // straight by 50,-30, then curved: control +10,+10, anchor +20,-10
                .UB(1, 1).UB(1, 1).UB(6, 4).UB(1, 1).UB(50, 8).UB(-30, 8)
                .UB(1, 1).UB(0, 1).UB(6, 4).UB(10, 8).UB(10, 8).UB(20, 8).UB(-10, 8)
                // fill 1 alone, then down by 40
                .UB(0, 1).UB(0x0e, 5).UB(0, 2).UB(1, 2).UB(0, 2)
                .UB(1, 1).UB(1, 1).UB(6, 4).UB(0, 1).UB(1, 1).UB(40, 8)
                // no style, then left by 80
                .UB(0, 1).UB(0x04, 5).UB(0, 2)
                .UB(1, 1).UB(1, 1).UB(6, 4).UB(0, 1).UB(0, 1).UB(-80, 8)
                .Reader();

            Styles styles = new Styles(swf, TagType.DefineShape);
            FillStyle fill = styles.fillStyles.fillStyle[0];
            LineStyle line = styles.lineStyles.lineStyle[0];
            List<ShapeRecord> records = new List<ShapeRecord>();
            records.Add(ReadSetup(swf, styles));
            records.Add(ReadEdge(swf, null, fill, line));
            records.Add(ReadEdge(swf, null, fill, line));
            records.Add(ReadSetup(swf, styles));
            records.Add(ReadEdge(swf, fill, null, null));
            records.Add(ReadSetup(swf, styles));
            records.Add(ReadEdge(swf, null, null, null));
            records.Add(new ShapeRecordEnd());

            List<LineSegment> lines = new List<LineSegment>();
            ShapeTools.OptimizeLines(records, false, lines);

            Assert.Equal(new[] {
                "Straight 150,170>100,200 c125,185 FillStyle0",
                "Straight 100,200>150,170 c125,185 LineStyle",
                "Curved 180,170>150,170 c160,180 FillStyle0",
                "Curved 150,170>180,170 c160,180 LineStyle",
                "Straight 180,170>180,210 c180,190 FillStyle1" }, lines.Select(Describe));
            Assert.Same(fill, lines[0].fillStyle);
            Assert.Same(fill, lines[4].fillStyle);
            Assert.Same(line, lines[3].lineStyle);
        }

        private static ShapeRecordSetup ReadSetup(SWFReader swf, Styles styles)
        {
            Assert.Equal(0u, swf.ReadUB(1));
            return new ShapeRecordSetup(swf, ref styles, styles.stylesCount.fillBitsCount,
                styles.stylesCount.lineBitsCount, TagType.DefineShape);
        }

        private static ShapeRecordEdge ReadEdge(SWFReader swf, FillStyle fillStyle1, FillStyle fillStyle0, LineStyle lineStyle)
        {
            Assert.Equal(1u, swf.ReadUB(1));
            return new ShapeRecordEdge(swf, fillStyle1, fillStyle0, lineStyle);
        }
    }
}
