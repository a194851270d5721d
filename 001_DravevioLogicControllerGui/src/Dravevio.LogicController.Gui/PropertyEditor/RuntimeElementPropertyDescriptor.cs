/*
 * Wraps a visual runtime element for a property grid and exposes its name and remark as editable
 * properties. Setters do not assign the element directly; each goes through Set and then
 * ChangeProperty.Do with the context's command creator. The constructor's Redirect call is paired
 * with RedirectionEndsNow in Dispose.
 */
using System;
using System.ComponentModel;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
using Dravevio.LogicController.Gui.PropertyEditor.Editors;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    public class RuntimeElementPropertyDescriptor : NotificationObject, IDisposable
    {
        private readonly IVisualRuntimeElement _element;
        private readonly IPropertyGridContext _context;

        public RuntimeElementPropertyDescriptor(IVisualRuntimeElement element, IPropertyGridContext context)
        {
            _element = element;
            _context = context;
            Redirect(element);
        }

		#region Object

        [PropertyOrder(1)]
		[CommonPropertiesCategory]
		[LocalizableDescription("PropertyEditorText.NameDescription")]
		[Editor(typeof(TextboxEditor), typeof(TextboxEditor))]
		[LocalizableDisplayName("PropertyEditorText.NameDisplayName")]

		public string Name
		{
			get { return _element.Name; }
			// Set gets the current value, the new value and a callback. The callback passes the
			// command creator, the old value, the new value, Set itself and a lambda that writes
			// the element's Name to ChangeProperty.Do.
			set { Set(Name, value, val => ChangeProperty.Do(_context.CommandCreator, Name, val, Set, name => _element.Name = name)); }
		}

		#endregion


		#region VisualElement

			[LocalizableDescription("PropertyEditorText.RemarkDescription")]
			[LocalizableDisplayName("PropertyEditorText.RemarkDisplayName")]
			[PropertyOrder(2)]
			[CommonPropertiesCategory]
			public string Remark
			{
				get { return  _element.Remark; }
				// Follows the same route as Name, but the final lambda writes the element's
				// Remark.
				set { Set(Remark, value, val => ChangeProperty.Do(_context.CommandCreator, Remark, val, Set, remark => _element.Remark = remark)); }
			}
			

        #endregion

       

        public void Dispose()
        {
            RedirectionEndsNow();
        }
    }
}
