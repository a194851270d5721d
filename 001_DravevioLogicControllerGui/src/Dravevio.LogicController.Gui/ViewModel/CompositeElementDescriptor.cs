/*
 * Wraps a block's MetaInformation in a property that uses the notifying Set helper, so the UI can
 * bind to the descriptor.
 */
namespace Dravevio.LogicController.Gui.ViewModel
{
    public class CompositeElementDescriptor : NotificationObject
    {
        private MetaInformation _metaInformation;

        public CompositeElementDescriptor(MetaInformation metaInformation)
        {
            MetaInformation = metaInformation;
        }

        public MetaInformation MetaInformation
        {
            get { return _metaInformation; }
            set { Set(_metaInformation, value, metaInf => _metaInformation = metaInf); }
        }
    }
}
