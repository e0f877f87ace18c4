using System.Windows;
using System.Windows.Media;

namespace SWFTools
{
	public class FillStyle
	{
		public byte type = 0;
		public RGBA color;
		public RGBA colorMorph;
		public Matrix gradientMatrix;
		public Matrix gradientMatrixMorph;
		public Gradient gradient;
		public ushort bitmapId = 0;
		public Matrix bitmapMatrix;
		public Matrix bitmapMatrixMorph;
		
		public FillStyle()
		{
		}
		
		public FillStyle(SWFReader swf, ushort tagId)
		{
			this.type = swf.ReadUI8();
			switch (this.type)
			{
				case 0x00: // solid fill
					Program.OutputLine("Fill type   : Solid");
					if (tagId == 46) // A DefineMorphShape tag
					{
						this.color = new RGBA(swf, tagId, true);
						this.colorMorph = new RGBA(swf, tagId, true);
					}
					else
						if (tagId == 32 || tagId == 83) // A DefineShape3 or DefineShape4 tag
							this.color = new RGBA(swf, tagId, true);
						else
							this.color = new RGBA(swf, tagId, false);
					break;
				case 0x10: // gradient fill (linear)
				case 0x12: // gradient fill (radial)
				case 0x13: // gradient fill (focal radial)
					Program.OutputLine("Fill type   : {0} gradient", type == 0x10 ? "Linear" : type == 0x12 ? "Radial" : "Focal radial");
					gradientMatrix = new Matrix(swf);
					if (tagId == 46)
						this.gradientMatrixMorph = new Matrix(swf);
					this.gradient = new Gradient(swf, this.type, tagId);
					break;
				case 0x40: // tiled bitmap fill
				case 0x41: // clipped bitmap fill
				case 0x42: // tiled bitmap fill, smoothed colour
				case 0x43: // clipped bitmap fill, smoothed colour
					switch (this.type)
					{
						case 0x40:
							Program.OutputLine("Fill type   : Repeating bitmap fill");
							break;
						case 0x41:
							Program.OutputLine("Fill type   : Clipped bitmap fill");
							break;
						case 0x42:
							Program.OutputLine("Fill type   : Non-smoothed repeating bitmap");
							break;
						case 0x43:
							Program.OutputLine("Fill type   : Non-smoothed clipped bitmap");
							break;
					}
		
					this.bitmapId = swf.ReadUI16();
					
					this.bitmapMatrix = new Matrix(swf);
					
					if (tagId == 46)
						this.bitmapMatrixMorph = new Matrix(swf);
					
					break;
			}
		}

		public RGBA GetMorphColor(ushort morphPosition)
		{
			RGBA morphColor = new RGBA();
			
			morphColor.Red = (byte)(this.color.Red + (this.colorMorph.Red - this.color.Red) * morphPosition / 0xFFFF);
			morphColor.Green = (byte)(this.color.Green + (this.colorMorph.Green - this.color.Green) * morphPosition / 0xFFFF);
			morphColor.Blue = (byte)(this.color.Blue + (this.colorMorph.Blue - this.color.Blue) * morphPosition / 0xFFFF);
			morphColor.Alpha = (byte)(this.color.Alpha + (this.colorMorph.Alpha - this.color.Alpha) * morphPosition / 0xFFFF);
			
			return morphColor;
		}

		public GradientBrush GetGradientAsWpf(SWFTools.ColorTransform colorTransform, bool isMorphed, ushort morphPosition)
		{
			GradientBrush gBrush = this.gradient.GetGradientAsWpf(colorTransform, isMorphed, morphPosition);
			
			if (!isMorphed)
				gBrush.Transform = this.gradientMatrix.ConvertToWpf(false);
			else
				gBrush.Transform = this.gradientMatrix.MorphMatrix(this.gradientMatrixMorph, morphPosition).ConvertToWpf(false);
			
			return gBrush;
		}
	}
}
