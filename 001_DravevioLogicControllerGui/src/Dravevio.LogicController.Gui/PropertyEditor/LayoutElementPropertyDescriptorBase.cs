/*
 * Base for property grid views of a visual layout element. Text, Remark, RotationAngle and Width
 * read and write straight through to the element. Their attributes give the grid a category,
 * order, localized name and description, and for Text and Remark an editor. The constructor passes
 * the element to Redirect and Dispose ends that through RedirectionEndsNow. Element and Context
 * let subclasses reach the element and the grid context.
 */
namespace Dravevio.LogicController.Gui.PropertyEditor
{
    using System;
    using System.ComponentModel;

    using Dravevio.LogicController.Gui.Elements;
    using Dravevio.LogicController.Gui.PropertyEditor.Attributes;
    using Dravevio.LogicController.Gui.PropertyEditor.Editors;

    public abstract class LayoutElementPropertyDescriptorBase : NotificationObject, IDisposable
    {
        private readonly IVisualLayoutElement _element;

        private readonly IPropertyGridContext _context;

        /// <summary>
        /// Gets the element associated with the current property editor instance.
        /// </summary>
        protected IVisualLayoutElement Element
        {
            get
            {
                return _element;
            }
        }

        /// <summary>
        /// Gets the <see cref="IPropertyGridContext"/> associated with the current <see cref="LayoutElementPropertyDescriptorBase"/>.
        /// </summary>
        protected IPropertyGridContext Context
        {
            get
            {
                return _context;
            }
        }

        /// <summary>
        /// Both fields are assigned before Redirect runs, so anything reached from Redirect already
        /// sees Element and Context.
        /// </summary>
        protected LayoutElementPropertyDescriptorBase(IVisualLayoutElement element, IPropertyGridContext context)
        {
            _element = element;
            _context = context;

            Redirect(element);
        }

        /// <summary>
        /// Text is virtual so subclasses can change how it is read or written. It uses the
        /// multiline editor, while Remark uses the single-line TextboxEditor.
        /// </summary>
        [CommonPropertiesCategory]
        [System.ComponentModel.Editor(typeof(Editors.MultilineTextboxEditor), typeof(Editors.MultilineTextboxEditor))]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(1)]
        [LocalizableDisplayName("PropertyEditorText.TextDisplayName")]
        [LocalizableDescription("PropertyEditorText.TextDescription")]
        public virtual string Text
        {
            get
            {
                return _element.Text;
            }

            set
            {
                _element.Text = value;
            }
        }

        [CommonPropertiesCategory]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(2)]
        [System.ComponentModel.Editor(typeof(Editors.TextboxEditor), typeof(Editors.TextboxEditor))]
        [LocalizableDisplayName("PropertyEditorText.RemarkDisplayName")]
        [LocalizableDescription("PropertyEditorText.RemarkDescription")]
        public string Remark
        {
            get
            {
                return _element.Remark;
            }

            set
            {
                _element.Remark = value;
            }
        }

        [LocalizableDescription("PropertyEditorText.RotationAngleDescription")]
        [LocalizableDisplayName("PropertyEditorText.RotationAngleDisplayName")]
        [CommonPropertiesCategory]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(3)]
        public double RotationAngle
        {
            get
            {
                return _element.RotationAngle;
            }

            set
            {
                _element.RotationAngle = value;
            }
        }
        
        [CommonPropertiesCategory]
        [LocalizableDisplayName("PropertyEditorText.WidthDisplayName")]
        [Xceed.Wpf.Toolkit.PropertyGrid.Attributes.PropertyOrder(10)]
        [LocalizableDescription("PropertyEditorText.WidthDescription")]
        public int Width
        {
            get
            {
                // The cast truncates toward zero, e.g. a width of 120.8 reads as 120.
                return (int)_element.Width;
            }

            set
            {
                // Values below MinWidth are raised to it. With MinWidth 40, setting 10 stores 40
                // and setting 60 stores 60.0.
                _element.Width = value < _element.MinWidth ? _element.MinWidth : (double)value;
            }
        }

        /// <summary>
        /// Call <see cref="Dispose"/> on this instance to stop any pending PropertyChange notifications usign the <see cref="NotificationObject.RedirectionEndsNow"/> method.
        /// </summary>
        public void Dispose()
        {
            RedirectionEndsNow();
        }
    }
}
