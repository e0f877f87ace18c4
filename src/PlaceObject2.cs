/*
 * Parses a PlaceObject2 tag, whose flag bits decide which optional fields follow the depth, and
 * applies it to a display list. It either places a new item for a known character or modifies the
 * item already at that depth. Execute must run after the constructor and after the character is
 * registered in the dictionary, otherwise the placement is skipped. Only fields whose flag was set
 * are written to the item, so a move keeps every property it doesn't restate.
 */
using System;

namespace SWFTools
{
	public class PlaceObject2 : Tag
	{
    public byte placeReserved;
    public bool placeBitmapCaching;
    public bool placeBlendMode;
    public bool placeFilters;
    public bool placeHasActions;
    public bool placeHasClippingDepth;
    public bool placeHasName;
    public bool placeHasMorphPosition;
    public bool placeHasColorTransform;
    public bool placeHasMatrix;
    public bool placeHasId;
    public bool placeHasMove;
    public ushort depth;
    public ushort characterId;
    public Matrix matrix;
    public ColorTransform colorTransform;
    public ushort morphPosition;
    public string name;
    public ushort clippingDepth;
    public byte filterCount;
    public byte blendMode;
    public byte bitmapCaching;
    public ushort reserved;
    public ulong allFlags;
    public ulong end;

		public PlaceObject2(SWFReader swf, byte version, ushort tagId)
		{
      this.tagId = tagId;

      // From version 5 the top flag bit marks clip actions; in older files it is read as reserved,
      // so placeHasActions stays false there.
      if (version >= 5)
      {
        placeHasActions = swf.ReadBit();

        Program.OutputLine("HasActions       : {0}", placeHasActions);
      }
      else
      {
        placeReserved = (byte)swf.ReadUB(1);
      }

      placeHasClippingDepth = swf.ReadBit();
      placeHasName = swf.ReadBit();
      placeHasMorphPosition = swf.ReadBit();
      placeHasColorTransform = swf.ReadBit();
      placeHasMatrix = swf.ReadBit();
      placeHasId = swf.ReadBit();
      placeHasMove = swf.ReadBit();
      depth = swf.ReadUI16();

      Program.OutputLine("HasClippingDepth : {0}", placeHasClippingDepth);
      Program.OutputLine("HasName          : {0}", placeHasName);
      Program.OutputLine("HasMorphPosition : {0}", placeHasMorphPosition);
      Program.OutputLine("HasColorTransform: {0}", placeHasColorTransform);
      Program.OutputLine("HasMatrix        : {0}", placeHasMatrix);
      Program.OutputLine("HasCharacterId   : {0}", placeHasId);
      Program.OutputLine("HasMove          : {0}", placeHasMove);
      Program.OutputLine("Depth            : {0}", depth);

      // The optional fields follow in this fixed order, each present only when its flag is set.
      if (placeHasId)
      {
        characterId = swf.ReadUI16();

        Program.OutputLine("Character Id     : {0}", characterId);
      }

      if (placeHasMatrix)
      {
        matrix = new Matrix(swf);
      }

      if (placeHasColorTransform)
      {
        colorTransform = new ColorTransform(swf, tagId);
      }

      if (placeHasMorphPosition)
      {
        morphPosition = swf.ReadUI16();

        Program.OutputLine("MorphPosition    : {0}", morphPosition);
      }

      if (placeHasName)
      {
        name = swf.ReadSTRING();

        // A name starting with a digit gets an underscore prefix, so "3 box" becomes "_3_box"
        // after the replace below.
        if (char.IsNumber(name[0]))
        {
          name = "_" + name;
        }

        // Spaces become underscores.
        name = name.Replace(" ", "_");

        Program.OutputLine("Name             : {0}", name);
      }

      if (placeHasClippingDepth)
      {
        clippingDepth = swf.ReadUI16();

        Program.OutputLine("ClippingDepth    : {0}", clippingDepth);
      }

      if (placeFilters)
      {
        filterCount = swf.ReadUI8();

        Program.OutputLine("FilterCount      : {0}", filterCount);
      }

      if (placeBlendMode)
      {
        blendMode = swf.ReadUI8();

        Program.OutputLine("BlendMode        : {0}", blendMode);
      }

      if (placeBitmapCaching)
      {
        bitmapCaching = swf.ReadUI8();

        Program.OutputLine("BitmapCaching    : {0}", bitmapCaching);
      }

      // The actions block width follows the version: 32-bit event flags from version 6, 16-bit
      // before. Each clip action record is its event flags, a UI32 size and that many bytes of
      // actions, which are read past; event flags of 0 end the block.
      if (placeHasActions)
      {
        // Two reserved bytes come before the combined event flags of the whole block.
        reserved = swf.ReadUI16();

        if (version >= 6)
        {
          allFlags = swf.ReadUI32();
        }
        else
        {
          allFlags = swf.ReadUI16();
        }

        Program.OutputLine("AllFlags         : {0}", allFlags);

        do
        {
          if (version >= 6)
          {
            end = swf.ReadUI32();
          }
          else
          {
            end = swf.ReadUI16();
          }

          if (end != 0)
          {
            // Reads the record's UI32 size, then reads and discards that many action bytes.
            swf.ReadUI8((int)swf.ReadUI32());
          }
        }
        while (end != 0);

        Program.OutputLine("End              : {0}", end);
      }
		}

    public override void Execute(DisplayList displayList)
    {
      DisplayItem displayItem = null;

      // Without the move flag this is a new placement: an item is added at depth only if a
      // character id is present and known to the dictionary.
      if (!placeHasMove)
      {
        if (placeHasId)
        {
          if (Dictionary.Items.ContainsKey(characterId))
          {
            displayItem = new DisplayItem();
            displayItem.Id = characterId;
            displayList.Items.Add(depth, displayItem);
          }
        }
      }
      else
      {
        // With the move flag and no id, the existing item at depth is modified; with an id as
        // well, that item's character is replaced. In both cases nothing happens if the depth is
        // empty.
        if (!placeHasId)
        {
          if (displayList.Items.ContainsKey(depth))
          {
            displayItem = displayList.Items[depth];
          }
        }
        else
        {
          if (Dictionary.Items.ContainsKey(characterId) &&
              displayList.Items.ContainsKey(depth))
          {
            displayItem = displayList.Items[depth];
            displayItem.Id = characterId;
          }
        }
      }

      // displayItem stays null when no case above matched, and the tag then has no effect.
      if (displayItem != null)
      {
        if (placeHasClippingDepth)
        {
          displayItem.ClippingDepth = clippingDepth;
        }

        if (placeHasMorphPosition)
        {
          displayItem.MorphPosition = morphPosition;
        }

        if (placeHasName)
        {
          displayItem.Name = name;
        }

        if (placeHasColorTransform)
        {
          displayItem.ColorTransform = colorTransform;
        }

        if (placeHasMatrix)
        {
          displayItem.Matrix = matrix;
        }
      }
    }
	}
}
