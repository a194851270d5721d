/*
 * Converts between KNX byte payloads and Value in both directions.
 */
namespace Dravevio.LogicController.ValueConverter
{
    public interface IKnxValueConverter
    {
        Value FromKnx(byte[] knxValueBytes);
        byte[] ToKnx(Value value);
    }
}
