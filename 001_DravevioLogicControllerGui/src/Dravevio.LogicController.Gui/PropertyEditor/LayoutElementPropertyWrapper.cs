/*
 * Adapts an IVisualLayoutElement for a property grid by reading width, height, remark, text and
 * rotation from the wrapped element. Each setter for these passes the current value, the new value
 * and a callback to the inherited Set. That callback sends the change through ChangeProperty.Do
 * with the context's command creator, and only the final lambda writes to the element. Id,
 * IsSelected, IsCut, IsEditMode and Position are plain auto-properties held on the wrapper itself
 * and are not forwarded to the element. The context is needed from construction on because every
 * forwarding setter reads its CommandCreator.
 */
using System;
using System.Windows;
using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Gui.Commands;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Properties;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Dravevio.LogicController.Gui.PropertyEditor
{
    /// <summary>
    /// Wrapper for properties of a layout element in the first layer. This class is used
    /// as the selected object and used within the property grid.
    /// The class enables to notify a change when changing a property
    /// 
    /// Common layout attributes:
    /// Height, Width, RotationAngle
    /// </summary>
    public class LayoutElementPropertyWrapper : NotificationObject, IVisualLayoutElement
    {
        #region PrivateMembers
        /// <summary>
        /// The element whose values are shown and changed; it is readonly and fixed for the
        /// wrapper's lifetime.
        /// </summary>
        private readonly IVisualLayoutElement _element;
        /// <summary>
        /// Supplies the command creator that each forwarding setter reads, so a null context fails
        /// on the first such set.
        /// </summary>
        private readonly IPropertyGridContext _context;
        #endregion


        public LayoutElementPropertyWrapper(IVisualLayoutElement element, IPropertyGridContext context)
        {
            _element = element;
            _context = context;
        }

        public IVisualLayoutElement Element
        {
            get { return _element; }
        }

        #region VisualLayoutElement Members

        public Id Id { get; set; }

        public string Name
        {
            get
            {
                return default(string);
            }
            set
            {
            }
        }

        public bool IsSelected { get; set; }

        public bool IsCut { get; set; }

        public bool IsEditMode { get; set; }

        public Point Position { get; set; }

        public int ZIndex
        {
            get { return default(int); }
        }

        public System.Windows.Media.ImageSource Image
        {
            get { return default(System.Windows.Media.ImageSource); }
        }

        #endregion

        #region VisualElement Members

        public double Width
        {
            // Casts to int, truncating toward zero, so an element width of 120.8 reads as 120; the
            // setter below compares the new value against this truncated value.
            get { return (int)_element.Width; }
            set
            {
                // Set itself is handed to ChangeProperty.Do next to the element writer, so the
                // element is updated through that call rather than directly here.
                Set(Width, value, v => ChangeProperty.Do(_context.CommandCreator, Width, v, Set, width => _element.Width = width));
            }
        }

        public double Height
        {
            // Truncated like Width, so a height of 45.5 reads as 45.
            get { return (int)_element.Height; }
            set
            {
                Set(Height, value, v => ChangeProperty.Do(_context.CommandCreator, Height, v, Set, height => _element.Height = height));
            }
        }

        public Worksheet Worksheet
        {
            get { return default(Worksheet); }
            set
            {
            }
        }

        public double MinWidth
        {
            get { return _element.MinWidth; }
        }

        public double MinHeight
        {
            get { return _element.MinHeight; }
        }

        public MetaInformation MetaInfo
        {
            get { return default(MetaInformation); }
        }

        public string Remark
        {
            get { return _element.Remark; }
            set
            {
                Set(Remark, value, v => ChangeProperty.Do(_context.CommandCreator, Remark, v, Set, remark => _element.Remark = remark));
            }
        }

        public IVisualElement Clone(Func<string> nameProvider)
        {
            return default(IVisualElement);
        }

        public System.Collections.Generic.IEnumerable<IVisualParameter> ConfigurableParameters
        {
            get { return default(System.Collections.Generic.IEnumerable<IVisualParameter>); }
        }

        #endregion

        #region VisualTextBlock

        public string Text
        {
            get { return _element.Text; }
            set
            {
                Set(Text, value, v => ChangeProperty.Do(_context.CommandCreator, Text, v, Set, text => _element.Text = text));
            }
        }

        #endregion

        #region VisualRotatableElement

        public double RotationAngle
        {
            // Read straight from the element without the int truncation that Width and Height
            // apply.
            get { return _element.RotationAngle; }
            set
            {
                Set(RotationAngle, value, v => ChangeProperty.Do(_context.CommandCreator, RotationAngle, v, Set, angle => _element.RotationAngle = angle));
            }
        }
        #endregion
    }
}
