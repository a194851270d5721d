/*
 * Persisted link: its id, the source and target element ids, and their connection point indices.
 */
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Persistence
{
    public interface ILinkInfoProvider
    {
        Id Id { get; }
        Id FromElement { get; }
        Id ToElement { get; }

        int FromIndex { get; }
        int ToIndex { get; }
    }
}
