/*
 * Turns a shape's loose edge segments into connected chains and renders them as WPF paths.
 * ConnectLines must run first. It indexes every segment by its start and end point and links
 * matching ends into doubly linked chains. TraverseFigure then cuts loops and joins so that each
 * chain is linear, and records the chain's first segment in startLines. GetWpfPath builds brushes
 * from the fill and line styles, or from the wireframe settings, and takes its geometry from
 * GetWpfPathGeometry, which walks each chain from startLines. Coordinates are twips divided by 20
 * on output, morphed points are blended with lineSegmentMorph, and the last geometry can be cached
 * under a CacheDependency key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace SWFTools
{
    public class Figure
    {
        /// <summary>
        /// These are the values of each segment's usedStatus during TraverseFigure: Unused before
        /// any walk, Visited once passed going backward, and Used once passed going forward.
        /// </summary>
        private const int Unused = 0;
        private const int Visited = 1;
        private const int Used = 2;

        /// <summary>
        /// These are the figure's edges in input order. ConnectLines sets their previousSegment,
        /// nextSegment and usedStatus in place.
        /// </summary>
        public List<LineSegment> lines = new List<LineSegment>();
        /// <summary>
        /// Either style may be null, and GetWpfPath then leaves Fill or Stroke unset.
        /// </summary>
        public FillStyle fillStyle;
        public LineStyle lineStyle;

        /// <summary>
        /// Holds the first segment of each chain found by ConnectLines. GetWpfPathGeometry emits
        /// one PathFigure per entry.
        /// </summary>
        public List<LineSegment> startLines = new List<LineSegment>();

        /// <summary>
        /// The last built geometry and the morph position, scale and offsets it was built for.
        /// </summary>
        PathGeometry cachedPathGeometry;
        CacheDependency cacheDependency = new CacheDependency();

        /// <summary>
        /// Links each segment to at most one predecessor and one successor by matching end points
        /// to start points. It then splits the linked graph into linear chains and collects their
        /// first segments.
        /// </summary>
        public void ConnectLines()
        {
            // Maps each point key to the segments starting there, and separately to the segments
            // ending there. Several segments can share a point, so each value is a list.
            Hashtable startPoints = new Hashtable(lines.Count);
            Hashtable endPoints = new Hashtable(lines.Count);
            foreach (LineSegment line in lines)
            {
                HashPoint(startPoints, line.x1, line.y1, line);
                HashPoint(endPoints, line.x2, line.y2, line);
            }

            string lineStart;
            string lineEnd;

            // Each link is set on both sides, so a segment already linked by an earlier iteration
            // is skipped here. When several candidates share a point, the first free one in list
            // order wins.
            foreach (LineSegment line in lines)
            {
                // Connect segments

                lineStart = line.x1 + "," + line.y1;
                lineEnd = line.x2 + "," + line.y2;

                // Stitch beginnings to ends
                if (line.previousSegment == null && endPoints.Contains(lineStart))
                {
                    // The candidates are segments ending where this line starts. One that already
                    // has a successor is passed over, and if none is free the line stays an open
                    // start.
                    foreach (LineSegment segment in (List<LineSegment>)endPoints[lineStart])
                    {
                        if (segment.nextSegment == null)
                        {
                            segment.nextSegment = line;
                            line.previousSegment = segment;
                            break;
                        }
                    }
                }

                // Stitch ends to beginnings
                if (line.nextSegment == null && startPoints.Contains(lineEnd))
                {
                    // This is the mirror case: the first segment that starts at this line's end
                    // and has no predecessor becomes the line's successor.
                    foreach (LineSegment segment in (List<LineSegment>)startPoints[lineEnd])
                    {
                        if (segment.previousSegment == null)
                        {
                            segment.previousSegment = line;
                            line.nextSegment = segment;
                            break;
                        }
                    }
                }
            }

            // Collect start points of figures
            foreach (LineSegment line in lines)
            {
                // Segments marked by an earlier walk are skipped, so each TraverseFigure call adds
                // the start of a chain not yet walked.
                if (line.usedStatus == Unused)
                {
                    startLines.Add(TraverseFigure(line));
                }
            }
        }

        /// <summary>
        /// Walks back from the given segment to find where its chain begins, then forward to mark
        /// the chain, and returns its first segment. Take a loop A-&gt;B-&gt;C-&gt;A entered at A.
        /// The backward walk goes A, C, B and finds A already Visited. It cuts the C-&gt;A link and
        /// returns A.
        /// </summary>
        private LineSegment TraverseFigure(LineSegment line)
        {
            LineSegment start = null;
            LineSegment current = null;
            LineSegment previous = line;


            // Traverse backward first
            do
            {
                current = previous;
                current.usedStatus = Visited;
                previous = current.previousSegment;
            } while (previous != null && previous.usedStatus == Unused);

            if (previous != null)
            {
                // We ran into an already visited segment, so the figure is cut open there
                previous.previousSegment.nextSegment = null;
                // Both sides of the link are cleared, so walks in either direction stop here.
                previous.previousSegment = null;
                start = previous;
            }
            else
            {
                // We found an open end, so the figure starts there
                start = current;
            }

            // Traverse forward
            do
            {
                // The forward walk starts from current, the earliest segment reached going back.
                // It stops at an open end or at a segment already Used.
                current.usedStatus = Used;
                current = current.nextSegment;
            } while (current != null && current.usedStatus != Used);

            // Disconnect traversed figures
            if (current != null)
            {
                // Reaching a Used segment means this chain runs into one already walked. Cutting
                // that link keeps the nextSegment walk in GetWpfPathGeometry from entering it or
                // looping.
                current.previousSegment.nextSegment = null;
                current.previousSegment = null;
            }

            // In both branches start has previousSegment null: either an open end, by the loop
            // condition, or the segment just cut.
            return start;
        }

        /// <summary>
        /// Keys are the decimal text "x,y", so two points match only when both integer coordinates
        /// are equal; for example, (20,-40) keys as "20,-40". The first segment at a key creates
        /// its list and later ones append to it, keeping the order of lines.
        /// </summary>
        private void HashPoint(Hashtable points, int x, int y, LineSegment line)
        {
            string key = x + "," + y;
            if (points.Contains(key))
            {
                ((List<LineSegment>)points[key]).Add(line);
            }
            else
            {
                List<LineSegment> segments = new List<LineSegment>();
                segments.Add(line);
                points.Add(key, segments);
            }
        }

        /// <summary>
        /// Uses scale 1, no offset and no fill override.
        /// </summary>
        public Path GetWpfPath(ColorTransform colorTransform, bool isMorphed, ushort morphPosition, bool wireframeMode)
        {
            return GetWpfPath(colorTransform, isMorphed, morphPosition, 1, 0, 0, null, wireframeMode);
        }

        /// <summary>
        /// Wireframe mode ignores the styles and uses the Settings brushes and thickness.
        /// fillOverride replaces only solid colours; other fill types ignore it. Solid, gradient
        /// and bitmap fills are drawn; any other fill type leaves Fill unset.
        /// </summary>
        public Path GetWpfPath(ColorTransform colorTransform, bool isMorphed, ushort morphPosition, double scale, int moveX, int moveY, RGBA fillOverride, bool wireframeMode)
        {
            // With wireframe off and neither style set, the path gets geometry but no brushes.
            Path path = new Path();
            if (!wireframeMode)
            {
                if (fillStyle != null)
                {
                    if (fillStyle.type == FillStyleType.Solid)
                    {
                        // fillOverride goes through the same colour transform as the style colour.
                        if (fillOverride != null)
                        {
                            path.Fill = new SolidColorBrush(fillOverride.ToWpfColor(colorTransform));
                        }
                        else
                        {
                            if (!isMorphed)
                            {
                                path.Fill = new SolidColorBrush(fillStyle.color.ToWpfColor(colorTransform));
                            }
                            else
                            {
                                // A morphed solid fill takes the style's colour at morphPosition.
                                path.Fill = new SolidColorBrush(fillStyle.GetMorphColor(morphPosition).ToWpfColor(colorTransform));
                            }
                        }
                    }
                    else if (fillStyle.type == FillStyleType.LinearGradient ||
                        fillStyle.type == FillStyleType.RadialGradient ||
                        fillStyle.type == FillStyleType.FocalRadialGradient)
                    {
                        path.Fill = fillStyle.GetGradientAsWpf(colorTransform, isMorphed, morphPosition);
                    }
                    else if (fillStyle.type == FillStyleType.RepeatedBit ||
                        fillStyle.type == FillStyleType.ClippedBit ||
                        fillStyle.type == FillStyleType.NonSmoothedRepeatedBit ||
                        fillStyle.type == FillStyleType.NonSmoothedClippedBit)
                    {
                        // The bitmap is looked up in Dictionary by the fill's bitmapId. If the
                        // entry there is not a DefineBits, the cast throws InvalidCastException.
                        BitmapImage bitmapImage = ((DefineBits)Dictionary.Items[fillStyle.bitmapId]).GetWpfBitmapImage();
                        ImageBrush brush = new ImageBrush(bitmapImage);
                        Program.OutputLine("Image            : {0}", bitmapImage.UriSource.OriginalString);
                        Program.OutputLine("Horizontal DPI   : {0}", bitmapImage.DpiX);
                        Program.OutputLine("Vertical DPI     : {0}", bitmapImage.DpiY);
                        Program.OutputLine("Pixel width      : {0}", bitmapImage.PixelWidth);
                        Program.OutputLine("Pixel height     : {0}", bitmapImage.PixelHeight);
                        Program.OutputLine("Image width      : {0}", bitmapImage.Width);
                        Program.OutputLine("Image height     : {0}", bitmapImage.Height);

                        if (fillStyle.type == FillStyleType.RepeatedBit ||
                            fillStyle.type == FillStyleType.NonSmoothedRepeatedBit)
                        {
                            // A tiled fill uses the image's own size as an absolute viewport with
                            // no stretching, so the bitmap repeats at its natural size and the
                            // transform places it.
                            brush.Viewport = new Rect(0, 0, bitmapImage.Width, bitmapImage.Height);
                            brush.ViewportUnits = BrushMappingMode.Absolute;
                            brush.Stretch = Stretch.None;
                            brush.TileMode = TileMode.Tile;
                            if (!isMorphed)
                            {
                                // DpiX / 96 is the image DPI relative to WPF's 96 units per inch,
                                // so it is 1.0 for a 96 DPI image and 0.75 for 72 DPI. Only the
                                // horizontal DPI is passed.
                                brush.Transform = fillStyle.bitmapMatrix.ConvertToWpf(true, (float)bitmapImage.DpiX / 96f);
                            }
                            else
                            {
                                // When morphing, the start and end bitmap matrices are blended at
                                // morphPosition before conversion.
                                brush.Transform = fillStyle.bitmapMatrix.MorphMatrix(fillStyle.bitmapMatrixMorph, morphPosition).ConvertToWpf(true, (float)bitmapImage.DpiX / 96f);
                            }
                        }
                        else
                        {
                            // A clipped fill uses the same viewport but draws the bitmap once,
                            // uniformly stretched, with no tiling.
                            brush.Viewport = new Rect(0, 0, bitmapImage.Width, bitmapImage.Height);
                            brush.ViewportUnits = BrushMappingMode.Absolute;
                            brush.Stretch = Stretch.Uniform;
                            brush.TileMode = TileMode.None;

                            if (!isMorphed)
                            {
                                brush.Transform = fillStyle.bitmapMatrix.ConvertToWpf(true, (float)bitmapImage.DpiX / 96f);
                            }
                            else
                            {
                                brush.Transform = fillStyle.bitmapMatrix.MorphMatrix(fillStyle.bitmapMatrixMorph, morphPosition).ConvertToWpf(true, (float)bitmapImage.DpiX / 96f);
                            }
                        }

                        path.Fill = brush;
                    }
                }

                if (lineStyle != null)
                {
                    if (!isMorphed)
                    {
                        path.Stroke = new SolidColorBrush(lineStyle.color.ToWpfColor(colorTransform));
                        // The width is in twips and is divided by 20 like the coordinates, so a
                        // width of 40 draws 2 units thick.
                        path.StrokeThickness = lineStyle.width / 20;
                    }
                    else
                    {
                        path.Stroke = new SolidColorBrush(lineStyle.GetMorphColor(morphPosition).ToWpfColor(colorTransform));
                        path.StrokeThickness = lineStyle.GetMorphWidth(morphPosition) / 20;
                    }
                }
            }
            else
            {
                // Every figure uses the shared Settings brushes, which ignore both styles and
                // fillOverride.
                path.Fill = Settings.wireframeFill;
                path.Stroke = Settings.wireframeStroke;
                path.StrokeThickness = Settings.wireframeStrokeThickness;

            }
            path.Data = GetWpfPathGeometry(isMorphed, morphPosition, scale, moveX, moveY);

            return path;
        }

        public PathGeometry GetWpfPathGeometry(bool isMorphed, ushort morphPosition)
        {
            return GetWpfPathGeometry(isMorphed, morphPosition, 1, 0, 0);
        }

        public PathGeometry GetWpfPathGeometry(bool isMorphed, ushort morphPosition, double scale, int moveX, int moveY)
        {
            // The cache key compares morph position, scale and both offsets by exact equality. A
            // hit returns the same PathGeometry instance to every caller.
            if (Settings.cacheShapes && cachedPathGeometry != null && cacheDependency.IsValid(morphPosition, scale, moveX, moveY))
            {
                return cachedPathGeometry;
            }

            PathGeometry geometry = new PathGeometry();

            // Each start line begins an open PathFigure, and the walk follows nextSegment until it
            // reaches null. The walk ends only because TraverseFigure left every chain linear.
            foreach (LineSegment startLine in startLines)
            {
                LineSegment currentLine;
                PathFigure figure;

                currentLine = startLine;

                figure = new PathFigure();
                figure.IsClosed = false;
                if (!isMorphed)
                {
                    // A point maps to (coordinate × scale + move) / 20, so moveX and moveY are in
                    // twips. For example, x1 = 200, scale 2 and moveX 100 give (400 + 100) / 20 =
                    // 25.
                    figure.StartPoint = new Point(((currentLine.x1 * scale) + moveX) / 20, ((currentLine.y1 * scale) + moveY) / 20);
                }
                else
                {
                    figure.StartPoint = GetMorphedPoint(
                        currentLine.x1, currentLine.y1,
                        currentLine.lineSegmentMorph.x1, currentLine.lineSegmentMorph.y1,
                        morphPosition, scale, moveX, moveY);
                }
                geometry.Figures.Add(figure);
                while(true)
                {
                    if (!isMorphed)
                    {
                        // Without morphing, only Curved and Straight edges add a segment. Any
                        // other edge type adds nothing, but the walk still moves on to its
                        // successor.
                        if (currentLine.edgeType == EdgeTypes.Curved)
                        {
                            // The curve runs through the control point to the end point. The true
                            // argument makes the segment stroked.
                            figure.Segments.Add(new QuadraticBezierSegment(
                                new Point(((currentLine.controlX * scale) + moveX) / 20, ((currentLine.controlY * scale) + moveY) / 20),
                                new Point(((currentLine.x2 * scale) + moveX) / 20, ((currentLine.y2 * scale) + moveY) / 20),
                                true));
                        }
                        else if (currentLine.edgeType == EdgeTypes.Straight)
                        {
                            // This is fully qualified because SWFTools has its own LineSegment
                            // type.
                            figure.Segments.Add(new System.Windows.Media.LineSegment(
                                new Point(((currentLine.x2 * scale) + moveX) / 20, ((currentLine.y2 * scale) + moveY) / 20),
                                true));
                        }
                    }
                    else
                    {
                        // A morphed edge is drawn straight only if both the start and end shapes
                        // are straight. Otherwise it becomes a quadratic curve with an
                        // interpolated control point.
                        if (currentLine.edgeType == EdgeTypes.Straight &&
                            currentLine.lineSegmentMorph.edgeType == EdgeTypes.Straight)
                        {
                            figure.Segments.Add(new System.Windows.Media.LineSegment(
                                GetMorphedPoint(currentLine.x2, currentLine.y2,
                                currentLine.lineSegmentMorph.x2, currentLine.lineSegmentMorph.y2,
                                morphPosition, scale, moveX, moveY),
                                true));
                        }
                        else
                        {
                            figure.Segments.Add(new QuadraticBezierSegment(
                                GetMorphedPoint(currentLine.controlX, currentLine.controlY,
                                currentLine.lineSegmentMorph.controlX, currentLine.lineSegmentMorph.controlY,
                                morphPosition, scale, moveX, moveY),
                                GetMorphedPoint(currentLine.x2, currentLine.y2,
                                currentLine.lineSegmentMorph.x2, currentLine.lineSegmentMorph.y2,
                                morphPosition, scale, moveX, moveY),
                                true));
                        }
                    }

                    if (currentLine.nextSegment == null)
                    {
                        break;
                    }
                    currentLine = currentLine.nextSegment;
                }
            }

            // When caching is on, this geometry and its key replace the previous ones.
            if (Settings.cacheShapes)
            {
                cachedPathGeometry = geometry;
                cacheDependency = new CacheDependency(morphPosition, scale, moveX, moveY);
            }

            return geometry;
        }

        /// <summary>
        /// Interpolates in integer arithmetic: start + (end − start) × morphPosition / 65535,
        /// truncated, then scaled, shifted and divided by 20. A position of 0 gives the start and
        /// 65535 the end. For example, start 0, end 1000 and position 32768 give 32768000 / 65535 =
        /// 500, and then 500 / 20 = 25.
        /// </summary>
        public System.Windows.Point GetMorphedPoint(int startX, int startY, int endX, int endY, ushort morphPosition, double scale, int moveX, int moveY)
        {
            return new System.Windows.Point()
            {
                X = (((startX + ((endX - startX) * morphPosition / 65535)) * scale) + moveX) / 20,
                Y = (((startY + ((endY - startY) * morphPosition / 65535)) * scale) + moveY) / 20
            };
        }
    }

    /// <summary>
    /// Holds the parameters a cached geometry was built for. The parameterless form holds position
    /// 0, scale 1 and zero offsets, and Figure pairs it with an empty cache.
    /// </summary>
    public class CacheDependency
    {
        private ushort morphPosition;
        double scale = 1;
        private int moveX;
        private int moveY;

        public CacheDependency()
        {
                
        }

        public CacheDependency(ushort morphPosition, double scale, int moveX, int moveY)
        {
            this.morphPosition = morphPosition;
            this.scale = scale;
            this.moveX = moveX;
            this.moveY = moveY;
        }

        public bool IsValid(ushort morphPosition, double scale, int moveX, int moveY)
        {
            // Uses exact equality, including the double scale, so any change to a parameter forces
            // a rebuild.
            if (this.morphPosition != morphPosition || this.scale != scale || this.moveX != moveX || this.moveY != moveY)
                return false;
            return true;
        }
    }
}
