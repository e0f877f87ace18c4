/*
 * Parses DefineFont, DefineFont2 and DefineFont3 tags. The later versions add header flags and a
 * name; every version then gives the glyph offset table and each glyph's shape, and the later
 * versions add the code map and optional layout data. The font is then registered under its id.
 * Reads are strictly sequential, so the order of the sections below must match the stream. Each
 * glyph shape is turned into lines and figures right after it is read.
 */
using System.Collections.Generic;
using System.Text;

namespace SWFTools
{
	public class DefineFont : Tag
	{
    public ushort fontId;
    public bool hasLayout;
    public bool shiftJis;
    public bool smallText;
    public bool ansi;
    public bool wideOffsets;
    public bool wideCodes;
    public bool italic;
    public bool bold;
    public byte language;
    public byte nameLength;
    public string name = string.Empty;
    public ushort glyphCount;
    public uint[] offsetTable;
    public uint mapOffset;
    public ushort[] map;
    public List<Shape> shapes = new List<Shape>();
    public short ascent;
    public short descent;
    public short leading;
    public short[] advance;
    public Rectangle[] bounds;
    public ushort kerningCount;
    public Kerning[] kerning;

    public DefineFont(SWFReader swf, ushort tagId)
    {
      this.tagId = tagId;

      fontId = swf.ReadUI16();

      Program.OutputLine("Font Id     : {0}", fontId);

      // First offsetTable index still to be read from the stream; the older tag has already filled
      // index 0 by the time the loop runs.
      int offsetTableStart = 0;

      if (tagId == TagType.DefineFont2 || tagId == TagType.DefineFont3)
      {
        hasLayout = swf.ReadBit();

        Program.OutputLine("Has layout  : {0}", hasLayout);

        shiftJis = swf.ReadBit();

        Program.OutputLine("Shift JIS   : {0}", shiftJis);

        smallText = swf.ReadBit();

        Program.OutputLine("Small text  : {0}", smallText);

        ansi = swf.ReadBit();

        Program.OutputLine("ANSI        : {0}", ansi);

        wideOffsets = swf.ReadBit();

        Program.OutputLine("Wide offsets: {0}", wideOffsets);

        wideCodes = swf.ReadBit();

        Program.OutputLine("Wide codes  : {0}", wideCodes);

        italic = swf.ReadBit();

        Program.OutputLine("Italic      : {0}", italic);

        bold = swf.ReadBit();

        Program.OutputLine("Bold        : {0}", bold);

        language = swf.ReadUI8();

        Program.OutputLine("Language    : {0}", language);

        nameLength = swf.ReadUI8();

        Program.OutputLine("Name length : {0}", nameLength);

        name = Encoding.ASCII.GetString(swf.ReadUI8(nameLength));

        Program.OutputLine("Name        : {0}", name);

        glyphCount = swf.ReadUI16();

        Program.OutputLine("Glyph count : {0}", glyphCount);

        offsetTable = new uint[glyphCount];
      }
      else
      {
        // The older tag stores no glyph count, so it is derived from the first offset, which
        // equals the table size at 2 bytes per entry: a first offset of 20 gives 10 glyphs.
        ushort startingOffset = swf.ReadUI16();
        glyphCount = (ushort)(startingOffset / 2);
        offsetTable = new uint[glyphCount];
        offsetTable[0] = startingOffset;

        Program.OutputLine("Glyph count : {0}", glyphCount);
        Program.OutputLine("  Offset[0] : {0}", startingOffset);

        offsetTableStart = 1;
      }

      for (int i = offsetTableStart; i < glyphCount; i++)
      {
        // wideOffsets is only read for the later versions, so the older tag always takes the
        // 16-bit branch.
        if (wideOffsets)
        {
          offsetTable[i] = swf.ReadUI32();
        }
        else
        {
          offsetTable[i] = swf.ReadUI16();
        }

        Program.OutputLine("  Offset[{0}] : {1}", i, offsetTable[i]);
      }

      if (tagId == TagType.DefineFont2 || tagId == TagType.DefineFont3)
      {
        if (wideOffsets)
        {
          mapOffset = swf.ReadUI32();
        }
        else
        {
          mapOffset = swf.ReadUI16();
        }

        Program.OutputLine("Map offset  : {0}", mapOffset);
      }

      // Glyph shapes are read one after another from the stream, not by seeking to the offsets in
      // offsetTable; the reader is byte-aligned after each shape so the next one starts on a byte.
      for (int i = 0; i < glyphCount; i++)
      {
        Shape shape = new Shape(swf, tagId);

        shapes.Add(shape);

        swf.AlignByte();

        // Converts the shape's records into lines, then builds figures from those lines, filling
        // shape.lines and shape.figures in that order.
        ShapeTools.OptimizeLines(shape.shapeRecords, false, shape.lines);

        ShapeTools.CreateFigures(shape.lines, shape.figures);
      }

      if (tagId == TagType.DefineFont2 || tagId == TagType.DefineFont3)
      {
        map = new ushort[glyphCount];

        // Map entry i is the character code of glyph i, one byte each unless wideCodes is set.
        for (int i = 0; i < glyphCount; i++)
        {
          if (wideCodes)
          {
            map[i] = swf.ReadUI16();
          }
          else
          {
            map[i] = swf.ReadUI8();
          }

          Program.OutputLine("  Map[{0}]    : {1}", i, map[i]);
        }

        // Without the layout flag, ascent, descent, leading and kerningCount stay zero and the
        // advance, bounds and kerning arrays stay null.
        if (hasLayout)
        {
          ascent = swf.ReadSI16();

          Program.OutputLine("Ascent      : {0}", ascent);

          descent = swf.ReadSI16();

          Program.OutputLine("Descent     : {0}", descent);

          leading = swf.ReadSI16();

          Program.OutputLine("Leading     : {0}", leading);

          advance = new short[glyphCount];

          for (int i = 0; i < glyphCount; i++)
          {
            advance[i] = swf.ReadSI16();

            Program.OutputLine("  Advance[{0}]: {1}", i, advance[i]);
          }

          bounds = new Rectangle[glyphCount];

          for (int i = 0; i < glyphCount; i++)
          {
            bounds[i] = new Rectangle(swf);

            Program.OutputLine("  Bounds[{0}] : {1}", i, bounds[i]);
          }

          kerningCount = swf.ReadUI16();

          Program.OutputLine("Kerningcount: {0}", kerningCount);

          kerning = new Kerning[kerningCount];

          for (int i = 0; i < kerningCount; i++)
          {
            kerning[i] = new Kerning(swf, tagId, wideCodes);

            Program.OutputLine("  Kerning[{0}]: {1}", i, kerning[i]);
          }
        }
      }

      Dictionary.AddCharacter(fontId, this);
    }
	}
}
