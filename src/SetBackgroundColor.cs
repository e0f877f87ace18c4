/*
 * Reads an RGB color without alpha, so alpha stays 255, and stores it as the display list's
 * background color.
 */
namespace SWFTools
{
	public class SetBackgroundColor : Tag
	{
    private RGBA color;

    public RGBA Color
    {
      get { return this.color; }
    }

		public SetBackgroundColor(SWFReader swf,
                              DisplayList displayList, ushort tagId)
		{
      this.tagId = tagId;

      color = new RGBA(swf, tagId, false);

      displayList.backgroundColor = color;
		}
	}
}
