/*
 * Reads one text record. The first flag byte is parsed even for the end record, whose first bit is
 * 0, and reading stops there. Otherwise the font id, color, X, Y, height, glyph count and glyph
 * entries follow in that order, each present only when its flag is set. The glyph entries use the
 * bit widths given by the enclosing tag.
 */
using System.Collections.Generic;

namespace SWFTools
{
	public class TextRecord
	{
		public bool textRecordType = false;
		public bool hasFont = false;
		public bool hasColor = false;
		public bool hasMoveY = false;
		public bool hasMoveX = false;
		public ushort fontId = 0;
		public RGBA color;
		public short moveX = 0;
		public short moveY = 0;
		public ushort fontHeight = 0;
		public byte glyphCount = 0;
		public List<GlyphEntry> glyphs = new List<GlyphEntry>();

		public TextRecord(SWFReader swf, ushort tagId, byte glyphBits, byte advanceBits)
		{
			// Records start on byte boundaries, so any leftover bits from earlier glyph entries
			// are dropped.
			swf.AlignByte();
			textRecordType = swf.ReadBit(); // 1 for a record, 0 in the end byte
			swf.ReadUB(3); // reserved bits
			
			hasFont = swf.ReadBit();
			hasColor = swf.ReadBit();
			hasMoveY = swf.ReadBit();
			hasMoveX = swf.ReadBit();

			// For the end byte, the flags are set but nothing else is read, so callers can test
			// textRecordType to stop.
			if (!textRecordType)
				return;

			Program.OutputLine("-> TEXT RECORD <-");
			Program.OutputLine("Has font    : {0}", hasFont);
			Program.OutputLine("Has color   : {0}", hasColor);
			Program.OutputLine("Has move Y  : {0}", hasMoveY);
			Program.OutputLine("Has move X  : {0}", hasMoveX);
			
			if (hasFont)
			{
				fontId = swf.ReadUI16();
				Program.OutputLine("Font ID     : {0}", fontId);
			}

			if (hasColor)
			{
				// DefineText colors are read with false; all other text tags pass true.
				if (tagId == TagType.DefineText)
					color = new RGBA(swf, tagId, false);
				else
					color = new RGBA(swf, tagId, true);
			}
			
			// X is read before Y, although the Y flag comes first.
			if (hasMoveX)
			{
				moveX = swf.ReadSI16();
				Program.OutputLine("Move X      : {0}", moveX);
			}

			if (hasMoveY)
			{
				moveY = swf.ReadSI16();
				Program.OutputLine("Move Y      : {0}", moveY);
			}
			
			// The height is read only when there is a font, and it follows the moves.
			if (hasFont)
			{
				fontHeight = swf.ReadUI16();
				Program.OutputLine("Font height : {0}", fontHeight);
			}
			
			// The count is one byte, so a record holds at most 255 glyphs.
			glyphCount = swf.ReadUI8();
			Program.OutputLine("Glyph count : {0}", glyphCount);
			
			for (int i = 0; i < glyphCount; i++)
			{
				glyphs.Add(new GlyphEntry(swf, tagId, glyphBits, advanceBits));
			}
		}
	}
}
