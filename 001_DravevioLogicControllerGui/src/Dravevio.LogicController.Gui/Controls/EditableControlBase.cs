/*
 * Base for controls that show a text and switch to a template TextBox while IsInEditMode is true.
 * The box is bound to Text with an explicit update trigger, so typing never changes Text directly.
 * Enter or loss of focus validates the box and hands a changed text to OnCommit; Escape leaves
 * edit mode and restores the box from Text. Subclasses name the TextBox part, may add validation
 * rules and may override OnCommit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Dravevio.LogicController.Gui.Controls
{
    /// <summary>
    /// Shows a text that turns into a text box while IsInEditMode: Enter or leaving the box commits it, Escape cancels it
    /// </summary>
    public abstract class EditableControlBase : Control
    {
        /// <summary>
        /// Template part name of the editing TextBox, for subclasses to pass to the constructor.
        /// </summary>
        protected const string PartTabHeader = "PART_TabHeader";

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(EditableControlBase), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Two-way by default, so a bound view model can start and end editing; the callback
        /// prepares the box when editing starts.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
            "IsInEditMode", typeof(bool), typeof(EditableControlBase), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsInEditModeChanged));

        private readonly string _partName;
        private TextBox _textBox;

        protected EditableControlBase(string partName)
        {
            _partName = partName;
            // Every subclass uses the default style registered for EditableControlBase.
            DefaultStyleKey = typeof(EditableControlBase);
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Rules added to the box's binding; they are read once, when the template is applied.
        /// </summary>
        public virtual IEnumerable<ValidationRule> TextBoxValidationRules
        {
            get { return Enumerable.Empty<ValidationRule>(); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textBox = GetTemplateChild(_partName) as TextBox;
            if (_textBox != null)
            {
                // With the Explicit trigger, the text box never writes to Text; only OnCommit
                // changes the edited value.
                var binding = new Binding("Text") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.Explicit };
                TextBoxValidationRules.ToList().ForEach(binding.ValidationRules.Add);
                _textBox.SetBinding(TextBox.TextProperty, binding);
                _textBox.KeyDown += OnTextBoxKeyDown;
                // Leaving the box commits, as Enter does; Commit ignores the call when edit mode
                // has already ended.
                _textBox.LostKeyboardFocus += (sender, args) => Commit();
            }
        }

        /// <summary>
        /// Takes the edited text
        /// </summary>
        protected virtual void OnCommit(string text)
        {
            Text = text;
        }

        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (EditableControlBase)d;
            if ((bool)e.NewValue && control._textBox != null)
            {
                // Reloads the box from Text so that a previously canceled or rejected edit does
                // not show.
                control._textBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                // Focus and selection are queued on the dispatcher, after the edit mode change has
                // been processed.
                control.Dispatcher.BeginInvoke(new System.Action(() =>
                                                                 {
                                                                     control._textBox.Focus();
                                                                     control._textBox.SelectAll();
                                                                 }));
            }
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Enter)
            {
                Commit();
                args.Handled = true;
            }
            else if (args.Key == Key.Escape)
            {
                IsInEditMode = false;
                // Discards the typed text by reloading the box from Text.
                _textBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                args.Handled = true;
            }
        }

        private void Commit()
        {
            // Prevents a second commit, such as loss of focus after Enter has already ended edit
            // mode.
            if (!IsInEditMode)
            {
                return;
            }

            // Runs the validation rules on the typed text without writing it to Text.
            _textBox.GetBindingExpression(TextBox.TextProperty).ValidateWithoutUpdate();
            // On a validation error, edit mode stays on and nothing is committed.
            if (!Validation.GetHasError(_textBox))
            {
                IsInEditMode = false;
                // Unchanged text is not committed.
                if (_textBox.Text != Text)
                {
                    OnCommit(_textBox.Text);
                }
            }
        }
    }
}
