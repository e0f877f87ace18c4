/*
 * Keeps the current frame's placed items keyed by depth and turns them into either a WPF Canvas
 * tree or one merged clip geometry. Items is a SortedDictionary, so every loop visits depths in
 * ascending order. ConvertToWpf relies on that order for painting, since later children draw on
 * top, and for its mask stack, which assumes depths only grow. Tags change Items between frames.
 * Character definitions are looked up by id in the shared Dictionary, and an id missing there is
 * skipped. topCanvas is kept from the last conversion so that ClipStage can update it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace SWFTools
{
    public class DisplayList
    {
        /// <summary>
        /// Replaced on each ConvertToWpf call; ClipStage writes its value through to this canvas.
        /// </summary>
        private Canvas topCanvas;

        /// <summary>
        /// Stage size in whole pixels, set from the header's twip rectangle divided by 20.
        /// </summary>
        public uint stageWidth;
        public uint stageHeight;
        /// <summary>
        /// When null, ConvertToWpf leaves the root canvas without a size, a background or stage
        /// clipping.
        /// </summary>
        public RGBA backgroundColor;
        public byte[] jpegTables;
        /// <summary>
        /// Wireframe conversions paint the stage plain white in place of the file's background
        /// colour.
        /// </summary>
        private SolidColorBrush wireframeFill = new SolidColorBrush(Colors.White);
        private bool clipStage = true;

        public bool ClipStage
        {
            get { return clipStage; }
            set
            {
                clipStage = value;
                topCanvas.ClipToBounds = clipStage;
            }
        }

        // Main collection
        public SortedDictionary<ushort, DisplayItem> Items = new SortedDictionary<ushort, DisplayItem>();

        public DisplayList()
        {
        }

        /// <summary>
        /// Steps every sprite on this list one frame; the sprite's own GetNextFrame then advances
        /// its list, so nested sprites advance together. A sprite placed at several depths shares
        /// one timeline and steps once.
        /// </summary>
        public void AdvanceSprites()
        {
            // HashSet.Add returns false for an id already seen, which filters out second
            // placements before the type test.
            HashSet<ushort> advanced = new HashSet<ushort>();

            foreach (ushort depth in Items.Keys)
            {
                DisplayItem di = Items[depth];

                if (Dictionary.Items.ContainsKey(di.Id) && advanced.Add(di.Id))
                {
                    // The type must match exactly, so an instance of a class derived from
                    // DefineSprite is not advanced.
                    if (Dictionary.Items[di.Id].GetType() == typeof(DefineSprite))
                    {
                        DefineSprite ds = Dictionary.Items[di.Id] as DefineSprite;
                        ds.tagProcessor.GetNextFrame(false, true);
                    }
                }
            }
        }

        public Canvas ConvertToWpf(bool wireframeMode)
        {
            // These are parallel stacks: canvasStack holds the container that new items go into,
            // and lastDepth holds the deepest depth that container's mask covers.
            Stack<Canvas> canvasStack = new Stack<Canvas>();
            Stack<ushort> lastDepth = new Stack<ushort>();

            topCanvas = new Canvas();
            // Only a known background gives the stage a size, a fill and bounds clipping.
            if (backgroundColor != null)
            {
                topCanvas.Width = stageWidth;
                topCanvas.Height = stageHeight;
                if (wireframeMode)
                {
                    topCanvas.Background = wireframeFill;
                }
                else
                {
                    topCanvas.Background = new SolidColorBrush(backgroundColor.ToWpfColor());
                }

                topCanvas.ClipToBounds = clipStage;
            }

            canvasStack.Push(topCanvas);
            // The root pairs with depth 0, which means no mask is open, and it is never popped.
            lastDepth.Push(0);

            Program.OutputLine("-> DISPLAY LIST <-");

            foreach (ushort depth in Items.Keys)
            {
                DisplayItem di = Items[depth];

                Program.OutputLine("Depth: {0}, ID: {1}", depth, di.Id);

                // Hidden items and ids with no definition are skipped entirely, and so they never
                // close an open mask.
                if (!di.Hide && Dictionary.Items.ContainsKey(di.Id))
                {
                    // Detect if it's time to pop clipping containers of the stack
                    if (lastDepth.Peek() > 0)
                    {
                        // An item beyond the clip depth ends that mask; one at the clip depth is
                        // still masked. The loop keeps popping through enclosing masks that also
                        // end here and stops at the root.
                        if (depth > lastDepth.Peek())
                        {
                            // Pop containers from the stack

                            do
                            {
                                // Example: a mask at depth 1 clips to 5, a mask at depth 2 clips
                                // to 3, and then an item arrives at depth 6. The loop pops the 3
                                // mask, then pops the 5 mask because 6 > 5, and stops once only
                                // the root remains.
                                canvasStack.Pop();
                                lastDepth.Pop();
                            }
                            while (depth > lastDepth.Peek() && lastDepth.Count > 1);
                        }
                    }

                    // Definitions are matched by exact type. A definition of any other type adds
                    // nothing, though it can still close masks above.
                    if (Dictionary.Items[di.Id].GetType() == typeof(DefineShape))
                    {
                        DefineShape ds = Dictionary.Items[di.Id] as DefineShape;

                        if (di.ClippingDepth > 0)
                        {
                            //Create Clipping Canvas
                            Canvas clippingCanvas = new Canvas();
                            // The mask canvas goes into the current container, so an inner mask
                            // sits inside an outer one and both apply.
                            canvasStack.Peek().Children.Add(clippingCanvas);

                            //Add to ParentTimeline stack
                            canvasStack.Push(clippingCanvas);
                            // Items at the following depths, up to this value, are placed inside
                            // clippingCanvas. The mask item itself draws nothing.
                            lastDepth.Push(di.ClippingDepth);

                            //Assign Clip to Canvas
                            clippingCanvas.Clip = ds.GetWpfClip(di.MorphPosition);

                            if (di.Matrix != null && !di.Matrix.IsIdentity)
                            {
                                // The placement matrix moves the clip geometry and not the canvas,
                                // so masked children keep only their own transforms.
                                clippingCanvas.Clip.Transform = di.Matrix.ConvertToWpf(false, 0);
                            }
                        }
                        else
                        {
                            Canvas shapeCanvas = new Canvas();
                            canvasStack.Peek().Children.Add(shapeCanvas);

                            // A morph shape is drawn at the morph position stored on this
                            // placement.
                            ds.GetWpfPaths(shapeCanvas.Children, di.ColorTransform, di.MorphPosition, wireframeMode);

                            // A missing or identity matrix leaves RenderTransform unset.
                            if (di.Matrix != null && !di.Matrix.IsIdentity)
                            {
                                shapeCanvas.RenderTransform = di.Matrix.ConvertToWpf(false, 0);
                            }
                        }
                    }
                    else if (Dictionary.Items[di.Id].GetType() == typeof(DefineText))
                    {
                        DefineText dt = Dictionary.Items[di.Id] as DefineText;

                        if (di.ClippingDepth > 0)
                        {
                            //Create Clipping Canvas
                            Canvas clippingCanvas = new Canvas();
                            canvasStack.Peek().Children.Add(clippingCanvas);

                            //Add to ParentTimeline stack
                            canvasStack.Push(clippingCanvas);
                            lastDepth.Push(di.ClippingDepth);

                            //Assign Clip to Canvas
                            clippingCanvas.Clip = dt.GetWpfClip();

                            if (di.Matrix != null && !di.Matrix.IsIdentity)
                            {
                                clippingCanvas.Clip.Transform = di.Matrix.ConvertToWpf(false, 0);
                            }
                        }
                        else
                        {
                            Canvas textCanvas = new Canvas();
                            canvasStack.Peek().Children.Add(textCanvas);

                            dt.GetWpfPaths(textCanvas.Children, di.ColorTransform, wireframeMode);

                            if (di.Matrix != null && !di.Matrix.IsIdentity)
                            {
                                textCanvas.RenderTransform = di.Matrix.ConvertToWpf(false, 0);
                            }
                        }
                    }
                    else if (Dictionary.Items[di.Id].GetType() == typeof(DefineSprite))
                    {
                        DefineSprite ds = Dictionary.Items[di.Id] as DefineSprite;

                        if (di.ClippingDepth > 0)
                        {
                            //Create Clipping Canvas
                            Canvas clippingCanvas = new Canvas();
                            canvasStack.Peek().Children.Add(clippingCanvas);

                            //Add to ParentTimeline stack
                            canvasStack.Push(clippingCanvas);
                            lastDepth.Push(di.ClippingDepth);

                            //Assign Clip to Canvas
                            clippingCanvas.Clip = ds.GetWpfClip();

                            if (di.Matrix != null && !di.Matrix.IsIdentity)
                            {
                                clippingCanvas.Clip.Transform = di.Matrix.ConvertToWpf(false, 0);
                            }
                        }
                        else
                        {
                            Canvas spriteCanvas = new Canvas();
                            canvasStack.Peek().Children.Add(spriteCanvas);

                            ds.GetWpfPaths(spriteCanvas.Children, di.ColorTransform, wireframeMode);

                            // Only sprites and buttons carry instance names into WPF, and an empty
                            // name leaves Name unset.
                            if (di.Name.Length > 0)
                            {
                                spriteCanvas.Name = di.Name;
                            }

                            if (di.Matrix != null && !di.Matrix.IsIdentity)
                            {
                                spriteCanvas.RenderTransform = di.Matrix.ConvertToWpf(false, 0);
                            }
                        }
                    }
                    else if (Dictionary.Items[di.Id].GetType() == typeof(DefineButton))
                    {
                        // Buttons have no mask branch, so a button with a nonzero ClippingDepth is
                        // drawn like any other item.
                        DefineButton db = Dictionary.Items[di.Id] as DefineButton;
                        Canvas buttonCanvas = new Canvas();

                        canvasStack.Peek().Children.Add(buttonCanvas);

                        db.GetWpfPaths(buttonCanvas.Children, di.ColorTransform, wireframeMode);

                        if (di.Name.Length > 0)
                        {
                            buttonCanvas.Name = di.Name;
                        }

                        if (di.Matrix != null && !di.Matrix.IsIdentity)
                        {
                            buttonCanvas.RenderTransform = di.Matrix.ConvertToWpf(false, 0);
                        }
                    }
                }
            }

            return topCanvas;
        }

        /// <summary>
        /// Flattens the list into gg by appending each visible shape, text and sprite as a geometry
        /// with its placement matrix applied. Buttons are left out, and ClippingDepth plays no part
        /// here, so mask items add their outline like any other item.
        /// </summary>
        public void GetWpfClip(GeometryGroup gg)
        {
            foreach (ushort depth in Items.Keys)
            {
                DisplayItem di = Items[depth];

                if (!di.Hide && Dictionary.Items.ContainsKey(di.Id))
                {
                    if (Dictionary.Items[di.Id].GetType() == typeof(DefineShape))
                    {
                        DefineShape ds = Dictionary.Items[di.Id] as DefineShape;

                        // Each child group carries its own transform, so a transform set on gg by
                        // the caller applies on top of it.
                        GeometryGroup shape = ds.GetWpfClip(di.MorphPosition);

                        if (di.Matrix != null && !di.Matrix.IsIdentity)
                        {
                            shape.Transform = di.Matrix.ConvertToWpf(false, 0);
                        }

                        gg.Children.Add(shape);
                    }
                    else if (Dictionary.Items[di.Id].GetType() == typeof(DefineText))
                    {
                        DefineText dt = Dictionary.Items[di.Id] as DefineText;

                        GeometryGroup text = dt.GetWpfClip();

                        if (di.Matrix != null && !di.Matrix.IsIdentity)
                        {
                            text.Transform = di.Matrix.ConvertToWpf(false, 0);
                        }

                        gg.Children.Add(text);
                    }
                    else if (Dictionary.Items[di.Id].GetType() == typeof(DefineSprite))
                    {
                        DefineSprite ds = Dictionary.Items[di.Id] as DefineSprite;

                        GeometryGroup sprite = ds.GetWpfClip();

                        if (di.Matrix != null && !di.Matrix.IsIdentity)
                        {
                            sprite.Transform = di.Matrix.ConvertToWpf(false, 0);
                        }

                        gg.Children.Add(sprite);
                    }
                }
            }
        }

        /// <summary>
        /// jpegTables and clipStage keep their values.
        /// </summary>
        public void Reset()
        {
            stageWidth = 0;
            stageHeight = 0;
            backgroundColor = null;

            Items.Clear();
        }
    }
}
