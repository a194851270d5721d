/*
 * Complete persisted runtime content: an optional version, descriptions of elements, templates and
 * links, and a hash as bytes.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Persistence
{
    public interface IRuntimeInfoProvider
    {
        uint? Version { get; }
        IEnumerable<IElementInfoProvider> Elements { get; }
        IEnumerable<IElementTemplate> Templates { get; }
        IEnumerable<ILinkInfoProvider> Links { get; }
        byte[] Hash { get; }
    }
}
