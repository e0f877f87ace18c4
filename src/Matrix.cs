/*
 * Reads a MATRIX record from the bit stream, blends two matrices for morph shapes, turns one into
 * a WPF MatrixTransform and describes it as XML. The constructor aligns to a byte, then reads an
 * optional scale group and an optional rotate group, each with its own 5-bit width, then the
 * translation. Missing groups keep the field defaults, so a record with neither group and zero
 * translation is the identity. GetInfo caches its document, so the constructor's call builds it
 * and later calls return the same object.
 */
using System.Windows.Media;
using System.Xml;

namespace SWFTools
{
    /// <summary>
    /// MATRIX record. Scale and skew are read as 16.16 fixed point, so 0x10000 gives 1;
    /// translation is in twips.
    /// </summary>
    public class Matrix : IReportInfo
    {
        private XmlDocument xmlInfo;

        public bool hasScale;
        public byte scaleBits;
        /// <summary>
        /// Stays 1 when the record has no scale group, so an unscaled matrix leaves sizes as they
        /// are.
        /// </summary>
        public double scaleX = 1;
        public double scaleY = 1;
        public bool hasRotate;
        public byte rotateBits;
        public double rotateSkew0;
        public double rotateSkew1;
        public byte translateBits;
        public int translateX;
        public int translateY;

        public bool IsIdentity
        {
            get
            {
                return scaleX == 1 && scaleY == 1 && rotateSkew0 == 0 && rotateSkew1 == 0 &&
                    translateX == 0 && translateY == 0;
            }
        }

        /// <summary>
        /// Used by MorphMatrix to start from the defaults without reading a stream.
        /// </summary>
        private Matrix()
        {
        }

        public Matrix(SWFReader swf)
        {
            swf.AlignByte();

            hasScale = swf.ReadBit();

            if (hasScale)
            {
                scaleBits = (byte)swf.ReadUB(5);
                // The field is signed, so a scale of 1 (0x10000) needs a width of at least 18
                // bits.
                scaleX = swf.ReadSB(scaleBits) / 65536.0;
                scaleY = swf.ReadSB(scaleBits) / 65536.0;
            }

            hasRotate = swf.ReadBit();

            if (hasRotate)
            {
                rotateBits = (byte)swf.ReadUB(5);
                rotateSkew0 = swf.ReadSB(rotateBits) / 65536.0;
                rotateSkew1 = swf.ReadSB(rotateBits) / 65536.0;
            }

            // The translation width is always present; a width of 0 reads no bits and gives 0 for
            // both values.
            translateBits = (byte)swf.ReadUB(5);
            translateX = swf.ReadSB(translateBits);
            translateY = swf.ReadSB(translateBits);

            Program.OutputInfo(GetInfo());
        }

        /// <summary>
        /// Blends each value from this matrix to end, where 0 gives this one and 65535 gives end.
        /// Translations truncate like the other morph blends.
        /// </summary>
        public Matrix MorphMatrix(Matrix end, ushort morphPosition)
        {
            Matrix morphMatrix = new Matrix();

            // The difference is a double, so the division is not truncated: scaleX 1 to end 2 at
            // position 32768 gives about 1.5.
            morphMatrix.scaleX = scaleX + (end.scaleX - scaleX) * morphPosition / 65535;
            morphMatrix.scaleY = scaleY + (end.scaleY - scaleY) * morphPosition / 65535;
            morphMatrix.rotateSkew0 = rotateSkew0 + (end.rotateSkew0 - rotateSkew0) * morphPosition / 65535;
            morphMatrix.rotateSkew1 = rotateSkew1 + (end.rotateSkew1 - rotateSkew1) * morphPosition / 65535;
            // The product goes through long because a twip difference times 65535 can overflow an
            // int. Moving 0 to 100 at position 32768 gives 3276800 / 65535, truncated to 50.
            morphMatrix.translateX = (int)(translateX + (long)(end.translateX - translateX) * morphPosition / 65535);
            morphMatrix.translateY = (int)(translateY + (long)(end.translateY - translateY) * morphPosition / 65535);

            return morphMatrix;
        }

        public Transform ConvertToWpf(bool bitmapMatrix)
        {
            return ConvertToWpf(bitmapMatrix, 1);
        }

        /// <summary>
        /// Translation goes from twips to pixels. A bitmap fill matrix maps image pixels to twips,
        /// so with bitmapMatrix set the scale and skew are also divided by 20 and multiplied by
        /// dpiFactor; otherwise dpiFactor is not used.
        /// </summary>
        public Transform ConvertToWpf(bool bitmapMatrix, float dpiFactor)
        {
            // For a bitmap fill with a scale of 20 twips per pixel and dpiFactor 1, the factor of
            // 1/20 gives a scale of 1.
            double factor = bitmapMatrix ? dpiFactor / 20.0 : 1;

            // RotateSkew0 goes in M12 and RotateSkew1 in M21, by the WPF constructor's argument
            // order.
            return new MatrixTransform(new System.Windows.Media.Matrix(
                scaleX * factor, rotateSkew0 * factor,
                rotateSkew1 * factor, scaleY * factor,
                translateX / 20.0, translateY / 20.0));
        }

#region IReportInfo Members

        public XmlDocument GetInfo()
        {
            if (xmlInfo != null)
            {
                return xmlInfo;
            }

            XmlDocument xmlDocument = new XmlDocument();

            XmlNode node = xmlDocument.CreateNode(XmlNodeType.Element, "Matrix", null);

            if (hasScale)
            {
                Program.AddAttribute(node, "ScaleX", scaleX);
                Program.AddAttribute(node, "ScaleY", scaleY);
            }

            if (hasRotate)
            {
                Program.AddAttribute(node, "RotateSkew0", rotateSkew0);
                Program.AddAttribute(node, "RotateSkew1", rotateSkew1);
            }

            Program.AddAttribute(node, "TranslateX", translateX);
            Program.AddAttribute(node, "TranslateY", translateY);

            xmlDocument.AppendChild(node);

            this.xmlInfo = xmlDocument;

            return xmlDocument;
        }

#endregion
    }
}
