namespace SWFTools
{
	/// <summary>
	/// Per-tag-id counters kept in a static array; ids from 1000 up fall outside it.
	/// </summary>
	public class TagStats
	{
    public static ushort[] Count = new ushort[1000];

    public static void Reset()
    {
      Count = new ushort[1000];
    }

    public TagStats()
    {
    }
  }
}
