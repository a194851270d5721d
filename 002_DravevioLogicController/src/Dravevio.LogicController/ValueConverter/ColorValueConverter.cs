/*
 * Converts between a three-byte KNX color value and a Color built from a 32-bit unsigned integer.
 */
using System;
using System.Linq;
using Dravevio.LogicController.Extensions;

namespace Dravevio.LogicController.ValueConverter
{
  public class ColorValueConverter : IKnxValueConverter
  {
    public Value FromKnx(byte[] knxValueBytes)
    {
      var bytes = knxValueBytes.ToArray();

      // Needs at least three input bytes and ignores any beyond the third; the leading zero fills
      // out the four bytes ToUInt32 reads.
      var rgbBytes = new byte[] {0, bytes[0], bytes[1], bytes[2]};

      var rgb = rgbBytes.ToBigEndian();

      var color = BitConverter.ToUInt32(rgb, 0);

      return Value.Create(new Color(color), Datatype.Color);
    }

    public byte[] ToKnx(Value value)
    {
      return ToBytes(value.As<Color>());
    }

    public byte[] ToBytes(Color color)
    {
      var bytes = BitConverter.GetBytes(Convert.ToUInt32(color.AsUint())).ToBigEndian();
      // Drops the first of the four bytes and keeps the other three, mirroring the zero padding
      // added in FromKnx.
      return new[] {bytes[1], bytes[2], bytes[3]};
    }
  }
}
