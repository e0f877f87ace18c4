/*
 * Holds process-wide options as static fields read across the converter, plus derived wireframe
 * brushes and a helper that builds output folders and creates them when missing. swfFolder and
 * swfFileName are set for each file by FlashFile's constructor, so GetFullPath gives a
 * file-specific path only after a file has been opened.
 */
using System;
using System.IO;
using System.Windows.Media;

namespace SWFTools
{
    public static class Settings
    {
        // Used when AutoExportFrames, CacheShapes, or CacheBitmaps are true. These are deducted from the file name.
        public static string swfFolder = string.Empty;
        public static string swfFileName = string.Empty;

        // Misc
        public static bool simulateBitmapBlends = true;
        public static bool pauseSpriteAnimations = true;

        // Wireframe mode
        public static string wireframeStrokeColor = "Black";
        public static int wireframeFillOpacity = 50;

        // Onion skin
        public static int onionSkinOpacity = 50;

        // Format XAML
        public static bool formatXaml = true;

        // WPF/E XAML
        public static bool wpfeFormat = false;

        // Folders
        public static bool useSwfFolderAsBase = true;
        public static string baseFolder = string.Empty;
        public static bool createProjectSubfolder = true;
        public static string imageSubfolder = "images";
        public static string frameSubfolder = "frames";

        // Automatic processing
        public static bool autoExportFrames = false;
        public static bool cacheFrames = false;
        public static bool cacheShapes = true;
        public static bool cacheBitmaps = true;

        // Advanced
        public static int coordinateScaleFactor = 20;

        // Wireframe mode - read only, derived from wireframeStrokeColor and wireframeFillOpacity
        public static SolidColorBrush wireframeFill
        {
            get
            {
                // wireframeStroke returns a new brush on each read, so setting Opacity here leaves
                // the stroke brush opaque; a value of 50 gives an opacity of 0.5.
                SolidColorBrush brush = wireframeStroke;
                brush.Opacity = wireframeFillOpacity / 100.0;
                return brush;
            }
        }

        public static SolidColorBrush wireframeStroke
        {
            // ColorConverter accepts a colour name or a hex string and throws if
            // wireframeStrokeColor cannot be parsed.
            get { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(wireframeStrokeColor)); }
        }

        public static double wireframeStrokeThickness
        {
            get { return 1; }
        }

        public static string GetFullPath(string subFolder)
        {
            string fullPath = string.Empty;

            // The SWF's own folder is the base when that option is on, or when baseFolder is blank
            // after trimming.
            if (Settings.useSwfFolderAsBase || Settings.baseFolder.Trim().Length < 1)
            {
                fullPath = Settings.swfFolder;
            }
            else
            {
                fullPath = Settings.baseFolder.Trim();
                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                }
            }

            if (Settings.createProjectSubfolder)
            {
                // With swfFileName movie and subFolder images, the result is base\movie\images,
                // and each level is created if it is missing.
                fullPath = fullPath + "\\" + Settings.swfFileName;
                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                }
            }

            // A blank subFolder returns the base folder or project folder itself.
            if (subFolder.Trim().Length > 0)
            {
                fullPath = fullPath + "\\" + subFolder.Trim();
                if (!Directory.Exists(fullPath))
                {
                    Directory.CreateDirectory(fullPath);
                }
            }

            return fullPath;
        }
    }
}
