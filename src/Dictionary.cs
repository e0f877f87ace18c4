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
			Canvas sprite = null;
			Tag tag;
			
			foreach (ushort characterId in SWFTools.Dictionary.Items.Keys)
			{
				tag = SWFTools.Dictionary.Items[characterId];
				
				sprite = new Canvas();
				
				if (tag.GetType() == typeof(SWFTools.DefineShape))
				{
					DefineShape shape = tag as DefineShape;
					shape.GetWpfPaths(sprite.Children, null, 0, false);
				}
				else if (tag.GetType() == typeof(SWFTools.DefineText))
				{
					DefineText text = tag as DefineText;
					text.GetWpfPaths(sprite.Children, null, false);
				}
				else if (tag.GetType() == typeof(SWFTools.DefineSprite))
				{
					DefineSprite sprite2 = tag as DefineSprite;
					sprite2.GetWpfPaths(sprite.Children, null, false);
				}
				else if (tag.GetType() == typeof(SWFTools.DefineButton))
				{
					DefineButton button = tag as DefineButton;
					button.GetWpfPaths(sprite.Children, null, false);
				}

				rDictionary.Add("Character" + characterId.ToString(), sprite);
			}
			
			return rDictionary;
		}
	}
}
