/*
 * Reads a sprite's id and frame count, then runs a nested TagProcessor over the same reader into
 * the sprite's own display list until the End tag. This leaves the reader past the sprite's tags
 * before the sprite is registered. AdvanceFrame later steps that nested processor by one frame.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace SWFTools
{
	public class DefineSprite : Tag, IDisplayList
	{
    public ushort id;
    private byte version;
    public ushort frameCount;

    public TagProcessor tagProcessor;

    private DisplayList displayList = new DisplayList();

    public DisplayList DisplayList
    {
      get { return this.displayList; }
      set { this.displayList = value; }
    }

		public DefineSprite(SWFReader swf, byte version, ushort tagId)
		{
      this.tagId = tagId;
      this.version = version;

      id = swf.ReadUI16();

      Program.OutputLine("Sprite ID   : {0}", id);

      frameCount = swf.ReadUI16();

      Program.OutputLine("Frame count : {0}", frameCount);

      tagProcessor = new TagProcessor(swf, version, displayList, true);

      // Reassigns the parameter, not the field, so TagId still reports the sprite tag.
      do
      {
        tagId = tagProcessor.ProcessNextTag(true, false);
      } while (tagId != TagType.End);

      Dictionary.AddCharacter(id, this);
		}

    public void AdvanceFrame()
    {
      tagProcessor.GetNextFrame(false, true);
    }

    public void GetWpfPaths(UIElementCollection uic, ColorTransform colorTransform, bool wireframeMode)
    {
      uic.Add(displayList.ConvertToWpf(wireframeMode));
    }

    public GeometryGroup GetWpfClip()
    {
      GeometryGroup geometryGroup = new GeometryGroup();

      displayList.GetWpfClip(geometryGroup);

      return geometryGroup;
    }
	}
}
