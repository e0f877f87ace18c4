/*
 * Reads one fill style record, in which the type byte decides which fields follow: a color, a
 * gradient with its matrix, or a bitmap id with its matrix. For DefineMorphShape a second color or
 * matrix follows each first one, as the end state. GetMorphColor and GetGradientAsWpf blend the
 * start and end values by a morph position from 0 to 0xFFFF.
 */
using System.Windows;
using System.Windows.Media;

namespace SWFTools
{
	public class FillStyle
	{
		/// <summary>
		/// A type not matched by the switch reads no further bytes and leaves every other field at
		/// its default.
		/// </summary>
		public byte type = 0;
		public RGBA color;
		/// <summary>
		/// This and the other Morph fields are set only for DefineMorphShape.
		/// </summary>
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
				case FillStyleType.Solid:
					Program.OutputLine("Fill type   : Solid");
					// Morph shapes read two colors, start then end; DefineShape3 and DefineShape4
					// pass true to RGBA, while other shape tags pass false.
					if (tagId == TagType.DefineMorphShape)
					{
						this.color = new RGBA(swf, tagId, true);
						this.colorMorph = new RGBA(swf, tagId, true);
					}
					else
						if (tagId == TagType.DefineShape3 || tagId == TagType.DefineShape4)
							this.color = new RGBA(swf, tagId, true);
						else
							this.color = new RGBA(swf, tagId, false);
					break;
				case FillStyleType.LinearGradient:
				case FillStyleType.RadialGradient:
				case FillStyleType.FocalRadialGradient:
					Program.OutputLine("Fill type   : {0} gradient", type == FillStyleType.LinearGradient ? "Linear" :
						type == FillStyleType.RadialGradient ? "Radial" : "Focal radial");
					// The matrix comes before the gradient records, with the morph end matrix
					// between them.
					gradientMatrix = new Matrix(swf);
					if (tagId == TagType.DefineMorphShape)
						this.gradientMatrixMorph = new Matrix(swf);
					this.gradient = new Gradient(swf, this.type, tagId);
					break;
				case FillStyleType.RepeatedBit:
				case FillStyleType.ClippedBit:
				case FillStyleType.NonSmoothedRepeatedBit:
				case FillStyleType.NonSmoothedClippedBit:
					// This inner switch only chooses the message; every bitmap type reads the same
					// fields.
					switch (this.type)
					{
						case FillStyleType.RepeatedBit:
							Program.OutputLine("Fill type   : Repeating bitmap fill");
							break;
						case FillStyleType.ClippedBit:
							Program.OutputLine("Fill type   : Clipped bitmap fill");
							break;
						case FillStyleType.NonSmoothedRepeatedBit:
							Program.OutputLine("Fill type   : Non-smoothed repeating bitmap");
							break;
						case FillStyleType.NonSmoothedClippedBit:
							Program.OutputLine("Fill type   : Non-smoothed clipped bitmap");
							break;
					}
		
					// This is the character id of the bitmap.
					this.bitmapId = swf.ReadUI16();
					
					this.bitmapMatrix = new Matrix(swf);
					
					if (tagId == TagType.DefineMorphShape)
						this.bitmapMatrixMorph = new Matrix(swf);
					
					break;
			}
		}

		public RGBA GetMorphColor(ushort morphPosition)
		{
			RGBA morphColor = new RGBA();
			
			// Interpolates linearly in int arithmetic before the cast. For example, a start of 0,
			// an end of 200 and a position of 0x8000 give 200*32768/65535 = 100.
			morphColor.Red = (byte)(this.color.Red + (this.colorMorph.Red - this.color.Red) * morphPosition / 0xFFFF);
			morphColor.Green = (byte)(this.color.Green + (this.colorMorph.Green - this.color.Green) * morphPosition / 0xFFFF);
			morphColor.Blue = (byte)(this.color.Blue + (this.colorMorph.Blue - this.color.Blue) * morphPosition / 0xFFFF);
			morphColor.Alpha = (byte)(this.color.Alpha + (this.colorMorph.Alpha - this.color.Alpha) * morphPosition / 0xFFFF);
			
			return morphColor;
		}

		public GradientBrush GetGradientAsWpf(SWFTools.ColorTransform colorTransform, bool isMorphed, ushort morphPosition)
		{
			GradientBrush gBrush = this.gradient.GetGradientAsWpf(colorTransform, isMorphed, morphPosition);
			
			// An unmorphed brush uses the start matrix; a morphed brush uses the start matrix
			// blended toward the end matrix at morphPosition.
			if (!isMorphed)
				gBrush.Transform = this.gradientMatrix.ConvertToWpf(false);
			else
				gBrush.Transform = this.gradientMatrix.MorphMatrix(this.gradientMatrixMorph, morphPosition).ConvertToWpf(false);
			
			return gBrush;
		}
	}
}
