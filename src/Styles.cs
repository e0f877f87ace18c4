namespace SWFTools
{
    /// <summary>
    /// A style table: the fill styles, the line styles, and the bit widths of the style indices
    /// in the records that follow.
    /// </summary>
    public class Styles
    {
        public FillStyleArray fillStyles;
        public LineStyleArray lineStyles;
        public StylesCount stylesCount;

        public Styles(SWFReader swf, ushort tagId)
        {
            fillStyles = new FillStyleArray(swf, tagId);
            lineStyles = new LineStyleArray(swf, tagId);
            stylesCount = new StylesCount(swf, tagId);
        }
    }
}
