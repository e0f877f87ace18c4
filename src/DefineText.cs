using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace SWFTools
{
    /// <summary>
    /// DefineText and DefineText2: glyphs of fonts from the dictionary, placed by text records.
    /// </summary>
    public class DefineText : Tag
    {
        public ushort characterId;
        public Rectangle textBounds;
        public Matrix textMatrix;
        public byte glyphBits;
        public byte advanceBits;
        public List<TextRecord> textRecords = new List<TextRecord>();

        public DefineText(SWFReader swf, ushort tagId)
        {
            this.tagId = tagId;

            characterId = swf.ReadUI16();

            Program.OutputLine("Text ID     : {0}", characterId);

            textBounds = new Rectangle(swf);
            textMatrix = new Matrix(swf);

            glyphBits = swf.ReadUI8();

            Program.OutputLine("Glyph bits  : {0}", glyphBits);

            advanceBits = swf.ReadUI8();

            Program.OutputLine("Advance bits: {0}", advanceBits);

            // The record list ends at the end byte, whose record type bit is clear; that record is
            // read and dropped. A record may carry glyphs with all four flags clear.
            while (true)
            {
                TextRecord textRecord = new TextRecord(swf, tagId, glyphBits, advanceBits);

                if (!textRecord.textRecordType)
                {
                    break;
                }

                textRecords.Add(textRecord);
            }

            Dictionary.AddCharacter(characterId, this);
        }

        public void GetWpfPaths(UIElementCollection uic, ColorTransform colorTransform, bool wireframeMode)
        {
            Canvas canvas = new Canvas();

            if (!textMatrix.IsIdentity)
            {
                canvas.RenderTransform = textMatrix.ConvertToWpf(false);
            }

            ForEachGlyphFigure((figure, scale, x, y, color) =>
                canvas.Children.Add(figure.GetWpfPath(colorTransform, false, 0, scale, x, y, color, wireframeMode)));

            uic.Add(canvas);
        }

        /// <summary>
        /// The glyph geometries sit in an inner group under the text matrix, so the transform that
        /// a display list sets on the returned group adds to it.
        /// </summary>
        public GeometryGroup GetWpfClip()
        {
            GeometryGroup glyphs = new GeometryGroup();

            if (!textMatrix.IsIdentity)
            {
                glyphs.Transform = textMatrix.ConvertToWpf(false);
            }

            ForEachGlyphFigure((figure, scale, x, y, color) =>
                glyphs.Children.Add(figure.GetWpfPathGeometry(false, 0, scale, x, y)));

            GeometryGroup geometryGroup = new GeometryGroup();
            geometryGroup.Children.Add(glyphs);

            return geometryGroup;
        }

        /// <summary>
        /// Font, colour, height and position carry from record to record. Glyph coordinates are
        /// on a 1024 em square (20480 for DefineFont3), scaled to the text height in twips; each
        /// glyph's advance moves x.
        /// </summary>
        private void ForEachGlyphFigure(Action<Figure, double, int, int, RGBA> action)
        {
            DefineFont font = null;
            RGBA color = null;
            double scale = 0;
            int x = 0;
            int y = 0;

            foreach (TextRecord textRecord in textRecords)
            {
                if (textRecord.hasFont)
                {
                    font = Dictionary.Items[textRecord.fontId] as DefineFont;
                    scale = textRecord.fontHeight / (font.TagId == TagType.DefineFont3 ? 20480.0 : 1024.0);
                }

                if (textRecord.hasColor)
                {
                    color = textRecord.color;
                }

                if (textRecord.hasMoveX)
                {
                    x = textRecord.moveX;
                }

                if (textRecord.hasMoveY)
                {
                    y = textRecord.moveY;
                }

                foreach (GlyphEntry glyph in textRecord.glyphs)
                {
                    foreach (Figure figure in font.shapes[(int)glyph.glyphIndex].figures)
                    {
                        action(figure, scale, x, y, color);
                    }

                    x += glyph.glyphAdvance;
                }
            }
        }
    }
}
