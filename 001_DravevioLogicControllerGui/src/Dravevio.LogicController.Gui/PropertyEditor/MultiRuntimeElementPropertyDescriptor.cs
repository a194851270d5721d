/*
 * Presents a single Remark for a multi-selection of runtime elements held in a
 * SelectionRuntimeObject. The constructor redirects each selected element and also subscribes to
 * each element's Remark change, so the shared Remark is raised again whenever any element changes
 * it. Dispose ends those redirections.
 */
using System;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class MultiRuntimeElementPropertyDescriptor : PropertyGridNotificationObject, IDisposable
    {
        private readonly SelectionRuntimeObject _element;

        public MultiRuntimeElementPropertyDescriptor(SelectionRuntimeObject element)
        {
            _element = element;
            _element.Elements.Foreach(Redirect);
            _element.Elements.Foreach(e => Redirect(e, _ => OnPropertyChanged(() => Remark), "Remark"));
        }

        [CommonPropertiesCategory]
        [LocalizableDisplayName("PropertyEditorText.RemarkDisplayName")]
        [LocalizableDescription("PropertyEditorText.RemarkDescription")]
        [PropertyOrder(2)]
        public string Remark
        {
            get { return _element.Remark; }
            set
            {
                // Writes straight to the selection object without any command creator, unlike the
                // single-element wrappers.
                _element.Remark = value;
            }
        }

        public void Dispose()
        {
            RedirectionEndsNow();
        }
    }
}
