namespace SWFTools
{
    /// <summary>
    /// The style that a segment stands for. A FillStyle0 segment runs opposite to the edge it
    /// was made from.
    /// </summary>
    public enum EdgeFillTypes
    {
        FillStyle0,
        FillStyle1,
        LineStyle
    }
}
