/*
 * Exposes an out-marker element's links to in-markers in the property grid. LinkedTo hands the
 * grid the element's own collection. CommitChanges applies an edited selection by linking added
 * markers and unlinking removed ones through the base class. CheckMarker limits which markers are
 * candidates. The Redirect call in the constructor is paired with RedirectionEndsNow in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
using Dravevio.LogicController.Gui.PropertyEditor.Editors;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class OutMarkerElementPropertyDescriptor : MarkerPropertyDescriptorBase, IDisposable
    {
        private readonly OutMarkerElement _element;

        public OutMarkerElementPropertyDescriptor(OutMarkerElement element, IPropertyGridContext context, IMarkerHistory markerHistory, IDatatypeQueryProvider datatypeProvider)
            : base(element, context, markerHistory, datatypeProvider)
        {
            _element = element;
            Redirect(element);
        }

        [CommonPropertiesCategory]
        [LocalizableDisplayName("PropertyEditorText.LinkedTo")]
        [LocalizableDescription("PropertyEditorText.LinkedToOutDescription")]
        [Editor(typeof(OutMarkerConnectionEditor), typeof(OutMarkerConnectionEditor))]
        [PropertyOrder(2)]
        public System.Collections.ObjectModel.ObservableCollection<InMarkerElement> LinkedTo
        {
            get
            {
                // The cast returns the element's live collection rather than a copy, so link
                // changes made elsewhere show in the grid.
                return (System.Collections.ObjectModel.ObservableCollection<InMarkerElement>)_element.InMarkerElements;
            }
            set
            {

            }
        }

        internal ICommand CommitChanges
        {
            get
            {
                return new RelayCommand((arg) =>
                {
                    var items= ((System.Collections.IList)arg).Cast<IVisualMarker>().ToList();
                    // With current links A and B and selection B and C, C is linked, A is unlinked
                    // and B is left untouched.
                    var oldItems = _element.InMarkerElements.Except(items).ToList();
                    var newItems = items.Except(_element.InMarkerElements).ToList();

                    newItems.Foreach(m => LinkMarker(m, _element));
                    oldItems.Foreach(m => UnlinkMarker(m, _element));
                }, null);
            }
        }

        protected override bool CheckMarker(IVisualMarker marker)
        {
            // Accepts only in-markers that are unlinked or already linked to this element, so
            // markers owned by another out-marker are excluded.
            return marker is InMarkerElement && (((InMarkerElement)marker).OutMarkerElement == null || ((InMarkerElement)marker).OutMarkerElement == _element);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Ends the redirection before the base is disposed, the reverse of the constructor's
            // order.
            RedirectionEndsNow();
            base.Dispose();
        }

        #endregion
    }
}
