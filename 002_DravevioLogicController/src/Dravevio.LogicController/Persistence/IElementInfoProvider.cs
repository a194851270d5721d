/*
 * Persisted description used to rebuild an element: type name, ids, name, an optional com object
 * number, optional read and subtype settings, data type, marker ids, connection points, parameters
 * and template id mappings.
 */
using System.Collections.Generic;
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController.Persistence
{
    public interface IElementInfoProvider
    {
        string TypeName { get; }
        Id Id { get; }
        Id TemplateId { get; }
        string Name { get; }
        uint? ComObjectNumber { get; }
        bool? ReadGroupAddress { get;}
        uint? SubtypeNumber { get; }
        Datatype DataType { get; }
        IEnumerable<Id> MarkerIds { get; }

        IEnumerable<IElementConnectionPointInfoProvider> Ins { get; }
        IEnumerable<IElementConnectionPointInfoProvider> Outs { get; }
        IEnumerable<IElementParameterInfoProvider> Parameters { get; }
        Dictionary<Id, Id> TemplateIdMappings { get; }
    }
}
