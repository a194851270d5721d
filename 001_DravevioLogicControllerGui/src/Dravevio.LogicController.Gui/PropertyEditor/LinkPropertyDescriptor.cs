/*
 * Exposes the Name and Remark of an IVisualLink to the property grid, with attributes supplying
 * the category, localized labels, a textbox editor and the display order. Each setter routes the
 * new value through ChangeProperty.Do with the context's command creator and writes to the link
 * only in the final lambda. Redirect in the constructor is paired with RedirectionEndsNow in
 * Dispose.
 */
using System;
using Dravevio.LogicController.Gui.Attributes;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class LinkPropertyDescriptor : NotificationObject, IDisposable
    {
        private readonly IVisualLink _link;
        private readonly IPropertyGridContext _context;

        public LinkPropertyDescriptor(IVisualLink link, IPropertyGridContext context)
        {
            _link = link;
            _context = context;
            // Runs after both fields are set; RedirectionEndsNow in Dispose is its counterpart.
            Redirect(link);
        }

        /// <summary>
        /// PropertyOrder 1 places Name before Remark, which has order 2, within the common
        /// category.
        /// </summary>
        [CommonPropertiesCategory]
        [LocalizableDisplayName("PropertyEditorText.NameDisplayName")]
        [LocalizableDescription("PropertyEditorText.NameDescription")]
        [Editor(typeof(Editors.TextboxEditor), typeof(Editors.TextboxEditor))]
        [PropertyOrder(1)]
        public string Name
        {
            get { return _link.Name; }
            set
            {
                Set(Name, value, v => ChangeProperty.Do(_context.CommandCreator, Name, v, Set, name => _link.Name = name));
            }
        }

        [CommonPropertiesCategory]
        [LocalizableDisplayName("PropertyEditorText.RemarkDisplayName")]
        [LocalizableDescription("PropertyEditorText.RemarkDescription")]
        [Editor(typeof(Editors.TextboxEditor), typeof(Editors.TextboxEditor))]
        [PropertyOrder(2)]
        public string Remark
        {
            get { return _link.Remark; }
            set
            {
                Set(Remark, value, v => ChangeProperty.Do(_context.CommandCreator, Remark, v, Set, remark => _link.Remark = remark));
            }
        }


        public override string ToString()
        {
            // Gives the link's current name as its text form.
            return Name;
        }

        public void Dispose()
        {
            RedirectionEndsNow();
        }
    }
}
