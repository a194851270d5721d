/*
 * Shows a text box over an element control so its name can be edited in place. The constructor
 * builds the box from the data context's Name and makes it the adorner's single visual child. Once
 * loaded, the box takes focus with all text selected. Enter or losing focus passes the text to the
 * callback and removes the adorner from its layer, while Escape removes it without calling back.
 * Measuring and arranging both go through that one child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.LogicController.Properties;
using Dravevio.LogicController.Gui.Elements;

namespace Dravevio.LogicController.Gui.Controls
{
    public class InplaceAdorner : Adorner
    {
        private readonly ElementControl _elementControl;
        private readonly double _top;
        private readonly System.Action<string> _onNameChanged;
        private readonly VisualCollection _visualChildren;
        private ControlEventGuard _events;
        /// <summary>
        /// Set only by Escape and never reset, so every later close, such as the focus loss after
        /// removal, also skips the callback.
        /// </summary>
        private bool _cancelled;

        public InplaceAdorner([NotNull] ElementControl adornedElement, double top, System.Action<string> onNameChanged)
            : base(adornedElement)
        {
            _elementControl = adornedElement;
            _top = top;
            _onNameChanged = onNameChanged;
            _visualChildren = new VisualCollection(this);

            var content = CreateTextBox();

            _visualChildren.Add(content);
        }

        private Visual CreateTextBox()
        {
            // The text is read by casting DataContext to IVisualRuntimeElement, which throws for
            // any other data context type. MaxWidth 150 with wrapping lets long names grow
            // downward instead of sideways.
            var textBox = new TextBox
            {
                Text = ((IVisualRuntimeElement) _elementControl.DataContext).Name,
                MaxWidth = 150,
                TextWrapping = TextWrapping.WrapWithOverflow,
                AcceptsReturn = false,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Visibility = Visibility.Visible,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, _top, 0, 0)
            };

            _events = new ControlEventGuard(textBox)
                .WithLoaded(TextBoxLoaded, true)
                .WithLostFocus(TextBoxLostFocus, true)
                .WithKeyDown(TextBoxKeyDown, true)
                .Run();

            return textBox;
        }

        private void TextBoxKeyDown(KeyEventArgs args)
        {
            // Escape marks the edit as cancelled before closing so UpdateAndClose skips the
            // callback; keys other than Escape and Enter are ignored here.
            if (args.Key == Key.Escape)
            {
                _cancelled = true;
                UpdateAndClose();
            }
            else if (args.Key == Key.Enter)
            {
                UpdateAndClose();
            }
        }

        private void UpdateAndClose()
        {
            if (!_cancelled)
            {
                _onNameChanged(Box.Text);
            }

            // GetAdornerLayer returns null when the element has no adorner layer above it; then
            // nothing is removed.
            AdornerLayer.GetAdornerLayer(_elementControl)?.Remove(this);
        }

        private void TextBoxLostFocus()
        {
            UpdateAndClose();
        }

        private void TextBoxLoaded()
        {
            // Focus is taken on load so typing goes straight into the box, and the selection makes
            // the first keystroke replace the old name.
            Box.Focus();
            Box.SelectAll();
        }

        private TextBox Box
        {
            // Index 0 is the text box added in the constructor, the only child.
            get { return (TextBox) GetVisualChild(0); }
        }

        protected override int VisualChildrenCount
        {
            get { return _visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _visualChildren[index];
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Box.Measure(constraint);
            return Box.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Insets the box by ConnectionPointInfo.PointWidth on both sides and 3 from the top;
            // for an element 100 wide with a point width of 8, the box sits at x 8 with width 84.
            Box.Arrange(new Rect(new Point(ConnectionPointInfo.PointWidth, 3), new Size(_elementControl.ActualWidth - 2 * ConnectionPointInfo.PointWidth, finalSize.Height)));
            return Box.DesiredSize;
        }
    }
}
