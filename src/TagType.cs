/*
 * Names the numeric tag ids that readers compare a tag's id against to choose how its body is laid
 * out. Shape reads a style table only for the four DefineShape ids, ButtonRecord reads a colour
 * transform, filters and blend mode only under DefineButton2, and DefineText scales glyphs by the
 * font's id. Ids with no constant here, such as 27, 30 and 44, have no name to compare against.
 */
namespace SWFTools
{
    /// <summary>
    /// Tag ids as they stand in the upper 10 bits of a record header.
    /// </summary>
    public static class TagType
    {
        /// <summary>
        /// An End tag closes a tag list, such as the list of the main file or of a sprite.
        /// </summary>
        public const ushort End                  = 0;
        public const ushort ShowFrame            = 1;
        public const ushort DefineShape          = 2;
        public const ushort FreeCharacter        = 3;
        public const ushort PlaceObject          = 4;
        public const ushort RemoveObject         = 5;
        public const ushort DefineBits           = 6;
        public const ushort DefineButton         = 7;
        /// <summary>
        /// JPEGTables keeps this tag's body, less its start and end markers, on the display list
        /// for the DefineBits images that follow.
        /// </summary>
        public const ushort JPEGTables           = 8;
        public const ushort SetBackgroundColor   = 9;
        public const ushort DefineFont           = 10;
        public const ushort DefineText           = 11;
        public const ushort DoAction             = 12;
        public const ushort DefineFontInfo       = 13;
        public const ushort DefineSound          = 14;
        public const ushort StartSound           = 15;
        public const ushort StopSound            = 16;
        public const ushort DefineButtonSound    = 17;
        public const ushort SoundStreamHead      = 18;
        public const ushort SoundStreamBlock     = 19;
        public const ushort DefineBitsLossless   = 20;
        public const ushort DefineBitsJPEG2      = 21;
        public const ushort DefineShape2         = 22;
        public const ushort DefineButtonCxform   = 23;
        public const ushort Protect              = 24;
        public const ushort PathsArePostscript   = 25;
        public const ushort PlaceObject2         = 26;
        public const ushort RemoveObject2        = 28;
        public const ushort SyncFrame            = 29;
        public const ushort FreeAll              = 31;
        public const ushort DefineShape3         = 32;
        /// <summary>
        /// DefineText and DefineText2 share one reader, which passes the id on to its text records.
        /// </summary>
        public const ushort DefineText2          = 33;
        public const ushort DefineButton2        = 34;
        public const ushort DefineBitsJPEG3      = 35;
        public const ushort DefineBitsLossless2  = 36;
        public const ushort DefineEditText       = 37;
        public const ushort DefineVideo          = 38;
        public const ushort DefineSprite         = 39;
        public const ushort NameCharacter        = 40;
        public const ushort SerialNumber         = 41;
        public const ushort DefineTextFormat     = 42;
        public const ushort FrameLabel           = 43;
        public const ushort SoundStreamHead2     = 45;
        /// <summary>
        /// DefineShape takes this id as a morph shape: end bounds, an offset, and the start and end
        /// records follow the start bounds.
        /// </summary>
        public const ushort DefineMorphShape     = 46;
        public const ushort GenerateFrame        = 47;
        public const ushort DefineFont2          = 48;
        public const ushort GeneratorCommand     = 49;
        public const ushort DefineCommandObject  = 50;
        public const ushort CharacterSet         = 51;
        public const ushort ExternalFont         = 52;
        public const ushort Export               = 56;
        public const ushort Import               = 57;
        public const ushort ProtectDebug         = 58;
        public const ushort DoInitAction         = 59;
        public const ushort DefineVideoStream    = 60;
        public const ushort VideoFrame           = 61;
        public const ushort DefineFontInfo2      = 62;
        public const ushort ProtectDebug2        = 64;
        public const ushort ScriptLimits         = 65;
        public const ushort SetTabIndex          = 66;
        public const ushort FileAttributes       = 69;
        public const ushort PlaceObject3         = 70;
        public const ushort Import2              = 71;
        public const ushort DefineFontAlignZones = 73;
        public const ushort CSMTextSettings      = 74;
        /// <summary>
        /// Glyphs of this font are scaled by a 20480-unit em square instead of 1024 when text is
        /// drawn.
        /// </summary>
        public const ushort DefineFont3          = 75;
        public const ushort Metadata             = 77;
        public const ushort DefineScalingGrid    = 78;
        /// <summary>
        /// Under this id DefineShape reads edge bounds and a flags byte between the shape bounds
        /// and the style table.
        /// </summary>
        public const ushort DefineShape4         = 83;
        public const ushort DefineMorphShape2    = 84;
    }
}
