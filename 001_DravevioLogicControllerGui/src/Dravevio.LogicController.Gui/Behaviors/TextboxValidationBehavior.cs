/*
 * Validates a bound TextBox as the user types, but writes the text back to its source only on
 * Enter or when focus is lost. Escape restores the text from the source. A commit runs validation
 * again and then either updates the source when there is no error or reloads the target from the
 * source. _lastValidatedText skips a commit when the text has not changed since the last one.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Dravevio.LogicController.Gui.Behaviors
{
    public class TextboxValidationBehavior : Behavior<TextBox>
    {
        private string _lastValidatedText;

        protected override void OnAttached()
        {
            // Validating on every change shows errors at once while the source keeps its old
            // value.
            AssociatedObject.TextChanged += (sender, args) => AssociatedObject.GetBindingExpression(TextBox.TextProperty).ValidateWithoutUpdate();

            // Executed when pressing Enter
            AssociatedObject.KeyDown += (sender, args) =>
                                            {
                                                switch (args.Key)
                                                {
                                                    case Key.Escape:
                                                        var bindingExpression = AssociatedObject.GetBindingExpression(TextBox.TextProperty);
                                                        // UpdateTarget reloads the text from the source,
                                                        // which discards the edit without committing it.
                                                        bindingExpression.UpdateTarget();
                                                        break;
                                                    case Key.Enter:
                                                        ValidateInput();
                                                        break;
                                                }
                                            };

            // Executed when element looses the focus
            AssociatedObject.LostKeyboardFocus += (sender, args) => ValidateInput();
            // Losing keyboard focus and losing logical focus both commit; the duplicate check in
            // ValidateInput usually makes the second call do nothing.
            AssociatedObject.LostFocus += (sender, args) => ValidateInput();
            base.OnAttached();
        }

        private void ValidateInput()
        {
            // Example: typing "12" and pressing Enter commits and stores "12", and the focus loss
            // that follows finds the same text and returns. After a failed validation, the stored
            // text is the value reloaded from the source, because Text is read after
            // UpdateBinding.
            if (AssociatedObject.Text == _lastValidatedText) return;

            UpdateBinding();
            _lastValidatedText = AssociatedObject.Text;
        }

        private void UpdateBinding()
        {
            BindingExpression bindingExpression = AssociatedObject.GetBindingExpression(TextBox.TextProperty);
            bindingExpression.ValidateWithoutUpdate();

            if (bindingExpression.ValidationError == null)
            {
                bindingExpression.UpdateSource();
            }
            else
            {
                bindingExpression.UpdateTarget();
            }
        }
    }
}
