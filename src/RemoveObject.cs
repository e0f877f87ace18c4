/*
 * Reads a remove tag and, when executed, deletes the display list entry at its depth. The
 * RemoveObject form has a character id before the depth, while RemoveObject2 has only the depth.
 */
namespace SWFTools
{
    public class RemoveObject : Tag
    {
        private ushort characterId;
        private ushort depth;
        
        public ushort CharacterId
        {
            get { return characterId; }
        }
        public ushort Depth
        {
            get { return depth; }
        }

        public RemoveObject(SWFReader swf, ushort tagId)
        {
            this.tagId = tagId;
            if (tagId == TagType.RemoveObject)
            {
                characterId = swf.ReadUI16();
                Program.OutputLine("Character Id     : {0}", characterId);
            }
            depth = swf.ReadUI16();
            Program.OutputLine("Depth            : {0}", depth);
        }

        public override void Execute(DisplayList displayList)
        {
            // Removal goes by depth alone and does not compare the character id. If the depth is
            // empty, nothing changes.
            if (displayList.Items.ContainsKey(depth))
            {
                displayList.Items.Remove(depth);
            }
        }
    }
}
