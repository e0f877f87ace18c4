/*
 * Marks the end of a shape's record list and logs its type.
 */
namespace SWFTools
{
    public class ShapeRecordEnd : ShapeRecord
    {
        public ShapeRecordEnd()
        {
            shapeRecordType = 0;

            Program.OutputLine("Record type  : ShapeRecordEnd");
        }
    }
}
