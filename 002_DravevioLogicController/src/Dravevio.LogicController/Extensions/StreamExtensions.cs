/*
 * Stream helpers that reset to the start, copy the contents for a diagnostic dump, or buffer a
 * non-seekable stream in memory.
 */
using System.IO;

namespace Dravevio.LogicController.Extensions
{
  public static class StreamExtensions
  {
    public static Stream Rewind(this Stream @this)
    {
      @this.Flush();
      @this.Position = 0;
      return @this;
    }

    /// <summary>
    /// When the static type is a subclass, this overload wins over the Stream one, so chained calls
    /// keep that type; a MemoryStream stays a MemoryStream.
    /// </summary>
    public static T Rewind<T>(this T @this) where T : Stream
    {
      @this.Flush();
      @this.Position = 0;
      return @this;
    }

    public static string Dump(this Stream @this)
    {
      if (@this.CanSeek)
      {
        // The saved position is restored after the full copy, so a dump does not disturb reading.
        var outer_position = @this.Position;
        var memoryStream = new MemoryStream();
        @this.Rewind().CopyTo(memoryStream);
        @this.Position = outer_position;
        return memoryStream.ToArray().Dump();
      }
      return "No stream dump, because stream cannot seek";
    }

    public static Stream AsSeekable(this Stream @this)
    {
      if (@this.CanSeek)
        return @this;
      var memoryStream = new MemoryStream();
      // Copies only from the current position onward, then closes the source. The returned memory
      // stream starts at 0 and replaces the original.
      @this.CopyTo(memoryStream);
      @this.Close();
      return memoryStream.Rewind();
    }
  }
}
