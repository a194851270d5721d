/*
 * Persisted description of a connection point: id, visibility, inversion, value, data type as a
 * string, and an index.
 */
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Persistence
{
    public interface IElementConnectionPointInfoProvider
    {
        Id Id { get; }
        bool IsVisible { get; }
        bool IsInverted { get; }
        Value Value { get; }
        string DataType { get; }
        int Index { get; }
    }
}
