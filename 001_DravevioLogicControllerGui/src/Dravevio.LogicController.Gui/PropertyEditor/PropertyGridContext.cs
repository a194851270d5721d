/*
 * Holds what the property editors share: a command creator and datatype provider set after
 * construction, a value proxy creator made once for this context, and a layout getter that calls
 * the given delegate anew on each use.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;

    using Dravevio.LogicController.Gui.Elements;

    public class PropertyGridContext : IPropertyGridContext
    {
        private readonly Func<Layout> _getLayout;

        public PropertyGridContext(Func<Layout> getLayout)
        {
            _getLayout = getLayout;
            ValueProxyCreator = new ValueProxyCreator(this);
        }

        public ICommandCreator CommandCreator { get; set; }

        public IDatatypeQueryProvider DatatypeQueryProvider { get; set; }

        public IValueProxyCreator ValueProxyCreator { get; private set; }

        public Layout GetLayout()
        {
            return _getLayout();
        }
    }
}
