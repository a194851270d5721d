/*
 * An immutable pass/fail outcome of a command validation; Succeeded returns a new successful
 * instance on each access.
 */
namespace Dravevio.LogicController.Gui.UndoRedo
{
    public class ValidationResult

    {
        private readonly bool _success;

        public ValidationResult(bool success)
    {
        _success = success;
    }

        public static ValidationResult Succeeded { get
        {
            return new ValidationResult(true);
        }
        }

        public bool Success
        {
            get { return _success; }
        }
    }
}
