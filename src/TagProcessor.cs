/*
 * Drives playback of the tag stream. Each ProcessNextTag call either reads one tag record from the
 * SWFReader, builds an object for the tag kinds it handles and optionally keeps it, or, when
 * replaying, takes the next kept tag in a loop. In either case the tag can then be executed
 * against the shared DisplayList. GetNextFrame repeats this up to a ShowFrame and then advances
 * sprites, so one call yields one frame. Replay needs an earlier pass with read true and
 * retainTags set, since only that pass fills the tag list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SWFTools
{
    public class TagProcessor
    {
        private SWFReader swf;
        /// <summary>
        /// When true, every tag object built while reading is appended to tags, End and ShowFrame
        /// included, so that calls with read false can replay them.
        /// </summary>
        private bool retainTags = false;
        /// <summary>
        /// The file version, which only the PlaceObject2 and DefineSprite constructors receive.
        /// </summary>
        private byte version;
        private DisplayList displayList;
        private List<Tag> tags = new List<Tag>();
        /// <summary>
        /// Starts at -1 because replay increments before indexing, so the first replay call lands
        /// on entry 0.
        /// </summary>
        private int currentTagIndex = -1;

        public TagProcessor(SWFReader swf, byte version, DisplayList displayList, bool retainTags)
        {
            this.swf = swf;
            this.version = version;
            this.displayList = displayList;
            this.retainTags = retainTags;
        }

        /// <summary>
        /// Processes tags until one is a ShowFrame and returns its ID. While reading, an End tag
        /// also stops the loop and its ID is returned, so the caller can tell the stream has ended.
        /// During replay End does not stop the loop and the list wraps to its start, so playback
        /// continues from the first frame.
        /// </summary>
        public ushort GetNextFrame(bool read, bool execute)
        {
            ushort tagId = 0;

            do
            {
                tagId = ProcessNextTag(read, execute);
                if (read && tagId == TagType.End)
                {
                    break;
                }
            } while (tagId != TagType.ShowFrame);

            // Sprites advance once per call, whether the frame ended on ShowFrame or End.
            displayList.AdvanceSprites();

            return tagId;
        }

        /// <summary>
        /// Returns the ID of the tag handled. With read true, the stream is moved at least to the
        /// end of the tag's body, whether or not the tag has a class here. With read false, nothing
        /// is read from the stream.
        /// </summary>
        public ushort ProcessNextTag(bool read, bool execute)
        {
            ushort recordHeader = 0;
            ushort tagId = 0;
            long tagLength = 0;
            long tagStart = 0;
            Tag tag = null;

            if (read)
            {
                // The 16-bit header packs the tag ID into its upper 10 bits and the length into
                // its lower 6. For example, 0x0040 is ID 1 with length 0, and 0x00BF is ID 2 with
                // the short length 63.
                recordHeader = swf.ReadUI16();
                tagId = (ushort)(recordHeader >> 6);
                tagLength = recordHeader & 0x3f;
                // Every tag read is counted by ID, including tags that have no class here.
                TagStats.Count[tagId]++;
                // A short length of 63 (0x3F) means the real length follows as a 32-bit value,
                // which allows bodies of 63 bytes or more.
                if (tagLength == 0x3f)
                {
                    tagLength = swf.ReadSI32();
                }
                // tagStart is the first body byte after the full header. The skip loop at the end
                // measures from here.
                tagStart = swf.Position;
                Program.OutputLine("Position    : {0}", tagStart);
                Program.OutputLine("-- DATA BLOCK --");
                Program.OutputLine("Tag ID      : {0} - {1}"
                    , tagId, GetTagType(tagId));
                Program.OutputLine("Tag length  : {0} bytes"
                    , tagLength);

                // Only the IDs listed get an object. Any other ID leaves tag null, so the tag is
                // neither executed nor retained, and its body is skipped unread.
                switch (tagId)
                {
                    case TagType.End:
                        // End and ShowFrame have no body, so they are built without the reader.
                        tag = new End();
                        break;
                    case TagType.ShowFrame:
                        tag = new ShowFrame();
                        break;
                    case TagType.DefineShape:
                    case TagType.DefineShape2:
                    case TagType.DefineShape3:
                    case TagType.DefineShape4:
                    case TagType.DefineMorphShape:
                        // All four shape versions and DefineMorphShape share one reader class,
                        // which uses tagId to tell their layouts apart.
                        tag = new DefineShape(swf, tagId);
                        break;
                    case TagType.PlaceObject:
                        // PlaceObject also receives the tag length.
                        tag = new PlaceObject(swf, tagId, tagLength);
                        break;
                    case TagType.RemoveObject:
                    case TagType.RemoveObject2:
                        tag = new RemoveObject(swf, tagId);
                        break;
                    case TagType.JPEGTables:
                        // JPEG table and bitmap tags receive the display list and tag length as
                        // well as the reader.
                        tag = new JPEGTables(swf, displayList, tagId, tagLength);
                        break;
                    case TagType.DefineBits:
                    case TagType.DefineBitsJPEG2:
                    case TagType.DefineBitsJPEG3:
                    case TagType.DefineBitsLossless:
                    case TagType.DefineBitsLossless2:
                        tag = new DefineBits(swf, displayList, tagId, tagLength);
                        break;
                    case TagType.SetBackgroundColor:
                        tag = new SetBackgroundColor(swf, displayList, tagId);
                        break;
                    case TagType.PlaceObject2:
                        // PlaceObject2 and DefineSprite receive the file version.
                        tag = new PlaceObject2(swf, version, tagId);
                        break;
                    case TagType.DefineFont:
                    case TagType.DefineFont2:
                    case TagType.DefineFont3:
                        tag = new DefineFont(swf, tagId);
                        break;
                    case TagType.DefineText:
                    case TagType.DefineText2:
                        tag = new DefineText(swf, tagId);
                        break;
                    case TagType.DefineSprite:
                        tag = new DefineSprite(swf, version, tagId);
                        break;
                    case TagType.DefineButton:
                    case TagType.DefineButton2:
                        tag = new DefineButton(swf, tagId);
                        break;
                }

                if (retainTags && tag != null)
                {
                    tags.Add(tag);
                }
            }
            else
            {
                // Replay advances first and wraps to 0 after the last kept tag, so the kept tags
                // cycle without end.
                currentTagIndex++;
                if (currentTagIndex >= tags.Count)
                {
                    currentTagIndex = 0;
                }
                tag = tags[currentTagIndex];
                tagId = tag.TagId;
            }

            if (tag != null)
            {
                // With execute false, the tag is only read or stepped over and the display list
                // stays unchanged.
                if (execute)
                {
                    tag.Execute(displayList);
                }
            }

            if (read)
            {
                // Any bytes the constructor left unread are consumed one at a time up to the
                // declared end. If a constructor read past the end, nothing is rewound.
                while (swf.Position < tagStart + tagLength)
                {
                    swf.ReadByte();
                }
            }

            return tagId;
        }

        /// <summary>
        /// Maps a tag ID to its name followed by a version label; for example, ShowFrame gives
        /// "ShowFrame (V1.0)". Any ID not listed gives "(unknown)". ProcessNextTag uses this for
        /// its tag ID output line.
        /// </summary>
        public static string GetTagType(ushort tagID)
        {
            string tagType = "(unknown)";

            // Many IDs named here, such as the sound, action and video tags, have no class in
            // ProcessNextTag. They are only named, counted and skipped.
            switch (tagID)
            {
                case TagType.End:
                    tagType = "End (V1.0)";
                    break;
                case TagType.ShowFrame:
                    tagType = "ShowFrame (V1.0)";
                    break;
                case TagType.DefineShape:
                    tagType = "DefineShape (V1.0)";
                    break;
                case TagType.FreeCharacter:
                    tagType = "FreeCharacter (V1.0)";
                    break;
                case TagType.PlaceObject:
                    tagType = "PlaceObject (V1.0)";
                    break;
                case TagType.RemoveObject:
                    tagType = "RemoveObject (V1.0)";
                    break;
                case TagType.DefineBits:
                    tagType = "DefineBits (V1.0)";
                    break;
                case TagType.DefineButton:
                    tagType = "DefineButton (V1.0)";
                    break;
                case TagType.JPEGTables:
                    tagType = "JPEGTables (V1.0)";
                    break;
                case TagType.SetBackgroundColor:
                    tagType = "SetBackgroundColor (V1.0)";
                    break;
                case TagType.DefineFont:
                    tagType = "DefineFont (V1.0)";
                    break;
                case TagType.DefineText:
                    tagType = "DefineText (V1.0)";
                    break;
                case TagType.DoAction:
                    tagType = "DoAction (V1.0)";
                    break;
                case TagType.DefineFontInfo:
                    tagType = "DefineFontInfo (V1.0)";
                    break;
                case TagType.DefineSound:
                    tagType = "DefineSound (V2.0)";
                    break;
                case TagType.StartSound:
                    tagType = "StartSound (V2.0)";
                    break;
                case TagType.StopSound:
                    tagType = "StopSound (V2.0)";
                    break;
                case TagType.DefineButtonSound:
                    tagType = "DefineButtonSound (V2.0)";
                    break;
                case TagType.SoundStreamHead:
                    tagType = "SoundStreamHead (V2.0)";
                    break;
                case TagType.SoundStreamBlock:
                    tagType = "SoundStreamBlock (V2.0)";
                    break;
                case TagType.DefineBitsLossless:
                    tagType = "DefineBitsLossless (V2.0)";
                    break;
                case TagType.DefineBitsJPEG2:
                    tagType = "DefineBitsJPEG2 (V2.0)";
                    break;
                case TagType.DefineShape2:
                    tagType = "DefineShape2 (V2.0)";
                    break;
                case TagType.DefineButtonCxform:
                    tagType = "DefineButtonCxform (V2.0)";
                    break;
                case TagType.Protect:
                    tagType = "Protect (V2.0)";
                    break;
                case TagType.PathsArePostscript:
                    tagType = "PathsArePostscript (V3.0)";
                    break;
                case TagType.PlaceObject2:
                    tagType = "PlaceObject2 (V3.0)";
                    break;
                case TagType.RemoveObject2:
                    tagType = "RemoveObject2 (V3.0)";
                    break;
                case TagType.SyncFrame:
                    tagType = "SyncFrame (V3.0)";
                    break;
                case TagType.FreeAll:
                    tagType = "FreeAll (V3.0)";
                    break;
                case TagType.DefineShape3:
                    tagType = "DefineShape3 (V3.0)";
                    break;
                case TagType.DefineText2:
                    tagType = "DefineText2 (V3.0)";
                    break;
                case TagType.DefineButton2:
                    tagType = "DefineButton2 (V3.0)";
                    break;
                case TagType.DefineBitsJPEG3:
                    tagType = "DefineBitsJPEG3 (V3.0)";
                    break;
                case TagType.DefineBitsLossless2:
                    tagType = "DefineBitsLossless2 (V3.0)";
                    break;
                case TagType.DefineSprite:
                    tagType = "DefineSprite (V3.0)";
                    break;
                case TagType.NameCharacter:
                    tagType = "NameCharacter (V3.0)";
                    break;
                case TagType.SerialNumber:
                    tagType = "SerialNumber (V3.0)";
                    break;
                case TagType.DefineTextFormat:
                    tagType = "DefineTextFormat (V3.0)";
                    break;
                case TagType.FrameLabel:
                    tagType = "FrameLabel (V3.0)";
                    break;
                case TagType.SoundStreamHead2:
                    tagType = "SoundStreamHead2 (V3.0)";
                    break;
                case TagType.DefineMorphShape:
                    tagType = "DefineMorphShape (V3.0)";
                    break;
                case TagType.GenerateFrame:
                    tagType = "GenerateFrame (V3.0)";
                    break;
                case TagType.DefineFont2:
                    tagType = "DefineFont2 (V3.0)";
                    break;
                case TagType.GeneratorCommand:
                    tagType = "GeneratorCommand (V3.0)";
                    break;
                case TagType.DefineEditText:
                    tagType = "DefineEditText (V4.0)";
                    break;
                case TagType.DefineVideo:
                    tagType = "DefineVideo (V4.0)";
                     break;
                case TagType.DefineCommandObject:
                    tagType = "DefineCommandObject (V5.0)";
                    break;
                case TagType.CharacterSet:
                    tagType = "CharacterSet (V5.0)";
                    break;
                case TagType.ExternalFont:
                    tagType = "ExternalFont (V5.0)";
                    break;
                case TagType.Export:
                    tagType = "Export (V5.0)";
                    break;
                case TagType.Import:
                    tagType = "Import (V5.0)";
                    break;
                case TagType.ProtectDebug:
                    tagType = "ProtectDebug (V5.0)";
                    break;
                case TagType.DoInitAction:
                    tagType = "DoInitAction (V6.0)";
                    break;
                case TagType.DefineVideoStream:
                    tagType = "DefineVideoStream (V6.0)";
                    break;
                case TagType.VideoFrame:
                    tagType = "VideoFrame (V6.0)";
                    break;
                case TagType.DefineFontInfo2:
                    tagType = "DefineFontInfo2 (V6.0)";
                    break;
                case TagType.ProtectDebug2:
                    tagType = "ProtectDebug2 (V6.0)";
                    break;
                case TagType.ScriptLimits:
                    tagType = "ScriptLimits (V7.0)";
                    break;
                case TagType.SetTabIndex:
                    tagType = "SetTabIndex (V7.0)";
                    break;
                case TagType.FileAttributes:
                    tagType = "FileAttributes (V8.0)";
                    break;
                case TagType.PlaceObject3:
                    tagType = "PlaceObject3 (V8.0)";
                    break;
                case TagType.Import2:
                    tagType = "Import2 (V8.0)";
                    break;
                case TagType.DefineFontAlignZones:
                    tagType = "DefineFontAlignZones (V8.0)";
                    break;
                case TagType.CSMTextSettings:
                    tagType = "CSMTextSettings (V8.0)";
                    break;
                case TagType.DefineFont3:
                    tagType = "DefineFont3 (V8.0)";
                    break;
                case TagType.Metadata:
                    tagType = "Metadata (V8.0)";
                    break;
                case TagType.DefineScalingGrid:
                    tagType = "DefineScalingGrid (V8.0)";
                    break;
                case TagType.DefineShape4:
                    tagType = "DefineShape4 (V8.0)";
                    break;
                case TagType.DefineMorphShape2:
                    tagType = "DefineMorphShape2 (V8.0)";
                    break;
            }

            return tagType;
        }

        /// <summary>
        /// Groups character-defining tag IDs by the kind of entry they create. Every shape version
        /// maps to Shape, the button and text versions to Button and Text, DefineSprite to Sprite,
        /// and both morph shapes to MorphShape. Bitmap and font definitions fall through to
        /// "(unknown)".
        /// </summary>
        public static string GetDictionaryType(ushort tagID)
        {
            string dictionaryType = "(unknown)";

            switch (tagID)
            {
                case TagType.DefineShape:
                case TagType.DefineShape2:
                case TagType.DefineShape3:
                case TagType.DefineShape4:
                    dictionaryType = "Shape";
                    break;
                case TagType.DefineButton:
                case TagType.DefineButton2:
                    dictionaryType = "Button";
                    break;
                case TagType.DefineText:
                case TagType.DefineText2:
                    dictionaryType = "Text";
                    break;
                case TagType.DefineSprite:
                    dictionaryType = "Sprite";
                    break;
                case TagType.DefineMorphShape:
                case TagType.DefineMorphShape2:
                    dictionaryType = "MorphShape";
                    break;
            }

            return dictionaryType;
        }
    }
}
