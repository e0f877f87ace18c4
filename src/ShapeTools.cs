using System.Collections.Generic;

namespace SWFTools
{
    /// <summary>
    /// Turns shape records into segments with absolute coordinates, and segments into figures.
    /// </summary>
    public static class ShapeTools
    {
        /// <summary>
        /// Walks the records with a pen in twips and adds their edges to lines. With plainEdges
        /// set, every edge gives one segment as drawn, with no style: a morph shape's end edges
        /// carry no styles, and the start edge with the same index takes that segment as its
        /// lineSegmentMorph. Otherwise an edge gives one segment for each style it carries: fill 1
        /// and line as drawn, fill 0 reversed, so that the edges of one filled region all run the
        /// same way and Figure.ConnectLines can chain them; an edge with no style gives none.
        /// </summary>
        public static void OptimizeLines(List<ShapeRecord> shapeRecords, bool plainEdges, List<LineSegment> lines)
        {
            OptimizeLines(shapeRecords, plainEdges, lines, null);
        }

        /// <summary>
        /// As above; morphLines, when not null, holds the end edges of a morph shape as the plain
        /// walk gives them, and each segment of the k-th edge gets the k-th of them, oriented as
        /// the segment is.
        /// </summary>
        public static void OptimizeLines(List<ShapeRecord> shapeRecords, bool plainEdges, List<LineSegment> lines,
            List<LineSegment> morphLines)
        {
            int x = 0;
            int y = 0;
            int edgeIndex = 0;

            foreach (ShapeRecord shapeRecord in shapeRecords)
            {
                ShapeRecordSetup setup = shapeRecord as ShapeRecordSetup;
                ShapeRecordEdge edge = shapeRecord as ShapeRecordEdge;

                if (setup != null && setup.shapeHasMoveTo)
                {
                    x = setup.shapeMoveX;
                    y = setup.shapeMoveY;
                }

                if (edge == null)
                {
                    continue;
                }

                int x1 = x;
                int y1 = y;
                int controlX;
                int controlY;
                EdgeTypes edgeType;

                if (edge.shapeEdgeType == 1)
                {
                    edgeType = EdgeTypes.Straight;
                    x += edge.shapeDeltaX;
                    y += edge.shapeDeltaY;
                    // The midpoint lets a straight edge morph into a curved one.
                    controlX = (x1 + x) / 2;
                    controlY = (y1 + y) / 2;
                }
                else
                {
                    edgeType = EdgeTypes.Curved;
                    controlX = x + edge.shapeControlDeltaX;
                    controlY = y + edge.shapeControlDeltaY;
                    x = controlX + edge.shapeAnchorDeltaX;
                    y = controlY + edge.shapeAnchorDeltaY;
                }

                LineSegment morph = morphLines != null ? morphLines[edgeIndex] : null;
                edgeIndex++;

                if (plainEdges)
                {
                    lines.Add(new LineSegment(edgeType, x1, y1, x, y, controlX, controlY, null, null));
                    continue;
                }

                if (edge.fillStyle0 != null)
                {
                    LineSegment segment = new LineSegment(edgeType, x, y, x1, y1, controlX, controlY, edge.fillStyle0, null);
                    segment.edgeFillType = EdgeFillTypes.FillStyle0;
                    if (morph != null)
                    {
                        segment.lineSegmentMorph = new LineSegment(morph.edgeType, morph.x2, morph.y2, morph.x1, morph.y1,
                            morph.controlX, morph.controlY, null, null);
                    }
                    lines.Add(segment);
                }

                if (edge.fillStyle1 != null)
                {
                    LineSegment segment = new LineSegment(edgeType, x1, y1, x, y, controlX, controlY, edge.fillStyle1, null);
                    segment.edgeFillType = EdgeFillTypes.FillStyle1;
                    segment.lineSegmentMorph = morph;
                    lines.Add(segment);
                }

                if (edge.lineStyle != null)
                {
                    LineSegment segment = new LineSegment(edgeType, x1, y1, x, y, controlX, controlY, null, edge.lineStyle);
                    segment.edgeFillType = EdgeFillTypes.LineStyle;
                    segment.lineSegmentMorph = morph;
                    lines.Add(segment);
                }
            }
        }

        /// <summary>
        /// Makes one figure per fill style and one per line style, in the order the styles first
        /// appear, with the fill figures first so that strokes draw on top, and connects each.
        /// </summary>
        public static void CreateFigures(List<LineSegment> lines, List<Figure> figures)
        {
            List<Figure> fillFigures = new List<Figure>();
            List<Figure> lineFigures = new List<Figure>();

            foreach (LineSegment line in lines)
            {
                bool isLine = line.edgeFillType == EdgeFillTypes.LineStyle;
                List<Figure> styleFigures = isLine ? lineFigures : fillFigures;
                Figure figure = styleFigures.Find(f => isLine ? f.lineStyle == line.lineStyle : f.fillStyle == line.fillStyle);

                if (figure == null)
                {
                    figure = new Figure();
                    figure.fillStyle = line.fillStyle;
                    figure.lineStyle = line.lineStyle;
                    styleFigures.Add(figure);
                }

                figure.lines.Add(line);
            }

            fillFigures.AddRange(lineFigures);

            foreach (Figure figure in fillFigures)
            {
                figure.ConnectLines();
                figures.Add(figure);
            }
        }
    }
}
