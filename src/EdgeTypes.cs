/*
 * Tells a straight segment from a curved one; both carry a control point.
 */
namespace SWFTools
{
    public enum EdgeTypes
    {
        Straight,
        Curved
    }
}
