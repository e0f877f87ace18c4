/*
 * Reads one line style, with the layout chosen by tag id. Every branch sets color, so a renderer
 * can stroke with it directly. GetMorphWidth and GetMorphColor blend between start and end values
 * using a position from 0 to 65535. Both rely on the end values that only the DefineMorphShape
 * branch reads.
 */
namespace SWFTools
{
    /// <summary>
    /// For tag 46, both the start and end width and colour are read. Tag 32 reads RGBA; tag 83
    /// reads a LINESTYLE2, whose colour is RGBA or comes from a fill; other tags read RGB.
    /// </summary>
    public class LineStyle
    {
        public ushort width;
        public ushort widthMorph;
        public RGBA color;
        public RGBA colorMorph;
        public byte startCapStyle;
        public byte joinStyle;
        public bool hasFillFlag;
        public bool noHScaleFlag;
        public bool noVScaleFlag;
        public bool pixelHintingFlag;
        public bool noClose;
        public byte endCapStyle;
        public ushort miterLimitFactor;
        public FillStyle fillType;

        public LineStyle(SWFReader swf, ushort tagId)
        {
            width = swf.ReadUI16();

            Program.OutputLine("Line width  : {0}", width);

            if (tagId == TagType.DefineMorphShape)
            {
                widthMorph = swf.ReadUI16();
                Program.OutputLine("Width morph : {0}", widthMorph);

                color = new RGBA(swf, tagId, true);
                colorMorph = new RGBA(swf, tagId, true);
            }
            else if (tagId == TagType.DefineShape3)
            {
                color = new RGBA(swf, tagId, true);
            }
            else if (tagId == TagType.DefineShape4)
            {
                // DefineShape4 line styles begin with 16 packed bits: a 2-bit cap code, a 2-bit
                // join code, four flags, five reserved bits, the no-close flag and a 2-bit end
                // cap.
                startCapStyle = (byte)swf.ReadUB(2);
                joinStyle = (byte)swf.ReadUB(2);
                hasFillFlag = swf.ReadBit();
                noHScaleFlag = swf.ReadBit();
                noVScaleFlag = swf.ReadBit();
                pixelHintingFlag = swf.ReadBit();
                // The reserved bits are read and discarded so that the following flag is taken
                // from the right bit position.
                swf.ReadUB(5);
                noClose = swf.ReadBit();
                endCapStyle = (byte)swf.ReadUB(2);

                Program.OutputLine("Start cap   : {0}", startCapStyle);
                Program.OutputLine("Join style  : {0}", joinStyle);
                Program.OutputLine("End cap     : {0}", endCapStyle);

                // Join style 2 is a miter join, whose limit is 8.8 fixed point.
                if (joinStyle == 2)
                {
                    miterLimitFactor = swf.ReadUI16();
                    // Example: a stored value of 512 is logged as 2.
                    Program.OutputLine("Miter limit : {0}", miterLimitFactor / 256f);
                }

                if (hasFillFlag)
                {
                    // Strokes are drawn with color, so a filled line takes the fill's solid colour,
                    // else its first gradient stop's, else black.
                    fillType = new FillStyle(swf, tagId);
                    // A gradient fill has no solid colour, so color is null here and the fallback
                    // below applies.
                    color = fillType.color;
                    if (color == null)
                    {
                        color = fillType.gradient != null && fillType.gradient.count > 0 ?
                            fillType.gradient.gradientRecord[0].color : new RGBA();
                    }
                }
                else
                {
                    color = new RGBA(swf, tagId, true);
                }
            }
            else
            {
                color = new RGBA(swf, tagId, false);
            }
        }

        public RGBA GetMorphColor(ushort morphPosition)
        {
            RGBA morphColor = new RGBA();

            morphColor.Red = (byte)(color.Red + (colorMorph.Red - color.Red) * morphPosition / 65535);
            morphColor.Green = (byte)(color.Green + (colorMorph.Green - color.Green) * morphPosition / 65535);
            morphColor.Blue = (byte)(color.Blue + (colorMorph.Blue - color.Blue) * morphPosition / 65535);
            morphColor.Alpha = (byte)(color.Alpha + (colorMorph.Alpha - color.Alpha) * morphPosition / 65535);

            return morphColor;
        }

        public ushort GetMorphWidth(ushort morphPosition)
        {
            // Width is in twips. Going from 20 to 60 at position 32767 gives 20 + 40*32767/65535 =
            // 20 + 19 = 39.
            return (ushort)(width + (widthMorph - width) * morphPosition / 65535);
        }
    }
}
