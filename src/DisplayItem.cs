/*
 * Holds one placement on a display list: the character id looked up in Dictionary, its transform,
 * colour transform, clip depth, morph ratio, instance name and a hide flag. DisplayList reads
 * these fields when it builds WPF output. A nonzero clipping depth makes the item a mask over the
 * depths that follow it. Hide makes both ConvertToWpf and GetWpfClip skip the item.
 */
namespace SWFTools
{
    public class DisplayItem
    {
        ushort id;
        string name = string.Empty; // This goes to the Name property of the WPF object.
        Matrix matrix;
        ColorTransform colorTransform;
        /// <summary>
        /// Zero means the item is drawn normally; any other value is the deepest depth this item
        /// masks.
        /// </summary>
        ushort clippingDepth;
        ushort morphPosition; // Only for morph shapes
        bool hide; // Only for aux objects, never shows up in XAML

        public ushort Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Matrix Matrix
        {
            get { return matrix; }
            set { matrix = value; }
        }

        public ColorTransform ColorTransform
        {
            get { return colorTransform; }
            set { colorTransform = value; }
        }

        public ushort ClippingDepth
        {
            get { return clippingDepth; }
            set { clippingDepth = value; }
        }

        public ushort MorphPosition
        {
            get { return morphPosition; }
            set { morphPosition = value; }
        }

        public bool Hide
        {
            get { return hide; }
            set { hide = value; }
        }

        /// <summary>
        /// Name stays empty and Matrix and ColorTransform stay null, so conversion adds no name and
        /// no transform.
        /// </summary>
        public DisplayItem()
        {
        }

        /// <summary>
        /// Hide is not set here and keeps its default of false.
        /// </summary>
        public DisplayItem(ushort id, string name, Matrix matrix, ColorTransform colorTransform, ushort clippingDepth, ushort morphPosition)
        {
            this.id = id;
            this.name = name;
            this.matrix = matrix;
            this.colorTransform = colorTransform;
            this.clippingDepth = clippingDepth;
            this.morphPosition = morphPosition;
        }
    }
}
