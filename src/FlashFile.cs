/*
 * Opens a SWF file, reads its header and hands the rest of the stream to a TagProcessor, which
 * fills displayList frame by frame. The constructor resets the shared Dictionary and TagStats and
 * records the file's folder and base name in Settings. It then reads the header; for a CWS
 * signature the reader switches to an inflating stream before the stage rectangle is read. Callers
 * then step through frames with GetNextFrame, render the current frame with GetXaml, and call
 * Close to release the file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Globalization;
using System.Windows.Markup;

namespace SWFTools
{
    public class FlashFile
    {
        private string fileName = string.Empty;
        private string signature = string.Empty;
        private byte version;
        private uint fileLength;
        private int frameWidth;
        private int frameHeight;
        private float frameRate;
        private ushort frameCount;

        private FileStream fs;
        private SWFReader swf;

        public string FileName
        {
            get { return fileName; }
        }

        public string Signature
        {
            get { return signature; }
        }

        public byte Version
        {
            get { return version; }
        }

        public uint FileLength
        {
            get { return fileLength; }
        }

        public int FrameWidth
        {
            get { return frameWidth; }
        }

        public int FrameHeight
        {
            get { return frameHeight; }
        }

        public float FrameRate
        {
            get { return frameRate; }
        }

        public ushort FrameCount
        {
            get { return frameCount; }
        }

        public DisplayList displayList = new DisplayList();
        private TagProcessor tagProcessor;

        public FlashFile(string fileName)
        {
            // The full path is used both in the log and to derive the folder and name stored in
            // Settings.
            this.fileName = Path.GetFullPath(fileName);

            // Shared static state is cleared, so opening a second file discards the definitions of
            // the first.
            Dictionary.Reset();
            TagStats.Reset();

            // The stream stays open until Close is called, or until the header fails to read.
            fs = new FileStream(this.fileName, FileMode.Open, FileAccess.Read);

            Settings.swfFolder = Path.GetDirectoryName(this.fileName);
            Settings.swfFileName = Path.GetFileNameWithoutExtension(this.fileName);

            swf = new SWFReader(fs);

            Program.OutputLine("-- START OF FILE: {0} --", this.fileName);

            try
            {
                ReadHeader();
            }
            catch
            {
                // If the header read throws, the file is closed before the exception is rethrown,
                // so a failed constructor keeps no handle open.
                fs.Close();
                throw;
            }

            // The processor is created only after the header has been read, so tag reading starts
            // at the reader's current position, just past the header.
            tagProcessor = new TagProcessor(swf, version, this.displayList, false);
        }

        public void ReadHeader()
        {
            // The signature, version and length are read before any compression check, so they are
            // always read as stored.
            signature = System.Text.Encoding.ASCII.GetString(swf.ReadUI8(3));

            Program.OutputLine("Signature   : {0}", signature);

            version = swf.ReadUI8();

            Program.OutputLine("Version     : {0}", version);

            fileLength = swf.ReadUI32();

            Program.OutputLine("File length : {0} bytes", fileLength);

            if (signature == "CWS")
            {
                // Compressed file
                InflaterInputStream swfzip = new InflaterInputStream(fs);
                // From here on the reader pulls inflated bytes from the same file stream, so the
                // rectangle and all tags are read decompressed.
                swf.Stream = swfzip;

                Program.OutputLine("-- BEGIN COMPRESSED STREAM --");
            }

            Rectangle r = new Rectangle(swf);

            // Values are in twips, at 20 per pixel, e.g. 11000 gives 550.
            frameWidth = r.XMax - r.XMin;
            // frameWidth stays in twips, while the stage size below is in whole pixels; 11010
            // twips gives 550, and the half pixel is dropped.
            frameHeight = r.YMax - r.YMin;

            Program.OutputLine("Frame width : {0} ({1} pixels)", frameWidth, frameWidth / 20);
            Program.OutputLine("Frame height: {0} ({1} pixels)", frameHeight, frameHeight / 20);

            displayList.stageWidth = (uint)frameWidth / 20;
            displayList.stageHeight = (uint)frameHeight / 20;

            // The frame rate is 8.8 fixed point with the low byte first, so low byte 128 gives .5.
            ushort frameRateLowByte = swf.ReadUI8(); 
            ushort frameRateHighByte = swf.ReadUI8();
            // Example: a high byte of 12 and a low byte of 0 give 12.0 fps.
            frameRate = frameRateHighByte + frameRateLowByte / 256f;

            Program.OutputLine("Frame rate  : {0} fps", FrameRate);

            frameCount = swf.ReadUI16();

            Program.OutputLine("Frame count : {0}", frameCount.ToString());
        }

        public ushort GetNextFrame()
        {
            return tagProcessor.GetNextFrame(true, true);
        }

        public void Close()
        {
            fs.Close();
            Program.OutputLine("-- END OF FILE --");
        }

        public string GetXaml(bool wireframeMode)
        {
            // The canvas is rebuilt from the current display list on every call.
            string xaml = XamlWriter.Save(displayList.ConvertToWpf(wireframeMode));

            if (Settings.wpfeFormat)
            {
                // Only the default namespace declaration is swapped; the rest of the markup is
                // unchanged.
                xaml = xaml.Replace("xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"", "xmlns=\"http://schemas.microsoft.com/client/2007\"");
            }

            if (Settings.formatXaml)
            {
                xaml = FormatXaml(xaml);
            }

            return xaml;
        }

        /// <summary>
        /// Fills placeholder names in a template with header values. Sizes are in whole pixels
        /// (twips divided by 20), and the date and time come from the local clock.
        /// </summary>
        private string ReplaceTags(string xaml)
        {
            string parsedXaml = xaml;

            parsedXaml = ReplaceTag(parsedXaml, "[FileName]", fileName);
            parsedXaml = ReplaceTag(parsedXaml, "[FrameWidth]", (frameWidth / 20).ToString());
            parsedXaml = ReplaceTag(parsedXaml, "[FrameHeight]", (frameHeight / 20).ToString());
            parsedXaml = ReplaceTag(parsedXaml, "[FrameCount]", frameCount.ToString());
            parsedXaml = ReplaceTag(parsedXaml, "[FrameRate]", this.FrameRate.ToString());
            parsedXaml = ReplaceTag(parsedXaml, "[Date]", DateTime.Today.ToShortDateString());
            parsedXaml = ReplaceTag(parsedXaml, "[Time]", DateTime.Now.ToShortTimeString());

            return parsedXaml;
        }

        private string ReplaceTag(string xaml, string tag, string value)
        {
            string parsedXaml = xaml;
            // Replace already swaps every occurrence, and the loop repeats until the tag no longer
            // appears.
            while (parsedXaml.IndexOf(tag) > -1)
            {
                parsedXaml = parsedXaml.Replace(tag, value);
            }

            return parsedXaml;
        }

        public string FormatXaml(string xaml)
        {
            string formattedXaml = string.Empty;

            XmlDocument doc = new XmlDocument();
            // LoadXml throws on malformed input, and the exception reaches the caller of GetXaml.
            doc.LoadXml(xaml);

            MemoryStream ms = new MemoryStream();

            XmlTextWriter xmlWriter = new XmlTextWriter(ms, Encoding.UTF8);
            xmlWriter.Formatting = Formatting.Indented;

            doc.Save(xmlWriter);

            formattedXaml = Encoding.UTF8.GetString(ms.ToArray());
            // Drops the first line of the written text, up to and including the first CRLF.
            formattedXaml = formattedXaml.Substring(formattedXaml.IndexOf("\r\n") + 2);

            return formattedXaml;
        }
    }
}
