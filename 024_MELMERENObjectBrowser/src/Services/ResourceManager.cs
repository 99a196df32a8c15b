/*
 * Writes embedded resources and icon images into a per-application temp folder, so HTML shown by
 * the browser can point at them by file path, and loads embedded XML documents. The static
 * constructor fixes the folder path once. PrepareBrowserResources must run before any page refers
 * to default.css or the numbered icon files, because it creates the folder and fills it. The
 * public overloads that take no assembly read resources from the assembly that called them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;

namespace MELMEREN.ObjectBrowser.Services
{
 /// <summary>
 /// A wrapper around <see cref="System.Resources.ResourceManager" /> class.
 /// Contains UI strings and error messages used by the components of the IDE.
 /// </summary>
 internal class ResourceManager
 {
  /// <summary>
  /// Set only by the static constructor, with every backslash turned into a forward slash.
  /// </summary>
  protected static string _tempResourcePath;
  public static string TempResourcePath
  {
   get
   {
    return _tempResourcePath;
   }
  }

  /// <summary>
  /// If the entry assembly is null, this assembly's name is used instead. Example: a temp path of
  /// C:\Temp\ and an entry assembly named App give C:/Temp/App/ObjectBrowser_Resources.
  /// </summary>
  static ResourceManager()
  {
   // Set local path for working with URLs
   _tempResourcePath = (Path.GetTempPath() + (Assembly.GetEntryAssembly() ?? typeof(ResourceManager).Assembly).GetName().Name + Path.DirectorySeparatorChar + "ObjectBrowser_Resources").Replace("\\", "/");
  }

  public static void PrepareBrowserResources ()
  {
   if (!Directory.Exists (TempResourcePath))
   {
    Directory.CreateDirectory (TempResourcePath);
   }

   string path = TempResourcePath + Path.DirectorySeparatorChar;

   // common css

   ResourceManager.SaveResourceToFile ("MELMEREN.ObjectBrowser.Resources.default.css", path + "default.css");

   // Icons

   IClassBrowserIconService cbis = (IClassBrowserIconService) XServiceManager.Services[typeof(IClassBrowserIconService)];
   // Without a registered icon service, only default.css is written.
   if (cbis != null)
   {
    ImageList il = cbis.ImageList;

    for (int i = 0, n = il.Images.Count; i < n; i++)
    {
     // Only i.png is checked, so when it already exists i_2.png is not rewritten either.
     if (!File.Exists(path + i + ".png"))
     {
      Size origSize = il.ImageSize;
      // One bitmap the size of the image list serves both variants; each variant clears it first,
      // so the first background does not show through the second.
      Bitmap b = new Bitmap(origSize.Width, il.ImageSize.Height);
      Bitmap src = (Bitmap) il.Images[i];

      using (Graphics graph = Graphics.FromImage(b))
      {
       graph.Clear(Color.White);
       graph.DrawImageUnscaled(src, 0, 0);
      }
      b.Save(path + i + ".png");

      using (Graphics graph = Graphics.FromImage(b))
      {
       // The second variant, saved as i_2.png, is the same icon drawn over this fixed background
       // color instead of white.
       graph.Clear(Color.FromArgb(153, 204, 255));
       graph.DrawImageUnscaled(src, 0, 0);
      }
      b.Save(path + i + "_2.png");

      b.Dispose();
      src.Dispose();
     }
    }
   }
  }

  /// <summary>
  /// Builds an 8-bit indexed copy of the bitmap and saves it as GIF. Every palette entry equal to
  /// ARGB(1,1,1) becomes fully transparent and every other entry opaque. Pixel bytes are copied as
  /// palette indices, so the source must hold one byte per pixel, and its palette must fit the 256
  /// entries of the new bitmap.
  /// </summary>
  private static unsafe void SaveGif(Bitmap bitmap, string path)
  {
   Bitmap bitmapGIF = new Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
   System.Drawing.Imaging.ColorPalette palette = bitmapGIF.Palette;
   System.Drawing.Imaging.ColorPalette srcpalette = bitmap.Palette;
   int i=0;
   foreach(System.Drawing.Color c in srcpalette.Entries)
   {
    palette.Entries[i++] = System.Drawing.Color.FromArgb(c==System.Drawing.Color.FromArgb(1,1,1)? 0 : 255,c);
   }
   bitmapGIF.Palette = palette;

   System.Drawing.Imaging.BitmapData srcBitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmapGIF.PixelFormat);
   System.Drawing.Imaging.BitmapData gifBitmapData = bitmapGIF.LockBits(new System.Drawing.Rectangle(0, 0, bitmapGIF.Width, bitmapGIF.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmapGIF.PixelFormat);

   // Each row starts at Stride times y, because rows may be padded past Width bytes.
   for (int y = 0; y < bitmap.Height; ++y)
    for (int x = 0; x < bitmap.Width; ++x)
     ((byte*)gifBitmapData.Scan0.ToPointer())[gifBitmapData.Stride * y + x] = ((byte*)srcBitmapData.Scan0.ToPointer())[srcBitmapData.Stride * y + x];

   bitmap.UnlockBits(srcBitmapData);
   bitmapGIF.UnlockBits(gifBitmapData);

   bitmapGIF.Save(path, System.Drawing.Imaging.ImageFormat.Gif);
  }

  #region Embedded Resource Content

  /// <summary>
  /// Inlining is turned off so that GetCallingAssembly returns the real caller, not the method this
  /// call was inlined into.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public static XmlDocument GetEmbeddedXmlFile(string name)
  {
   return ResourceManager.GetEmbeddedXmlFile(Assembly.GetCallingAssembly(), name);
  }

  protected static XmlDocument GetEmbeddedXmlFile(Assembly assembly, string name)
  {
   Stream stream = assembly.GetManifestResourceStream(name);
   try
   {
    XmlDocument document = new XmlDocument();
    // A null resolver stops the document from fetching external DTDs or entities while it loads.
    document.XmlResolver = null;
    document.Load(stream);
    return document;
   }
   finally
   {
    stream.Close();
   }
  }

  /// <summary>
  /// Copies a whole manifest resource into a file. FileMode.Create overwrites any existing file,
  /// and a missing resource throws with the resource and assembly names in the message.
  /// </summary>
  public static void SaveResourceToFile(Assembly assembly, string resourceName, string filename)
  {
   Stream stream = assembly.GetManifestResourceStream(resourceName);
   try
   {
    if (stream == null)
    {
     throw new Exception("Can't load specified resource '" + resourceName + "' from '" + assembly.FullName + "'.");
    }

    byte[] buffer = new byte[stream.Length];
    stream.Read(buffer, 0, (int)stream.Length);

    FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);
    try
    {
     fs.Write(buffer, 0, (int)stream.Length);
    }
    finally
    {
     fs.Close();
    }
   }
   finally
   {
    if (stream != null)
    {
     stream.Close();
    }
   }
  }

  /// <summary>
  /// Inlining is off for the same GetCallingAssembly reason as GetEmbeddedXmlFile.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining)]
  public static void SaveResourceToFile(string resourceName, string filename)
  {
   ResourceManager.SaveResourceToFile(Assembly.GetCallingAssembly(), resourceName, filename);
  }
  #endregion
 }
}
