/*
 * Tests how shape records become LineSegment lists. ShapeTools.OptimizeLines walks setup and edge
 * records with a pen position and emits one segment per fill side and per line style. For morph
 * shapes, start segments are paired with their matching end segments. The tests also check that
 * DefineShape4 style arrays read their extra fields. Points and Describe flatten a segment to one
 * string, so a whole list compares in one assertion. ReadSetup and ReadEdge consume the one-bit
 * record type flag before building a record, which lets a test choose the style objects each edge
 * receives.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SWFTools.Tests
{
    public class ShapeTests
    {
        /// <summary>
        /// Edge type, start, end and control point of a segment, on one line.
        /// </summary>
        private static string Points(LineSegment segment)
        {
            // For example, "Straight 150,170>100,200 c125,185".
            return string.Format("{0} {1},{2}>{3},{4} c{5},{6}", segment.edgeType, segment.x1, segment.y1,
                segment.x2, segment.y2, segment.controlX, segment.controlY);
        }

        private static string Describe(LineSegment segment)
        {
            // Morph partners are shown with Points alone, since only the start segment's fill side
            // is asserted.
            return Points(segment) + " " + segment.edgeFillType;
        }

        [Fact]
        public void OptimizeLinesWalksThePenAndMakesASegmentPerStyle()
        {
            // The bytes hold one red solid fill, one blue line of width 20, and 0x22 for two fill
            // bits and two line bits.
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

            // Reads the fill array, the line array and the byte of bit widths that the setup
            // records use.
            Styles styles = new Styles(swf, TagType.DefineShape);
            FillStyle fill = styles.fillStyles.fillStyle[0];
            LineStyle line = styles.lineStyles.lineStyle[0];
            List<ShapeRecord> records = new List<ShapeRecord>();
            // The edges get their styles as arguments rather than from the setup records, and the
            // list ends with a ShapeRecordEnd.
            records.Add(ReadSetup(swf, styles));
            records.Add(ReadEdge(swf, null, fill, line));
            records.Add(ReadEdge(swf, null, fill, line));
            records.Add(ReadSetup(swf, styles));
            records.Add(ReadEdge(swf, fill, null, null));
            records.Add(ReadSetup(swf, styles));
            records.Add(ReadEdge(swf, null, null, null));
            records.Add(new ShapeRecordEnd());

            List<LineSegment> lines = new List<LineSegment>();
            // The expected list shows each segment's rules. A FillStyle0 side is reversed against
            // the pen direction, while a FillStyle1 side and a line keep the pen direction. A
            // straight edge's control point is its midpoint: (100+150)/2, (200+170)/2 = 125,185.
            // The last edge has no style and emits nothing.
            ShapeTools.OptimizeLines(records, false, lines);

            Assert.Equal(new[] {
                "Straight 150,170>100,200 c125,185 FillStyle0",
                "Straight 100,200>150,170 c125,185 LineStyle",
                "Curved 180,170>150,170 c160,180 FillStyle0",
                "Curved 150,170>180,170 c160,180 LineStyle",
                "Straight 180,170>180,210 c180,190 FillStyle1" }, lines.Select(Describe));
            // Same checks identity, so the segments must refer to the style objects passed in, not
            // to copies.
            Assert.Same(fill, lines[0].fillStyle);
            Assert.Same(fill, lines[4].fillStyle);
            Assert.Same(line, lines[3].lineStyle);
        }

        private static ShapeRecordSetup ReadSetup(SWFReader swf, Styles styles)
        {
            // A type flag of 0 marks a non-edge record; the edge reader expects 1.
            Assert.Equal(0u, swf.ReadUB(1));
            return new ShapeRecordSetup(swf, ref styles, styles.stylesCount.fillBitsCount,
                styles.stylesCount.lineBitsCount, TagType.DefineShape);
        }

        private static ShapeRecordEdge ReadEdge(SWFReader swf, FillStyle fillStyle1, FillStyle fillStyle0, LineStyle lineStyle)
        {
            Assert.Equal(1u, swf.ReadUB(1));
            return new ShapeRecordEdge(swf, fillStyle1, fillStyle0, lineStyle);
        }

        [Fact]
        public void MorphShapeEdgesPairByIndexAndOrientation()
        {
            // One morph fill goes from opaque red to green at alpha 128, and one line goes from
            // width 20 to 40. 0x11 gives the start edges one fill bit and one line bit.
            SWFReader swf = new Bits()
                .UI8(1, 0x00, 255, 0, 0, 255, 0, 255, 0, 128)
                .UI8(1).UI16(20).UI16(40).UI8(0, 0, 0, 255, 9, 9, 9, 255)
                .UI8(0x11)
                // move to 10,20 with fill 0 and line 1; right by 100, down by 50
                .UB(0, 1).UB(0x0b, 5).UB(6, 5).UB(10, 6).UB(20, 6).UB(1, 1).UB(1, 1)
                .UB(1, 1).UB(1, 1).UB(6, 4).UB(1, 1).UB(100, 8).UB(0, 8)
                .UB(1, 1).UB(1, 1).UB(6, 4).UB(0, 1).UB(1, 1).UB(50, 8)
                .UB(0, 6)
                .UI8(0x20)
                // move to 20,40 and fill 0 through the end edges' own 2 fill bits; curved:
                // control +50,-20, anchor +50,+20; down by 60
                .UB(0, 1).UB(0x03, 5).UB(7, 5).UB(20, 7).UB(40, 7).UB(1, 2)
                .UB(1, 1).UB(0, 1).UB(6, 4).UB(50, 8).UB(-20, 8).UB(50, 8).UB(20, 8)
                .UB(1, 1).UB(1, 1).UB(6, 4).UB(0, 1).UB(1, 1).UB(60, 8)
                .UB(0, 6)
                .UI8(99)
                .Reader();

            MorphShapeWithStyle morphShape = new MorphShapeWithStyle(swf, TagType.DefineMorphShape);
            List<LineSegment> morphLines = new List<LineSegment>();
            // The end list is built first, with the morph flag set. Passing it as the last
            // argument pairs each start segment with the end segment at the same index.
            ShapeTools.OptimizeLines(morphShape.shapeRecordsMorph, true, morphLines);
            List<LineSegment> lines = new List<LineSegment>();
            ShapeTools.OptimizeLines(morphShape.shapeRecords, false, lines, morphLines);

            // Each list holds a setup record, two edges and an end record.
            Assert.Equal(4, morphShape.shapeRecords.Count);
            Assert.Equal(4, morphShape.shapeRecordsMorph.Count);
            // The count of 2 comes from the end edges' own bit-width byte, not from the start's 1.
            Assert.Equal(2, morphShape.stylesCount.fillBitsCount);
            Assert.Equal(99, swf.ReadUI8());
            // A straight start edge may pair with a curved end edge. The fill sides of both are
            // reversed, so start and end still run the same way.
            Assert.Equal(new[] {
                "Straight 110,20>10,20 c60,20 FillStyle0 / Curved 120,40>20,40 c70,20",
                "Straight 10,20>110,20 c60,20 LineStyle / Curved 20,40>120,40 c70,20",
                "Straight 110,70>110,20 c110,45 FillStyle0 / Straight 120,100>120,40 c120,70",
                "Straight 110,20>110,70 c110,45 LineStyle / Straight 120,40>120,100 c120,70" },
                lines.Select(line => Describe(line) + " / " + Points(line.lineSegmentMorph)));
        }

        [Fact]
        public void DefineShape4StylesReadRgbaFillsFocalGradientsAndLineStyle2()
        {
            // The first line style uses start cap 1 and join 2, which brings in a miter factor of
            // 0x300; that factor is compared raw, not as 3.0. The second and third line styles set
            // the fill flag and read a fill style in place of a colour. The final 0x21 gives two
            // fill bits and one line bit.
            SWFReader swf = new Bits()
                .UI8(2).UI8(0x00, 10, 20, 30, 40)
                // focal radial: spread mode 1 above a count of 2, two stops, focal point -0.5
                .UI8(0x13).IdentityMatrix().UI8(0x42).UI8(0, 1, 2, 3, 4).UI8(255, 5, 6, 7, 8).UI16(0xff80)
                .UI8(3).UI16(40)
                .UB(1, 2).UB(2, 2).UB(0, 1).UB(1, 1).UB(0, 1).UB(1, 1).UB(0, 5).UB(1, 1).UB(2, 2)
                .UI16(0x300).UI8(50, 60, 70, 80)
                .UI16(60)
                .UB(0, 2).UB(0, 2).UB(1, 1).UB(0, 1).UB(1, 1).UB(0, 1).UB(0, 5).UB(0, 1).UB(0, 2)
                .UI8(0x00, 200, 100, 50, 255)
                .UI16(80).UI8(0x08, 0).UI8(0x10).IdentityMatrix().UI8(1).UI8(0, 7, 7, 7, 7)
                .UI8(0x21)
                .UI8(99)
                .Reader();

            Styles styles = new Styles(swf, TagType.DefineShape4);

            FillStyle solid = styles.fillStyles.fillStyle[0];
            Assert.Equal(new byte[] { 10, 20, 30, 40 }, new[] { solid.color.Red, solid.color.Green, solid.color.Blue, solid.color.Alpha });
            Gradient focal = styles.fillStyles.fillStyle[1].gradient;
            Assert.Equal(FillStyleType.FocalRadialGradient, focal.type);
            Assert.Equal(2, focal.gradientRecord.Count);
            Assert.Equal(8, focal.gradientRecord[1].color.Alpha);
            // 0xff80 read as a signed 8.8 value is -128 / 256 = -0.5.
            Assert.Equal(-0.5f, focal.focalPoint);

            LineStyle colored = styles.lineStyles.lineStyle[0];
            Assert.Equal(40, colored.width);
            Assert.Equal(new byte[] { 1, 2, 2 }, new[] { colored.startCapStyle, colored.joinStyle, colored.endCapStyle });
            Assert.Equal(new[] { false, true, false, true, true }, new[] { colored.hasFillFlag, colored.noHScaleFlag,
                colored.noVScaleFlag, colored.pixelHintingFlag, colored.noClose });
            Assert.Equal(0x300, colored.miterLimitFactor);
            Assert.Equal(80, colored.color.Alpha);

            LineStyle filled = styles.lineStyles.lineStyle[1];
            Assert.Equal(60, filled.width);
            Assert.True(filled.hasFillFlag && filled.noVScaleFlag);
            // A line with a fill takes its colour by reference: the solid fill's colour, or the
            // first gradient record's colour.
            Assert.Same(filled.fillType.color, filled.color);
            Assert.Equal(200, filled.color.Red);
            LineStyle gradientFilled = styles.lineStyles.lineStyle[2];
            Assert.Same(gradientFilled.fillType.gradient.gradientRecord[0].color, gradientFilled.color);

            Assert.Equal(new byte[] { 2, 1 }, new[] { styles.stylesCount.fillBitsCount, styles.stylesCount.lineBitsCount });
            Assert.Equal(99, swf.ReadUI8());
        }
    }
}
