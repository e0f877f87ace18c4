namespace SWFTools
{
    /// <summary>
    /// One gradient stop. Its position is a ratio from 0 to 255, and morph tags 46 and 84 add an
    /// end position and colour.
    /// </summary>
    public class GradientRecord
    {
        public byte position;
        public RGBA color;
        public byte positionMorph;
        public RGBA colorMorph;

        public GradientRecord(SWFReader swf, ushort tagId)
        {
            position = (byte)swf.ReadUI8();

            Program.OutputLine("Position    : {0}", position);

            // DefineShape and DefineShape2 store RGB, while every other tag stores RGBA.
            if (tagId == TagType.DefineShape || tagId == TagType.DefineShape2)
            {
                color = new RGBA(swf, tagId, false);
            }
            else
            {
                color = new RGBA(swf, tagId, true);
            }

            if (tagId == TagType.DefineMorphShape || tagId == TagType.DefineMorphShape2)
            {
                positionMorph = (byte)swf.ReadUI8();
                Program.OutputLine("Morph Positn: {0}", positionMorph);

                colorMorph = new RGBA(swf, tagId, true);
            }
        }

        public RGBA GetMorphColor(ushort morphPosition)
        {
            RGBA morphColor = new RGBA();

            morphColor.Red = (byte)((int)color.Red + ((int)colorMorph.Red - (int)color.Red) * morphPosition / 65535);
            morphColor.Green = (byte)((int)color.Green + ((int)colorMorph.Green - (int)color.Green) * morphPosition / 65535);
            morphColor.Blue = (byte)((int)color.Blue + ((int)colorMorph.Blue - (int)color.Blue) * morphPosition / 65535);
            morphColor.Alpha = (byte)((int)color.Alpha + ((int)colorMorph.Alpha - (int)color.Alpha) * morphPosition / 65535);

            return morphColor;
        }

        /// <summary>
        /// Blends the stop position, e.g. 0 to 255 at 16384 gives 63.
        /// </summary>
        public byte GetMorphPosition(ushort morphPosition)
        {
            return (byte)((int)position + ((int)positionMorph - (int)position) * morphPosition / 65535);
        }
    }
}
