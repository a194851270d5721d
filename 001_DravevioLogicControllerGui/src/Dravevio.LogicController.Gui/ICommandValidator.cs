/*
 * Validate reports, through a ValidationResult, whether a command may proceed.
 */
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui
{
    public interface ICommandValidator
    {
        ValidationResult Validate();
    }
}
