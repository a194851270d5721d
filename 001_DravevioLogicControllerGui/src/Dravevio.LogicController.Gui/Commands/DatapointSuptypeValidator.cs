/*
 * Checks that a link joins matching datapoint subtypes. Only when the in point's element is an
 * OutElement and the out point's element is an InElement are both runtimes cast to
 * IExternalElement, and then their ComObject subtypes are compared. Every other pairing passes.
 */
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class DatapointSuptypeValidator : ICommandValidator
    {
        private readonly IVisualInPoint _in;
        private readonly IVisualOutPoint _out;

        public DatapointSuptypeValidator(IVisualInPoint @in, IVisualOutPoint @out)
        {
            _in = @in;
            _out = @out;
        }

        public ValidationResult Validate()
        {
            var validDps = _in.Element is OutElement && _out.Element is InElement;
            if (validDps)
            {
                 return new ValidationResult(
                    ((IExternalElement) _in.Element.Runtime).ComObject.DatapointSubtype ==
                    ((IExternalElement) _out.Element.Runtime).ComObject.DatapointSubtype);
            }
             return new ValidationResult(true);
        }
    }
}
