/*
 * Stores one color read from the stream as red, green, blue and an optional alpha, which defaults
 * to 255 when the stream has none. It converts the color to a hex string, a WPF Color or an XML
 * report. ToWpfColor with a transform scales and offsets each channel and clamps the result to a
 * byte.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace SWFTools
{
	public class RGBA : IReportInfo
	{
    private XmlDocument xmlInfo;

    protected byte red;
    protected byte green;
    protected byte blue;
    private byte alpha = 255;

    public byte Red
    {
      get { return this.red; }
      set { this.red = value; }
    }

    public byte Green
    {
      get { return this.green; }
      set { this.green = value; }
    }

    public byte Blue
    {
      get { return this.blue; }
      set { this.blue = value; }
    }

    public byte Alpha
    {
      get { return this.alpha; }
      set { this.alpha = value; }
    }

    public RGBA()
    {
    }

		public RGBA(SWFReader swf, ushort tagId, bool hasAlpha)
		{
      red = swf.ReadUI8();
      green = swf.ReadUI8();
      blue = swf.ReadUI8();

      if (hasAlpha)
      {
        alpha = swf.ReadUI8();
      }

      Program.OutputInfo(GetInfo());
		}

    public string ToHex()
    {
      // Alpha comes first, so red 0x10, green 0x20 and blue 0x30 with the default alpha give
      // #ff102030.
      return string.Format(
        "#{0:x2}{1:x2}{2:x2}{3:x2}", alpha, red, green, blue);
    }

    public Color ToWpfColor()
    {
      Color color = new Color();

      color.A = alpha;
      color.R = red;
      color.G = green;
      color.B = blue;

      return color;
    }

    public Color ToWpfColor(ColorTransform colorTransform)
    {
      Color color = ToWpfColor();

      if (colorTransform != null)
      {
        // Each channel is multiplied, divided by 256, offset and clamped to 0 to 255. For example,
        // red 200 with multiplier 128 and add 10 gives 110, and with add 200 the result clamps to
        // 255.
        color.R = (byte)Math.Max(0,
          Math.Min((color.R * colorTransform.ColorRedMult / 0x100) + colorTransform.ColorRedAdd, 0xFF));
        color.G = (byte)Math.Max(0,
          Math.Min((color.G * colorTransform.ColorGreenMult / 0x100) + colorTransform.ColorGreenAdd, 0xFF));
        color.B = (byte)Math.Max(0,
          Math.Min((color.B * colorTransform.ColorBlueMult / 0x100) + colorTransform.ColorBlueAdd, 0xFF));
        color.A = (byte)Math.Max(0,
          Math.Min((color.A * colorTransform.ColorAlphaMult / 0x100) + colorTransform.ColorAlphaAdd, 0xFF));
      }

      return color;
    }

#region IReportInfo Members

    /// <summary>
    /// The document is built on the first call and cached, so later calls return the same instance.
    /// </summary>
    public XmlDocument GetInfo()
    {
      if (xmlInfo != null)
      {
        return xmlInfo;
      }

      XmlDocument xmlDocument = new XmlDocument();

      XmlNode node = xmlDocument.CreateNode(XmlNodeType.Element, "Color", null);

      Program.AddAttribute(node, "Red", red);
      Program.AddAttribute(node, "Green", green);
      Program.AddAttribute(node, "Blue", blue);
      Program.AddAttribute(node, "Alpha", alpha);

      xmlDocument.AppendChild(node);

      this.xmlInfo = xmlDocument;

      return xmlDocument;
    }

#endregion
	}
}
