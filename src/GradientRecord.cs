/*
 * Reads one gradient stop: a ratio byte and a colour, plus an end ratio and an end RGBA colour for
 * morph-shape tags. The GetMorph methods interpolate linearly between the start and end values
 * using a morph position from 0 to 65535.
 */
namespace SWFTools
{
    public class GradientRecord
    {
        public byte position;
        public RGBA color;
        public byte positionMorph;
        public RGBA colorMorph;

        public GradientRecord(SWFReader swf, ushort tagId)
        {
            position = swf.ReadUI8();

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
                positionMorph = swf.ReadUI8();
                Program.OutputLine("Morph Positn: {0}", positionMorph);

                colorMorph = new RGBA(swf, tagId, true);
            }
        }

        public RGBA GetMorphColor(ushort morphPosition)
        {
            RGBA morphColor = new RGBA();

            // Integer maths truncates toward zero. Red going from 200 to 100 at position 32767
            // gives 200 + (-100*32767/65535) = 200 - 49 = 151.
            morphColor.Red = (byte)(color.Red + (colorMorph.Red - color.Red) * morphPosition / 65535);
            morphColor.Green = (byte)(color.Green + (colorMorph.Green - color.Green) * morphPosition / 65535);
            morphColor.Blue = (byte)(color.Blue + (colorMorph.Blue - color.Blue) * morphPosition / 65535);
            morphColor.Alpha = (byte)(color.Alpha + (colorMorph.Alpha - color.Alpha) * morphPosition / 65535);

            return morphColor;
        }

        public byte GetMorphPosition(ushort morphPosition)
        {
            // Example: a ratio going from 0 to 255 at position 32767 gives 255*32767/65535 = 127.
            return (byte)(position + (positionMorph - position) * morphPosition / 65535);
        }
    }
}
