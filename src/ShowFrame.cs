/*
 * Marks a frame boundary; it carries no data and no Execute.
 */
namespace SWFTools
{
    public class ShowFrame : Tag
    {
        public ShowFrame()
        {
            tagId = TagType.ShowFrame;
        }
    }
}
