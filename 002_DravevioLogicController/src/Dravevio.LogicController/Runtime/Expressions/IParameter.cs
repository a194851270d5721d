/*
 * Untyped element parameter with a current value and a default value.
 */
namespace Dravevio.LogicController
{
    public interface IParameter
    {
        object DefaultValue { get; }
        object Value { get; set; }
    }
}
