/*
 * Element template with an Id, metadata, content bytes, and protected and imported flags.
 */
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController
{
    public interface IElementTemplate
    {
        Id Id { get; }

        MetaInformation MetaInfo { get; set; }

        byte[] ZippedContent { get;}

        bool IsProtected { get; }

        bool IsImported { get; }
    }
}
