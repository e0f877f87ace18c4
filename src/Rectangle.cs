/*
 * Reads a bit-packed rectangle: after byte alignment comes a 5-bit width n, then four signed n-bit
 * values for the x and y minimum and maximum. An n of 15 takes 5 + 60 = 65 bits. GetInfo builds
 * and caches an XML report of the four values.
 */
using System.Xml;

namespace SWFTools
{
	public class Rectangle : IReportInfo
	{
    private XmlDocument xmlInfo;

    private int xMin;
    private int xMax;
    private int yMin;
    private int yMax;

    public int XMin
    {
      get { return this.xMin; }
    }

    public int XMax
    {
      get { return this.xMax; }
    }

    public int YMin
    {
      get { return this.yMin; }
    }

    public int YMax
    {
      get { return this.yMax; }
    }

		public Rectangle(SWFReader swf)
		{
      // Aligning first makes the rectangle start on a byte boundary even after earlier bit reads.
      swf.AlignByte();

      int nbits = (int)swf.ReadUB(5);

      xMin = swf.ReadSB(nbits);
      xMax = swf.ReadSB(nbits);
      yMin = swf.ReadSB(nbits);
      yMax = swf.ReadSB(nbits);

      Program.OutputInfo(GetInfo());
		}

#region IReportInfo Members

    public XmlDocument GetInfo()
    {
      if (xmlInfo != null)
      {
        return xmlInfo;
      }

      XmlDocument xmlDocument = new XmlDocument();

      XmlNode node = xmlDocument.CreateNode(XmlNodeType.Element, "Rectangle", null);

      Program.AddAttribute(node, "XMin", xMin);
      Program.AddAttribute(node, "XMax", xMax);
      Program.AddAttribute(node, "YMin", YMin);
      Program.AddAttribute(node, "YMax", yMax);

      xmlDocument.AppendChild(node);

      this.xmlInfo = xmlDocument;

      return xmlDocument;
    }

#endregion
	}
}
