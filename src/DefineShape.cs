/*
 * Reads a shape or morph-shape tag into segments and figures and registers it in the dictionary
 * under its id. The constructor reads the header and passes the records to
 * ShapeTools.OptimizeLines, which gives segments with absolute coordinates, and then to
 * ShapeTools.CreateFigures, which makes one figure per style. The two GetWpf methods turn those
 * figures into WPF paths or a clip geometry made of fills only, and pass the morph position on to
 * each figure.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace SWFTools
{
    /// <summary>
    /// DefineShape, DefineShape2, 3 and 4, and DefineMorphShape, whose figures carry the end
    /// shape in each segment's lineSegmentMorph.
    /// </summary>
    public class DefineShape : Tag
    {
        public ushort shapeId;
        public Rectangle shapeBounds;
        public Rectangle edgeBounds;
        public byte shapeFlags;
        public Rectangle endBounds;
        public uint offset;
        public Shape shape;
        public MorphShapeWithStyle morphShape;
        public List<LineSegment> lines = new List<LineSegment>();
        public List<Figure> figures = new List<Figure>();

        private bool IsMorphed
        {
            get { return tagId == TagType.DefineMorphShape; }
        }

        public DefineShape(SWFReader swf, ushort tagId)
        {
            this.tagId = tagId;

            shapeId = swf.ReadUI16();

            Program.OutputLine("Shape ID    : {0}", shapeId);

            shapeBounds = new Rectangle(swf);

            if (IsMorphed)
            {
                endBounds = new Rectangle(swf);
                offset = swf.ReadUI32();

                Program.OutputLine("Offset      : {0}", offset);

                morphShape = new MorphShapeWithStyle(swf, tagId);

                // The end edges are walked first and get no styles, so the start walk can give the
                // segments of its k-th edge the k-th end segment. The end records need at least as
                // many edges as the start records, or that index lookup throws.
                List<LineSegment> morphLines = new List<LineSegment>();
                ShapeTools.OptimizeLines(morphShape.shapeRecordsMorph, true, morphLines);
                ShapeTools.OptimizeLines(morphShape.shapeRecords, false, lines, morphLines);
            }
            else
            {
                if (tagId == TagType.DefineShape4)
                {
                    edgeBounds = new Rectangle(swf);
                    shapeFlags = swf.ReadUI8();

                    Program.OutputLine("Flags       : {0}", shapeFlags);
                }

                shape = new Shape(swf, tagId);
                // These fields become the shape's own lists, so the segments and figures added
                // below also fill shape.lines and shape.figures.
                lines = shape.lines;
                figures = shape.figures;

                ShapeTools.OptimizeLines(shape.shapeRecords, false, lines);
            }

            ShapeTools.CreateFigures(lines, figures);

            Dictionary.AddCharacter(shapeId, this);
        }

        public void GetWpfPaths(UIElementCollection uic, ColorTransform colorTransform, ushort morphPosition, bool wireframeMode)
        {
            foreach (Figure figure in figures)
            {
                uic.Add(figure.GetWpfPath(colorTransform, IsMorphed, morphPosition, wireframeMode));
            }
        }

        /// <summary>
        /// A mask uses the fills alone.
        /// </summary>
        public GeometryGroup GetWpfClip(ushort morphPosition)
        {
            GeometryGroup geometryGroup = new GeometryGroup();

            foreach (Figure figure in figures)
            {
                // Line-style segments are built with a null fill style, and CreateFigures copies
                // that onto their figure, so strokes stay out of the clip.
                if (figure.fillStyle != null)
                {
                    geometryGroup.Children.Add(figure.GetWpfPathGeometry(IsMorphed, morphPosition));
                }
            }

            return geometryGroup;
        }
    }
}
