/*
 * Reads a place tag, which holds a character id, depth, matrix and an optional color transform.
 * Execute then puts the character on the display list at that depth.
 */
using System.Collections.Generic;

namespace SWFTools
{
	public class PlaceObject : Tag
	{	
		public ushort characterId = 0;
		public ushort depth = 0;
		public Matrix matrix;
		public SWFTools.ColorTransform colorTransform;

		public PlaceObject(SWFReader swf, ushort tagId, long tagLength)
		{
			this.tagId = tagId;
			long startPosition = swf.Position;
			
			characterId = swf.ReadUI16();
			Program.OutputLine("Character Id     : {0}", characterId);
			depth = swf.ReadUI16();
			Program.OutputLine("Depth            : {0}", depth);
	
			matrix = new Matrix(swf);
			
			// The color transform is read only when bytes remain before the end of the tag.
			if (swf.Position < startPosition + tagLength)
				colorTransform = new SWFTools.ColorTransform(swf, tagId);
		}

		public override void Execute(DisplayList displayList)
		{
			// Ids that are not registered in Dictionary are skipped, and nothing is placed.
			if (Dictionary.Items.ContainsKey(characterId))
				displayList.Items.Add(depth, new DisplayItem(characterId, "", matrix, colorTransform, 0, 0));
		}
	}
}
