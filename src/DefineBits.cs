/*
 * Turns the image character tags into files on disk and registers each character in the global
 * Dictionary. Lossless tags have their zlib pixel data read and expanded to 32-bit ARGB, then
 * encoded as PNG. For JPEG tags, DefineBits prepends a start marker and the shared tables from the
 * display list. DefineBitsJPEG2 strips stray markers from its data and wraps it in start and end
 * markers. DefineBitsJPEG3 does the same, then merges a zlib alpha plane and saves as PNG.
 * GetWpfBitmapImage later loads the written file through fileName.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace SWFTools
{
	public class DefineBits : Tag
	{
		public ushort characterId;
		public uint offsetToAlpha = 0;
		public byte bitmapFormat = 0;
		public ushort bitmapWidth = 0;
		public ushort bitmapHeight = 0;
		public string fileName = string.Empty;
		/// <summary>
		/// This is filled only when Settings.cacheBitmaps is on.
		/// </summary>
		private BitmapImage cachedBitmapImage;
		/// <summary>
		/// Holds the number of color table entries minus one; WriteFileLossless allocates this
		/// value plus one entries.
		/// </summary>
		public byte bitmapColorTableSize = 0;
		/// <summary>
		/// Holds the compressed pixel data, which DefineBitsLossless reads and WriteFileLossless
		/// inflates.
		/// </summary>
		private byte[] zlibBitmapData;
		public RGBA[] colorTable;
		
		public DefineBits(SWFReader swf, DisplayList displayList, ushort tagId, long tagLength)
		{
			this.tagId = tagId;

			if (this.tagId == TagType.DefineBitsLossless || this.tagId == TagType.DefineBitsLossless2)
			{
				this.DefineBitsLossless(swf, tagId, tagLength);
			}
			else
			{
				// The start position lets the remaining image length be computed from the bytes
				// the header consumed.
				long startPosition = swf.Position;
				
				this.characterId = swf.ReadUI16();
				Program.OutputLine("Character Id     : {0}", this.characterId);
				
				if (tagId == TagType.DefineBitsJPEG3)
				{
					this.offsetToAlpha = swf.ReadUI32();
					Program.OutputLine("Offset to alpha  : {0}", this.offsetToAlpha);
				}
	
				// For DefineBits, two more bytes are consumed and discarded, so they are not
				// counted as image data.
				if (tagId == TagType.DefineBits)
					swf.ReadUI16();
				
				long jpegLength = 0, alphaLength = 0;
				// For example, a 100-byte DefineBitsJPEG3 tag has already consumed 2 + 4 bytes,
				// leaving 94; an offsetToAlpha of 80 then gives 80 JPEG bytes and 14 alpha bytes.
				long remainingLength = tagLength - (swf.Position - startPosition);
				
				// This bound lets WriteFile cast the lengths to int without overflow.
				if (remainingLength < 0 || remainingLength > int.MaxValue)
					throw new InvalidDataException("Image data length is out of range.");
				
				if (tagId == TagType.DefineBitsJPEG3)
				{
					// A larger offset would make alphaLength negative.
					if (this.offsetToAlpha > remainingLength)
						throw new InvalidDataException("Offset to alpha lies outside the tag.");
					
					jpegLength = this.offsetToAlpha;
					alphaLength = remainingLength - jpegLength;
				}
				else
					jpegLength = remainingLength;
					
				this.fileName = WriteFile(this.characterId, swf, displayList, jpegLength, alphaLength);
			}
			
			// Both branches register here, and AddCharacter replaces any earlier tag with the same
			// id.
			Dictionary.AddCharacter(characterId, this);
		}

		/// <summary>
		/// Builds the whole image in a MemoryStream and only then creates the file. For example, id
		/// 7 becomes image0007.jpg for DefineBits and DefineBitsJPEG2 and image0007.png for
		/// DefineBitsJPEG3.
		/// </summary>
		private string WriteFile(ushort characterId, SWFReader swf, DisplayList displayList, long jpegLength, long alphaLength)
		{
			MemoryStream ms = new MemoryStream();
		
			if (tagId == TagType.DefineBits)
			{
				// displayList.jpegTables must already hold the shared tables when a DefineBits tag
				// is read, because its Length is used here.
				ms.Write(new byte[2] { 0xff, 0xd8 }, 0, 2);
				ms.Write(displayList.jpegTables, 0, displayList.jpegTables.Length);
			}

			if (tagId == TagType.DefineBits)
			{
				// The tag's own bytes follow the tables unchanged, without the cleaning used for
				// the other JPEG tags.
				ms.Write(swf.ReadUI8((int)jpegLength), 0, (int)jpegLength);
			}
			else if (tagId == TagType.DefineBitsJPEG2)
			{
				byte [] imageData = swf.ReadUI8((int)jpegLength);
				ms.Write(new byte[2] { 0xff, 0xd8 }, 0, 2);
				byte[] cleanImage = CleanStream(imageData);
				ms.Write(cleanImage, 0, cleanImage.Length);
				ms.Write(new byte[2] { 0xff, 0xd9 }, 0, 2);
			}
			else if (tagId == TagType.DefineBitsJPEG3)
			{
				byte [] imageData = swf.ReadUI8((int)jpegLength);
				ms.Write(new byte[2] { 0xff, 0xd8 }, 0, 2);
				byte[] cleanImage = CleanStream(imageData);
				ms.Write(cleanImage, 0, cleanImage.Length);
				ms.Write(new byte[2] { 0xff, 0xd9 }, 0, 2);
				
				byte[] alphaData = swf.ReadUI8((int)alphaLength);			
				// Rewinds the stream so that ConvertToPng decodes the JPEG from its first byte.
				ms.Seek(0, SeekOrigin.Begin);
				ms = ConvertToPng(ms, alphaData);
			}

			string fileName = string.Format("image{0:d4}", characterId);
			
			if (tagId == TagType.DefineBits || tagId == TagType.DefineBitsJPEG2)
				fileName += ".jpg";
			else
				fileName += ".png";

			// The image subfolder path and the name are joined with a backslash.
			fileName = Settings.GetFullPath(Settings.imageSubfolder) + "\\" + fileName;

			Program.OutputLine("Output filename  : {0}", fileName);
			FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			ms.WriteTo(fileStream);
			fileStream.Close();
	
			return fileName;
		}

		/// <summary>
		/// Strips the leading ff d8 pairs, drops the last 2 bytes, and cuts one ff d9 ff d8
		/// sequence found from index 2 onward. For example, ff d8 A B ff d9 ff d8 C ff d9 (11
		/// bytes) gives startingByte 2 and a marker at 4. The length is then 11-2-4-2 = 3,
		/// producing A B C. If no ff d8 is found, startingByte stays 0.
		/// </summary>
		private byte[] CleanStream(byte[] stream)
		{
			int startingByte = 0, length = 0;
			byte[] buffer = null;
			
			int firstMultipleBeginningIndex = -1;
			
			// Find the start of the image
			for (int i = 0; i < stream.Length - 1; i++)
			{
				if (stream[i] == 0xff && stream[i + 1] == 0xd8)
				{
					// The true start of the image is skipped past any
					// marker sentinels
					do { i+=2; } while (stream[i] == 0xff && stream[i+1] == 0xd8 && i < stream.Length-2);

					startingByte = i;
					break;
				}
			}
			
			firstMultipleBeginningIndex = FindMiddleMarkers(stream, 2);
			
			if (firstMultipleBeginningIndex == -1)
			{
				// The length leaves out 2 bytes for the last set of sentinels
				length = stream.Length - startingByte - 2;
				buffer = new byte[length];
				this.CopyBytes(stream, buffer, startingByte, 0, length);
			}
			else
			{
				// The length leaves out 4 bytes of the middle
				// markers and a last set of markers
				// (so the above four markers of d9d8 are cut out)
				length = stream.Length - startingByte - 4 - 2;

				buffer = new byte[length];
				CopyBytes(stream, buffer, startingByte, 0, firstMultipleBeginningIndex - startingByte);
				// The second copy resumes in the destination right after the bytes already copied
				// and skips the 4 marker bytes in the source.
				CopyBytes(stream, buffer, firstMultipleBeginningIndex + 4, firstMultipleBeginningIndex - startingByte, length - (firstMultipleBeginningIndex - startingByte));
			}

			return buffer;
		}
		
		/// <summary>
		/// Copies length bytes element by element; source and destination ranges that run past
		/// either array end throw an IndexOutOfRangeException.
		/// </summary>
		private void CopyBytes(byte[] source, byte[] destination, int sourceIndex, int destinationIndex, int length)
		{
			for (int i = 0; i < length; i++)
			{
				destination[destinationIndex + i] = source[sourceIndex + i];
			}
		}

		// return -1 if not found, otherwise returns the index of the first byte of the markers
		private int FindMiddleMarkers(byte[] stream, int startingIndex)
		{
			int foundIndex = -1;
			
			// The upper bound keeps the reads at i+3 inside the array.
			for (int i = startingIndex; i < stream.Length - 4; i++)
			{
				if (stream[i] == 0xff
					&& stream[i + 1] == 0xd9
					&& stream[i+2] == 0xff
					&& stream[i+3] == 0xd8)
				{
					foundIndex = i;
					break;
				}
			}
			
			return foundIndex;
		}

		/// <summary>
		/// Decodes the JPEG with WPF and converts it to Bgra32. It then takes one inflated alpha
		/// byte per pixel, in row-major order, as each pixel's top byte. The result is encoded as
		/// PNG in a new stream.
		/// </summary>
		private MemoryStream ConvertToPng(MemoryStream ms, byte[] alphaData)
		{
			BitmapImage bi = new BitmapImage();
			bi.BeginInit();
			bi.StreamSource = ms;
			bi.EndInit();
			
			FormatConvertedBitmap newFormatedBitmapSource = new FormatConvertedBitmap();
			newFormatedBitmapSource.BeginInit();
			newFormatedBitmapSource.Source = bi;
			newFormatedBitmapSource.DestinationFormat = PixelFormats.Bgra32;
			newFormatedBitmapSource.EndInit();
			
			MemoryStream newMs = new MemoryStream(alphaData);
			InflaterInputStream iis = new InflaterInputStream(newMs);

			int pWidth = newFormatedBitmapSource.PixelWidth;
			int pHeight = newFormatedBitmapSource.PixelHeight;
			uint[] pixels = new uint[pWidth * pHeight];
			newFormatedBitmapSource.CopyPixels(pixels, pWidth * 4, 0);

			for (int i = 0; i < pWidth * pHeight; i++)
			{
				// A JPEG has no alpha, so the converted top byte is ff, and adding (a-255)<<24
				// with unchecked wrap replaces it with a. For example, 0xFF102030 with a = 0x80
				// becomes 0x80102030.
				pixels[i] += (uint)((iis.ReadByte()-255) << 24);
			}

			iis.Close();

			// The stride is 4 bytes per Bgra32 pixel.
			BitmapSource bs = BitmapSource.Create(pWidth, pHeight, 96, 96, PixelFormats.Bgra32, null, pixels, pWidth * 4);

			MemoryStream ms2 = new MemoryStream();
			PngBitmapEncoder pbe = new PngBitmapEncoder();
			pbe.Frames.Add(BitmapFrame.Create(bs));
			pbe.Save(ms2);
		
			return ms2;
		}

		/// <summary>
		/// Reads the 7-byte header, plus a table-size byte for format 3. The rest of the tag is
		/// taken as compressed pixel data and written out as PNG. For example, a 500-byte format-3
		/// tag leaves 492 compressed bytes.
		/// </summary>
		public void DefineBitsLossless(SWFReader swf, ushort tagId, long tagLength)
		{
			long startPosition = swf.Position;
			
			this.characterId = swf.ReadUI16();
			Program.OutputLine("Character Id     : {0}", this.characterId);
			
			this.bitmapFormat = swf.ReadUI8();
			Program.OutputLine("Bitmap format    : {0}", this.bitmapFormat);
			
			this.bitmapWidth = swf.ReadUI16();
			Program.OutputLine("Bitmap width     : {0}", this.bitmapWidth);
			
			this.bitmapHeight = swf.ReadUI16();
			Program.OutputLine("Bitmap height    : {0}", this.bitmapHeight);

			if (this.bitmapFormat == 3)
				this.bitmapColorTableSize = swf.ReadUI8();

			long bitmapDataLength = tagLength - (swf.Position - startPosition);
			
			if (bitmapDataLength < 0 || bitmapDataLength > int.MaxValue)
				throw new InvalidDataException("Bitmap data length is out of range.");
			
			this.zlibBitmapData = swf.ReadUI8((int)bitmapDataLength);

			this.fileName = WriteFileLossless(this.characterId);
		}
		
		private string WriteFileLossless(ushort characterId)
		{
			// Holds one 0xAARRGGBB value per pixel, in row-major order.
			uint[] data = new uint[this.bitmapWidth * this.bitmapHeight];
			MemoryStream ms = new MemoryStream(this.zlibBitmapData);
			InflaterInputStream iis = new InflaterInputStream(ms);

			if (this.bitmapFormat == 3)
			{
				// A stored size of 255 gives 256 entries, so any index byte fits.
				this.colorTable = new RGBA[this.bitmapColorTableSize+1];
				
				for (int i = 0; i <= this.bitmapColorTableSize; i++)
				{
					this.colorTable[i] = new RGBA();
					this.colorTable[i].Red = (byte)iis.ReadByte();
					this.colorTable[i].Green = (byte)iis.ReadByte();
					this.colorTable[i].Blue = (byte)iis.ReadByte();

					// Only DefineBitsLossless2 stores alpha per table entry; otherwise every entry
					// is opaque.
					if (this.tagId == TagType.DefineBitsLossless2)
						this.colorTable[i].Alpha = (byte)iis.ReadByte();
					else
						this.colorTable[i].Alpha = 255;
				}
			}

			int padding = 0;

			// Each row is skipped forward to a 4-byte boundary. Format 3 uses 1 byte per pixel, so
			// a width of 10 gives 2 padding bytes. Format 4 uses 2 bytes per pixel, so an odd
			// width such as 3 (6 bytes) adds 2 bytes. Format 5 rows need no padding.
			if (this.bitmapFormat == 3)
			{
				// Pad to four bytes
				if (this.bitmapWidth % 4 != 0)
					padding = (4 - (this.bitmapWidth % 4));
			}
			else if (this.bitmapFormat == 4)
			{
				// Pad to two bytes
				if (this.bitmapWidth % 2 != 0)
					padding = 2;				
			}

			for (int y = 0; y < this.bitmapHeight; y++)
			{
				for (int x = 0; x < this.bitmapWidth; x++)
				{
					RGBA mappedColor = new RGBA();
				
					if (this.bitmapFormat == 3) // 8-bit color table indexed
					{
						mappedColor = this.colorTable[iis.ReadByte()];
					}
					else if (this.bitmapFormat == 4) // 15-bit colorRGB
					{
						// Takes two bytes, high byte first; red is in bits 10-14, green in bits
						// 5-9 and blue in bits 0-4.
						ushort twoByteColor = (ushort)((ushort)(iis.ReadByte() << 8) + (ushort)iis.ReadByte());
						
						byte red = (byte)((twoByteColor >> 10) & 0x1f);
						byte green = (byte)((twoByteColor >> 5) & 0x1f);
						byte blue = (byte)(twoByteColor & 0x1f);
				
						// Scales 0..31 to 0..255 with integer division, so 31 gives 255 and 16
						// gives 131.
						mappedColor.Red = (byte)((red * 255) / 31);
						mappedColor.Green = (byte)((green * 255) / 31);
						mappedColor.Blue = (byte)((blue * 255) / 31);
						mappedColor.Alpha = 255;
					}
					else if (this.bitmapFormat == 5) // 24-bit colorRGB
					{
						// Each pixel is 4 bytes, with alpha or an ignored byte first and then red,
						// green and blue.
						if (tagId == TagType.DefineBitsLossless2)
							mappedColor.Alpha = (byte)iis.ReadByte();
						else
						{
							// Meaningless
							iis.ReadByte();
							mappedColor.Alpha = 255;
						}
						
						mappedColor.Red = (byte)iis.ReadByte();
						mappedColor.Green = (byte)iis.ReadByte();
						mappedColor.Blue = (byte)iis.ReadByte();
					}
				
					// On a little-endian machine this packed value lies in memory as the B, G, R,
					// A bytes that Bgra32 expects.
					data[(y * this.bitmapWidth) + x] = ((uint)mappedColor.Alpha << 24) + ((uint)mappedColor.Red << 16) + ((uint)mappedColor.Green << 8) + (uint)mappedColor.Blue;
				}
				
				// Discards the row padding so that the next row starts at its own first pixel.
				for (int i = 0; i < padding; i++)
					iis.ReadByte();
			}
			
			iis.Close();
			
			BitmapSource bs = BitmapSource.Create(this.bitmapWidth, this.bitmapHeight, 96, 96, PixelFormats.Bgra32, null, data, this.bitmapWidth * 4);
			
			MemoryStream ms2 = new MemoryStream();
			PngBitmapEncoder pbe = new PngBitmapEncoder();
			pbe.Frames.Add(BitmapFrame.Create(bs));
			pbe.Save(ms2);
			
			// Unlike WriteFile, this uses the current directory and a 4-digit hex id, so id 26
			// becomes image001a.png.
			string fileName = string.Format("{0}/image{1:x4}.png", Directory.GetCurrentDirectory(), characterId);
			Program.OutputLine("Output filename  : {0}", fileName);

			FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			ms2.WriteTo(fileStream);
			fileStream.Close();
			
			return fileName;
		}
		
		/// <summary>
		/// Builds the image from an absolute Uri, so fileName must hold an absolute path. OnLoad
		/// reads the whole file during EndInit, and IgnoreImageCache makes WPF read the file again
		/// instead of reusing a cached decode.
		/// </summary>
		public BitmapImage GetWpfBitmapImage()
		{
			if (Settings.cacheBitmaps && this.cachedBitmapImage != null)
				return this.cachedBitmapImage;
			
			BitmapImage bImage = new BitmapImage();
			bImage.BeginInit();
			bImage.CacheOption = BitmapCacheOption.OnLoad;
			bImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
			bImage.UriSource = new Uri(fileName, UriKind.Absolute);
			bImage.EndInit();
			
			if (Settings.cacheBitmaps)
				this.cachedBitmapImage = bImage;

			return bImage;
		}
	}
}
