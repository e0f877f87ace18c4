using System.Collections.Generic;

namespace SWFTools
{
    /// <summary>
    /// The records of one shape, with the segments and figures made from them. A font glyph has
    /// no style table, so any style index above 0 stands for the glyph's one solid fill, which a
    /// text record colours. The DefineShape tags read a style table first.
    /// </summary>
    public class Shape
    {
        public Styles styles;
        public StylesCount stylesCount;
        public List<ShapeRecord> shapeRecords = new List<ShapeRecord>();
        public List<LineSegment> lines = new List<LineSegment>();
        public List<Figure> figures = new List<Figure>();
        private FillStyle glyphFill;

        public Shape(SWFReader swf, ushort tagId)
        {
            if (tagId == TagType.DefineShape || tagId == TagType.DefineShape2 ||
                tagId == TagType.DefineShape3 || tagId == TagType.DefineShape4)
            {
                styles = new Styles(swf, tagId);
            }
            else
            {
                stylesCount = new StylesCount(swf, tagId);
                glyphFill = new FillStyle();
            }

            ReadShapeRecords(swf, tagId);
        }

        /// <summary>
        /// Reads records until the end record, by the rules of MorphShapeWithStyle's reader: the
        /// styles chosen by a setup record carry into the edges that follow, and a new-styles
        /// record replaces the table that later indices resolve against.
        /// </summary>
        private void ReadShapeRecords(SWFReader swf, ushort tagId)
        {
            FillStyle fillStyle0 = null;
            FillStyle fillStyle1 = null;
            LineStyle lineStyle = null;

            while (true)
            {
                Program.OutputLine("-> SHAPE RECORD <-");

                if (swf.ReadUB(1) == 1)
                {
                    shapeRecords.Add(new ShapeRecordEdge(swf, fillStyle1, fillStyle0, lineStyle));
                    continue;
                }

                StylesCount bits = styles != null ? styles.stylesCount : stylesCount;
                ShapeRecordSetup setup = new ShapeRecordSetup(swf, ref styles, bits.fillBitsCount, bits.lineBitsCount, tagId);

                if (!setup.shapeHasNewStyles && !setup.shapeHasLineStyle && !setup.shapeHasFillStyle1 &&
                    !setup.shapeHasFillStyle0 && !setup.shapeHasMoveTo)
                {
                    shapeRecords.Add(new ShapeRecordEnd());
                    break;
                }

                shapeRecords.Add(setup);

                if (setup.shapeHasFillStyle0)
                {
                    fillStyle0 = GetFillStyle(setup.shapeFillStyle0);
                }

                if (setup.shapeHasFillStyle1)
                {
                    fillStyle1 = GetFillStyle(setup.shapeFillStyle1);
                }

                if (setup.shapeHasLineStyle)
                {
                    lineStyle = setup.shapeLineStyle > 0 && styles != null ?
                        styles.lineStyles.lineStyle[setup.shapeLineStyle - 1] : null;
                }
            }
        }

        /// <summary>
        /// Index n selects element n - 1 and 0 clears the style.
        /// </summary>
        private FillStyle GetFillStyle(ushort index)
        {
            if (index == 0)
            {
                return null;
            }

            return styles != null ? styles.fillStyles.fillStyle[index - 1] : glyphFill;
        }
    }
}
