/*
 * Names the values of a fill style's type byte: 0x00 is a solid colour, 0x10 to 0x13 are
 * gradients, and 0x40 to 0x43 are the bitmap fills, repeated or clipped, smoothed or not.
 */
namespace SWFTools
{
    /// <summary>
    /// Values of a fill style's type byte.
    /// </summary>
    public static class FillStyleType
    {
        public const byte Solid                  = 0x00;
        public const byte LinearGradient         = 0x10;
        public const byte RadialGradient         = 0x12;
        public const byte FocalRadialGradient    = 0x13;
        public const byte RepeatedBit            = 0x40;
        public const byte ClippedBit             = 0x41;
        public const byte NonSmoothedRepeatedBit = 0x42;
        public const byte NonSmoothedClippedBit  = 0x43;
    }
}
