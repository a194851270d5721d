/*
 * Returns the KNX value converter for a given Datatype.
 */
namespace Dravevio.LogicController.ValueConverter
{
    public interface IKnxValueConverterFactory
    {
        IKnxValueConverter GetFor(Datatype type);
    }
}
