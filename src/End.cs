/*
 * End tag; executing it empties the display list of all placed items.
 */
namespace SWFTools
{
    public class End : Tag
    {
        public End()
        {
            tagId = TagType.End;
        }

        public override void Execute(DisplayList displayList)
        {
            displayList.Items.Clear();
        }
    }
}
