/*
 * Exposes a hash as a byte array.
 */
namespace Dravevio.LogicController
{
    public interface IHashStream
    {
        byte[] Hash { get; }
    }
}
