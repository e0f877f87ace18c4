/*
 * Parses a DefineButton or DefineButton2 tag into a list of button records, registers itself in
 * the character dictionary under its button id, and later builds its own display list from the
 * records flagged for the up state. The constructor must run first so that characters is filled.
 * Execute then rebuilds displayList, which GetWpfPaths converts for rendering.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using WPF = System.Windows;

namespace SWFTools
{
	public class DefineButton : Tag, IDisplayList
	{
    public ushort buttonId;
    public bool trackAsMenu;
    public ushort actionOffset;

    public List<ButtonRecord> characters = new List<ButtonRecord>();

    private DisplayList displayList = new DisplayList();

    public DisplayList DisplayList
    {
      get { return this.displayList; }
      set { this.displayList = value; }
    }

		public DefineButton(SWFReader swf, ushort tagId)
		{
      this.tagId = tagId;

      buttonId = swf.ReadUI16();

      Program.OutputLine("Button ID    : {0}", buttonId);

      // DefineButton2 adds a 7-bit reserved field, the track-as-menu bit and a 16-bit action
      // offset before the records.
      if (tagId == TagType.DefineButton2)
      {
        swf.ReadUB(7);
        trackAsMenu = swf.ReadBit();

        Program.OutputLine("Track as menu: {0}", trackAsMenu);

        actionOffset = swf.ReadUI16();

        Program.OutputLine("Action offset: {0}", actionOffset);
      }

      ButtonRecord buttonRecord = null;

      // Records are read until one has all six state and option flags false, which marks the end
      // of the list; that terminating record is not kept in characters.
      while (true)
      {
        buttonRecord = new ButtonRecord(swf, tagId);

        if (buttonRecord.buttonHasBlendMode == false &&
            buttonRecord.buttonHasFilterList == false &&
            buttonRecord.buttonStateHitTest == false &&
            buttonRecord.buttonStateDown == false &&
            buttonRecord.buttonStateOver == false &&
            buttonRecord.buttonStateUp == false
           )
        {
          break;
        }

        characters.Add(buttonRecord);
      }

      Dictionary.AddCharacter(buttonId, this);
		}

    /// <summary>
    /// Ignores the display list passed in and clears and rebuilds this button's own one, so
    /// repeated calls don't pile up items.
    /// </summary>
    public override void Execute(DisplayList displayList)
    {
      this.displayList.Items.Clear();

      foreach (ButtonRecord buttonRecord in characters)
      {
        // Only up-state records are shown, and when two share a depth the earlier one in
        // characters wins.
        if (buttonRecord.buttonStateUp &&
          !this.displayList.Items.ContainsKey(buttonRecord.depth))
        {
          this.displayList.Items.Add(
            buttonRecord.depth,
            new DisplayItem(buttonRecord.id,
                            string.Empty,
                            buttonRecord.placeMatrix,
                            buttonRecord.colorTransform,
                            0,
                            0));
        }
      }
    }

    public void GetWpfPaths(UIElementCollection uic, ColorTransform colorTransform, bool wireframeMode)
    {
      uic.Add(displayList.ConvertToWpf(wireframeMode));
    }
	}
}
