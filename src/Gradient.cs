/*
 * Holds a gradient read from a fill style: up to 15 color stops and, for a focal radial gradient,
 * a focal point. It converts them to a WPF linear or radial brush, optionally with a color
 * transform or at a morph position. GetGradientAsWpf picks the brush kind from the fill type
 * passed to the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace SWFTools
{
	public class Gradient
	{
    public byte type;
    public byte count;
    public float focalPoint;
    public List<GradientRecord> gradientRecord =
      new List<GradientRecord>();

		public Gradient(SWFReader swf, byte type, ushort tagId)
		{
      this.type = type;

      Program.OutputLine("-> GRADIENT <-");

      // The spread and interpolation modes take the upper four bits of the count byte.
      count = (byte)(swf.ReadUI8() & 0x0f);

      Program.OutputLine("Count       : {0}", count);

      for (int i = 0; i < count; i++)
      {
        gradientRecord.Add(new GradientRecord(swf, tagId));
      }

      // A focal radial gradient ends with its focal point, 8.8 fixed point from -1 to 1.
      if (type == FillStyleType.FocalRadialGradient)
      {
        // For example, a stored value of 128 gives 0.5.
        focalPoint = swf.ReadSI16() / 256f;

        Program.OutputLine("Focal point : {0}", focalPoint);
      }
		}

    /// <summary>
    /// Serializes the untransformed, unmorphed brush to XAML.
    /// </summary>
    public string ConvertToXAML()
    {
      return XamlWriter.Save(
        GetGradientAsWpf(null, false, 0));
    }

    public GradientBrush GetGradientAsWpf(
      ColorTransform colorTransform, bool isMorphed, ushort morphPosition)
    {
      GradientBrush gradientBrush = null;

      // Only gradient fill types give a brush; any other type returns null.
      switch (type)
      {
        case FillStyleType.LinearGradient:
          gradientBrush = GetLinearGradientAsWpf(colorTransform, isMorphed, morphPosition);
          break;

        case FillStyleType.RadialGradient:
        case FillStyleType.FocalRadialGradient:
          gradientBrush = GetRadialGradientAsWpf(colorTransform, isMorphed, morphPosition);
          break;
      }

      return gradientBrush;
    }

    private LinearGradientBrush GetLinearGradientAsWpf(
      ColorTransform colorTransform, bool isMorphed, ushort morphPosition)
    {
      LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
      // Absolute mapping places the gradient from x -819 to 819 in the brush's own coordinates
      // rather than relative to the filled shape's bounds.
      linearGradientBrush.MappingMode = BrushMappingMode.Absolute;
      linearGradientBrush.StartPoint = new Point(-819, 0);
      linearGradientBrush.EndPoint = new Point(819, 0);

      // Stop positions are stored as 0 to 255 and scaled to WPF's 0 to 1 range, so 128 becomes
      // about 0.502; a morphed gradient uses the color and position at morphPosition instead of
      // the stored ones.
      for (int i = 0; i < count; i++)
      {
        if (!isMorphed)
        {
          linearGradientBrush.GradientStops.Add(
            new GradientStop(gradientRecord[i].color.ToWpfColor(colorTransform),
              gradientRecord[i].position / 255f));
        }
        else
        {
          linearGradientBrush.GradientStops.Add(
            new GradientStop(
              gradientRecord[i].GetMorphColor(morphPosition).ToWpfColor(colorTransform),
              gradientRecord[i].GetMorphPosition(morphPosition) / 255f));
        }
      }

      return linearGradientBrush;
    }

    private RadialGradientBrush GetRadialGradientAsWpf(
      ColorTransform colorTransform, bool isMorphed, ushort morphPosition)
    {
      RadialGradientBrush radialGradientBrush = new RadialGradientBrush();
      radialGradientBrush.MappingMode = BrushMappingMode.Absolute;
      // The focal point moves the origin along the x axis, 0 for a plain radial gradient.
      radialGradientBrush.GradientOrigin = new Point(focalPoint * 819, 0);
      radialGradientBrush.Center = new Point(0, 0);
      // The radius matches the linear brush's half width, so both kinds span the same x range; a
      // focal point of 0.5 puts the origin at x 409.5.
      radialGradientBrush.RadiusX = 819;
      radialGradientBrush.RadiusY = 819;

      for (int i = 0; i < count; i++)
      {
        if (!isMorphed)
        {
          radialGradientBrush.GradientStops.Add(
            new GradientStop(gradientRecord[i].color.ToWpfColor(colorTransform),
              gradientRecord[i].position / 255f));
        }
        else
        {
          radialGradientBrush.GradientStops.Add(
            new GradientStop(
              gradientRecord[i].GetMorphColor(morphPosition).ToWpfColor(colorTransform),
              gradientRecord[i].GetMorphPosition(morphPosition) / 255f));
        }
      }

      return radialGradientBrush;
    }
	}
}
