/*
 * Base for parsed tags, exposing id and length; Execute does nothing unless a subclass overrides
 * it.
 */
namespace SWFTools
{
	public class Tag
  {
    protected ushort tagId;
    protected long length;

    public ushort TagId
    {
      get { return tagId; }
    }

    public long Length
    {
      get { return length; }
    }

    public virtual void Execute(DisplayList displayList)
    {
    }
	}
}
