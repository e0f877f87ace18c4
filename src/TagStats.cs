namespace SWFTools
{
	/// <summary>
	/// Per-tag-id counters kept in a static array, one for each 10-bit id.
	/// </summary>
	public class TagStats
	{
    public static ushort[] Count = new ushort[1024];

    public static void Reset()
    {
      Count = new ushort[1024];
    }

    public TagStats()
    {
    }
  }
}
