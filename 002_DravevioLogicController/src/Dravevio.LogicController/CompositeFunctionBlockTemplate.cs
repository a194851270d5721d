/*
 * Holds a composite function block template: its metadata, protected and imported flags, zipped
 * content bytes and an identifier. Only MetaInfo can change after construction, and each change
 * goes through the base class Set helper.
 */
using Dravevio.LogicController.Circuitry;

namespace Dravevio.LogicController
{
    public class CompositeFunctionBlockTemplate : NotificationObject, IElementTemplate
    {
        private MetaInformation _metaInfo;

        public CompositeFunctionBlockTemplate(MetaInformation metaInfo, bool isProtected, bool isImported, byte[] content, Id id = null)
        {
            _metaInfo = metaInfo;
            _isProtected = isProtected;
            _isImported = isImported;
            _content = content;
            // Creates a new Id when none is passed.
            Id = id ?? Id.New();
        }

        public bool IsProtected
        {
            get
            {
                return _isProtected;
            }
        }

        public bool IsImported
        {
            get
            {
                return _isImported;
            }
        }

        public Id Id { get; private set; }

        public MetaInformation MetaInfo
        {
            get
            {
                return _metaInfo;
            }
            set
            {
                // Goes through the base Set helper with the name "MetaInfo" instead of assigning
                // the field directly.
                Set(_metaInfo, value, info => _metaInfo = info, null, "MetaInfo");
            }
        }

        public override string ToString()
        {
            // Throws if MetaInfo is null.
            return MetaInfo.Title;
        }

        public byte[] ZippedContent
        {
            get
            {
                // Returns the same array given to the constructor, so a caller's changes to that
                // array show up here.
                return _content;
            }
        }
        private readonly bool _isProtected;
        private readonly bool _isImported;
        private readonly byte[] _content;
    }
}
