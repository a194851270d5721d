/*
 * File helpers that tolerate a missing file or folder: reading returns null for a missing file,
 * deleting skips it, and writing creates the folder.
 */
namespace Dravevio.LogicController.Gui.Extensions
{
  using System.IO;

  public static class FileInfoExtensions
  {
    public static Stream ForRead( this FileInfo @this )
    {
      return @this.Exists ? @this.OpenRead() : null;
    }

    public static void SmartDelete( this FileInfo @this )
    {
      if ( @this.Exists ) @this.Delete();
    }

    public static Stream SmartOpenWrite( this FileInfo @this )
    {
      if ( !@this.Directory.Exists ) @this.Directory.Create();

      // FileMode.Create truncates an existing file, so its earlier content is lost.
      return new FileStream( @this.FullName, FileMode.Create, FileAccess.Write );
    }
  }
}
