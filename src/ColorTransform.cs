/*
 * Reads a bit-packed color transform record from an SWFReader and reports it as XML. The
 * constructor starts at a byte boundary and reads two flag bits and a 4-bit field width. It then
 * reads the multiply terms and then the add terms, each as a signed value of that width. The alpha
 * terms are read only for PlaceObject2 and DefineButton2 tags. The constructor finishes by sending
 * GetInfo's document to Program.OutputInfo, which fills the cached report at construction time.
 */
using System.Xml;

namespace SWFTools
{
	public class ColorTransform : IReportInfo
	{
		/// <summary>
		/// Holds the report from the first GetInfo call; every later call returns this same
		/// document.
		/// </summary>
		private XmlDocument xmlInfo;
		public ushort tagId;

		private bool colorHasAdd;
		private bool colorHasMult;
		private byte colorBits;
		/// <summary>
		/// A multiply term stays 256 and an add term stays 0 when its flag is clear or its alpha
		/// term is not read.
		/// </summary>
		private int colorRedMult = 256;
		private int colorGreenMult = 256;
		private int colorBlueMult = 256;
		private int colorAlphaMult = 256;
		private int colorRedAdd = 0;
		private int colorGreenAdd = 0;
		private int colorBlueAdd = 0;
		private int colorAlphaAdd = 0;
		
		public bool ColorHasAdd { get { return colorHasAdd; } set { colorHasAdd = value; } }
		public bool ColorHasMult { get { return colorHasMult; } }
		public byte ColorBits { get { return colorBits; } }
		public int ColorRedMult { get { return colorRedMult; } }
		public int ColorGreenMult { get { return colorGreenMult; } }
		public int ColorBlueMult { get { return colorBlueMult; } }
		public int ColorAlphaMult { get { return colorAlphaMult; } }
		public int ColorRedAdd { get { return colorRedAdd; } }
		public int ColorGreenAdd { get { return colorGreenAdd; } }
		public int ColorBlueAdd { get { return colorBlueAdd; } }
		public int ColorAlphaAdd { get { return colorAlphaAdd; } }

		public ColorTransform(SWFReader swf, ushort tagId)
		{
			this.tagId = tagId;
			
			// The record is bit-packed, so reading first moves to the next whole byte.
			swf.AlignByte();
			
			this.colorHasAdd = swf.ReadBit();
			this.colorHasMult  = swf.ReadBit();
			// The width is 0 to 15 bits, and every term that follows is read as a signed value of
			// exactly that many bits.
			this.colorBits = (byte)swf.ReadUB(4);
			
			if (this.colorHasMult)
			{
				this.colorRedMult = swf.ReadSB(this.colorBits);
				this.colorGreenMult = swf.ReadSB(this.colorBits);
				this.colorBlueMult = swf.ReadSB(this.colorBits);
				// Only these two tag ids carry an alpha term, so other tags keep alpha at 256 and
				// no extra bits are consumed.
				if (tagId == TagType.PlaceObject2 || tagId == TagType.DefineButton2)
					this.colorAlphaMult = swf.ReadSB(this.colorBits);
			}
			
			if (this.colorHasAdd)
			{
				this.colorRedAdd = swf.ReadSB(this.colorBits);
				this.colorGreenAdd = swf.ReadSB(this.colorBits);
				this.colorBlueAdd = swf.ReadSB(this.colorBits);
				if (tagId == TagType.PlaceObject2 || tagId == TagType.DefineButton2)
					this.colorAlphaAdd = swf.ReadSB(this.colorBits);
			}
			
			Program.OutputInfo(this.GetInfo());
		}

		public XmlDocument GetInfo()
		{
			// Returns the cached document, so it shows the values as they were when the report was
			// first built.
			if (xmlInfo != null)
				return xmlInfo;
			
			XmlDocument xml = new XmlDocument();
			
			XmlNode ctNode = xml.CreateNode(XmlNodeType.Element, "ColorTransform", null);
			
			Program.AddAttribute(ctNode, "HasAdd", this.ColorHasAdd);
			Program.AddAttribute(ctNode, "HasMult", this.ColorHasMult);
			Program.AddAttribute(ctNode, "ColorBits", this.ColorBits);
			
			if (this.ColorHasMult)
			{
				Program.AddAttribute(ctNode, "RedMult", this.ColorRedMult);
				Program.AddAttribute(ctNode, "GreenMult", this.ColorGreenMult);
				Program.AddAttribute(ctNode, "BlueMult", this.colorBlueMult);
				
				// This uses the same tag test as the constructor, so the report lists exactly the
				// terms that were read.
				if (tagId == TagType.PlaceObject2 || tagId == TagType.DefineButton2)
					Program.AddAttribute(ctNode, "AlphaMult", this.colorAlphaMult);
			}

			if (this.ColorHasAdd)
			{
				Program.AddAttribute(ctNode, "RedAdd", this.colorRedAdd);
				Program.AddAttribute(ctNode, "GreenAdd", this.colorGreenAdd);
				Program.AddAttribute(ctNode, "BlueAdd", this.colorBlueAdd);
				if (tagId == TagType.PlaceObject2 || tagId == TagType.DefineButton2)
					Program.AddAttribute(ctNode, "AlphaAdd", this.colorAlphaAdd);
			}

			xml.AppendChild(ctNode);

			xmlInfo = xml;
			
			return xml;
		}
	}
}
