/*
 * Parses a morph shape in order: the style table, the start edge records, a byte alignment, a new
 * bit-width header, and then the end edge records. ReadShapeRecords serves both passes. It turns
 * the bit stream into setup, edge and end records and tracks the current fill and line styles, so
 * each edge carries the styles in effect when it was read. The order matters: stylesCount is still
 * null during the first pass and must be set before the second.
 */
using System.Collections.Generic;

namespace SWFTools
{
    public class MorphShapeWithStyle
    {
        public Styles styles;
        public StylesCount stylesCount;
        public List<ShapeRecord> shapeRecords = new List<ShapeRecord>();
        public List<ShapeRecord> shapeRecordsMorph = new List<ShapeRecord>();

        public MorphShapeWithStyle(SWFReader swf, ushort tagId)
        {
            styles = new Styles(swf, tagId);
            // Setup records may replace this.styles through the ref parameter, so the end pass
            // looks up indices in whatever table the start pass left in place.
            ReadShapeRecords(swf, this.shapeRecords, tagId);
            // Drops the leftover bits of the last start record so the next header is read from a
            // byte boundary.
            swf.AlignByte();
            stylesCount = new StylesCount(swf, tagId);
            ReadShapeRecords(swf, this.shapeRecordsMorph, tagId);
        }

        private void ReadShapeRecords(SWFReader swf, List<ShapeRecord> shapeRecords, ushort tagId)
        {
            byte typeFlag;
            bool endShape = false;
            FillStyle fillStyle0 = null;
            FillStyle fillStyle1 = null;
            LineStyle lineStyle = null;

            do
            {
                // This single bit selects the record kind: 0 for a setup or end record, 1 for an
                // edge.
                typeFlag = (byte)swf.ReadUB(1);

                Program.OutputLine("-> SHAPE RECORD <-");

                if (typeFlag == 0)
                {
                    // The start edges take their bit widths from styles.stylesCount; the end
                    // edges from the second stylesCount, which is read just before them. Passing
                    // styles by ref lets a new-styles record replace the table used for later
                    // lookups.
                    StylesCount bits = stylesCount ?? styles.stylesCount;
                    ShapeRecordSetup shapeRecordSetup = new ShapeRecordSetup(swf, ref styles,
                        bits.fillBitsCount, bits.lineBitsCount, tagId);

                    if (!shapeRecordSetup.shapeHasNewStyles && !shapeRecordSetup.shapeHasLineStyle &&
                        !shapeRecordSetup.shapeHasFillStyle1 && !shapeRecordSetup.shapeHasFillStyle0 &&
                        !shapeRecordSetup.shapeHasMoveTo)
                    {
                        // End shape record
                        shapeRecords.Add(new ShapeRecordEnd());
                        // The loop ends only at the end record, so input that lacks one keeps the
                        // reader going until the reader itself fails.
                        endShape = true;
                    }
                    else
                    {
                        shapeRecords.Add(shapeRecordSetup);

                        // FillStyle0
                        if (shapeRecordSetup.shapeHasFillStyle0)
                        {
                            if (shapeRecordSetup.shapeFillStyle0 > 0)
                            {
                                // Style indices are 1-based and 0 means none, so index 2 picks
                                // fillStyle[1] of the current table.
                                fillStyle0 = styles.fillStyles.fillStyle[shapeRecordSetup.shapeFillStyle0 - 1];
                            }
                            else
                            {
                                fillStyle0 = null;
                            }
                        }

                        // FillStyle1
                        if (shapeRecordSetup.shapeHasFillStyle1)
                        {
                            if (shapeRecordSetup.shapeFillStyle1 > 0)
                            {
                                fillStyle1 = styles.fillStyles.fillStyle[shapeRecordSetup.shapeFillStyle1 - 1];
                            }
                            else
                            {
                                fillStyle1 = null;
                            }
                        }

                        // LineStyle
                        if (shapeRecordSetup.shapeHasLineStyle)
                        {
                            if (shapeRecordSetup.shapeLineStyle > 0)
                            {
                                lineStyle = styles.lineStyles.lineStyle[shapeRecordSetup.shapeLineStyle - 1];
                            }
                            else
                            {
                                lineStyle = null;
                            }
                        }
                    }
                }
                else if (typeFlag == 1)
                {
                    // The current fillStyle1 and fillStyle0 are passed in that order, with the
                    // line style. They stay in effect for later edges until a setup record changes
                    // them.
                    shapeRecords.Add(new ShapeRecordEdge(swf, fillStyle1, fillStyle0, lineStyle));
                }
            }
            while (!endShape);
        }
    }
}
