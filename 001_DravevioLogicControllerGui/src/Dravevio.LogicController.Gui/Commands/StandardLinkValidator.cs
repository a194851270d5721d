/*
 * Decides whether a link may be drawn between two connection points by running an ordered list of
 * checks and returning the first failure. The checks are built once in the constructor as
 * delegates, so each call to Validate runs them again against the points' current state. The
 * checks are: the two points must be one in point and one out point, the in point must not already
 * be linked, and the data types must conform. The data type check is delegated to
 * DataTypeConformanceValidator.
 */
using System;
using System.Collections.Generic;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class StandardLinkValidator : ICommandValidator
    {
        private readonly IVisualConnectionPoint _one;
        private readonly IVisualConnectionPoint _other;
        private readonly IDatatypeQueryProvider _datatypeProvider;
        private List<Func<ValidationResult>> _chain;

        public StandardLinkValidator(IVisualConnectionPoint one, IVisualConnectionPoint other, IDatatypeQueryProvider datatypeProvider)
        {
            _one = one;
            _other = other;
            _datatypeProvider = datatypeProvider;
            BuildChain();
        }

        /// <summary>
        /// In and Out can be cast correctly only when one point is an in point and the other an out
        /// point. Only the first check in the chain establishes that, so the later checks rely on
        /// running after it.
        /// </summary>
        private IVisualInPoint In { get { return (IVisualInPoint)(_one is IVisualInPoint ? _one : _other); } }
        private IVisualOutPoint Out { get { return (IVisualOutPoint)(_one is IVisualOutPoint ? _one : _other); } }

        private ValidationResult Success { get { return new ValidationResult(true); } }
        private LinkValidationResult Fail(LinkValidationResult.Reasons reason) => new LinkValidationResult(reason, null);

        private void BuildChain()
        {
            // The order matters: the in/out pairing check guards the casts, and only in points are
            // limited to a single link here. The DataTypeConformanceValidator is built with the in
            // point as _one, which decides the direction of its assignability checks.
            _chain = new List<Func<ValidationResult>>()
                         {
                             () =>
                             _one is IVisualInPoint && _other is IVisualInPoint ||
                             _one is IVisualOutPoint && _other is IVisualOutPoint
                                 ? Fail(LinkValidationResult.Reasons.OnlyInAndOutCanBeLinked)
                                 : Success,
                             () => In.IsLinked ? Fail(LinkValidationResult.Reasons.AlreadyLinked) : Success,
                             () => new DataTypeConformanceValidator(_datatypeProvider, In, Out).Validate(),
                         };
        }

        public ValidationResult Validate()
        {
            // Checks stop at the first failure, so later checks never run after a failing one.
            foreach (var check in _chain)
            {
                var result = check();
                if (!result.Success)
                {
                    return result;
                }
            }

            return new ValidationResult(true);
        }
    }
}
