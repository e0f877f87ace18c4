/*
 * Abstract base for shape records, holding only a record type byte.
 */
namespace SWFTools
{
	public abstract class ShapeRecord
	{
    public byte shapeRecordType;
	}
}
