/*
 * Keeps one global map from character id to its defining tag. AddCharacter lets a later definition
 * replace an earlier one, and Reset empties the map. GetWpfResourceDictionary draws each character
 * into its own Canvas. The canvas is keyed as "Character" followed by the id, and tag types other
 * than the four handled give an empty canvas.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SWFTools
{
	public class Dictionary
	{
		public static System.Collections.Generic.Dictionary<ushort, Tag> Items = new System.Collections.Generic.Dictionary<ushort, Tag>();
		
		public static void AddCharacter(ushort characterId, Tag tag)
		{
			// Removing the old entry first stops Add from throwing on a duplicate id.
			if (Items.ContainsKey(characterId))
				Items.Remove(characterId);
			
			Items.Add(characterId, tag);
		}

		public static void Reset()
		{
			Items.Clear();
		}
		
		public static System.Windows.ResourceDictionary GetWpfResourceDictionary()
		{
			ResourceDictionary rDictionary = new ResourceDictionary();
			Canvas characterCanvas = null;
			Tag tag;
			
			foreach (ushort characterId in SWFTools.Dictionary.Items.Keys)
			{
				tag = SWFTools.Dictionary.Items[characterId];
				
				characterCanvas = new Canvas();
				
				// The exact type is compared, so a subclass of these types gets an empty canvas.
				if (tag.GetType() == typeof(SWFTools.DefineShape))
				{
					DefineShape shape = tag as DefineShape;
					shape.GetWpfPaths(characterCanvas.Children, null, 0, false);
				}
				else if (tag.GetType() == typeof(SWFTools.DefineText))
				{
					DefineText text = tag as DefineText;
					text.GetWpfPaths(characterCanvas.Children, null, false);
				}
				else if (tag.GetType() == typeof(SWFTools.DefineSprite))
				{
					DefineSprite sprite = tag as DefineSprite;
					sprite.GetWpfPaths(characterCanvas.Children, null, false);
				}
				else if (tag.GetType() == typeof(SWFTools.DefineButton))
				{
					DefineButton button = tag as DefineButton;
					button.GetWpfPaths(characterCanvas.Children, null, false);
				}

				// For example, id 12 is stored under "Character12".
				rDictionary.Add("Character" + characterId.ToString(), characterCanvas);
			}
			
			return rDictionary;
		}
	}
}
