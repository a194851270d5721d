/*
 * Decides whether two connection points may be linked based on their data types, and returns a
 * failed result with a reason and hint text for the first rule that is broken. Validate reads the
 * current type info of both points from the datatype provider. It then checks, in order: each
 * point's allowed types, the type restrictions of points along each side's adapted-type chain, and
 * finally type and subtype assignability. The first value passed to Validate's assignability
 * checks comes from the point stored as _one, so the argument order decides the direction of those
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Gui.UndoRedo;

namespace Dravevio.LogicController.Gui.Commands
{
    public class DataTypeConformanceValidator : ICommandValidator
    {
        private readonly IVisualConnectionPoint _one;
        private readonly IVisualConnectionPoint _other;
        private readonly IDatatypeQueryProvider _datatypeProvider;

        /// <summary>
        /// In StandardLinkValidator, one is the in point and other is the out point, so first is
        /// the in point's type info and second is the out point's.
        /// </summary>
        public DataTypeConformanceValidator(IDatatypeQueryProvider datatypeProvider, IVisualConnectionPoint one, IVisualConnectionPoint other)
        {
            _one = one;
            _other = other;
            _datatypeProvider = datatypeProvider;
        }

        /// <summary>
        /// Builds the user-facing hint by putting the quoted, comma-separated names of the given
        /// types into the AllowedDatatypeRestrictions text.
        /// </summary>
        private string RestrictedTypesHint(IEnumerable<Datatype> allowedTypes) =>
            string.Format(ErrorText.AllowedDatatypeRestrictions,
                          string.Join(", ", allowedTypes.QuotedNames(_datatypeProvider)));

        /// <summary>
        /// Builds the hint for a point further along a chain: the point's name, the name of its
        /// owning element looked up in the repository by ElementId, the type that would break it,
        /// and that point's own allowed-type list.
        /// </summary>
        private string BrokenPointRestrictedTypesHint(IVisualConnectionPoint point, DataTypeInfo brakingRestirction) =>
            string.Format(ErrorText.AllowedDatatypeRestrictionsWillBeBroken,
                               point.Name, 
                               _datatypeProvider.Repository.Lookup<IVisualElement>(point.ElementId).Name,
                               brakingRestirction,
                               RestrictedTypesHint(point.AllowedDatatypes));

        /// <summary>
        /// Picks whose allowed types the hint lists. A point with more than one allowed type wins,
        /// _one first, even when it is not the point that failed. Example: if _one allows three
        /// types, _other allows one, and _other rejects the type, the hint still lists _one's three
        /// types. If neither point has more than one allowed type, the failing point is used.
        /// </summary>
        private IVisualConnectionPoint GetTypeRestrictedConnectionPoint(IVisualConnectionPoint fromThis)
        {
            if (_one.AllowedDatatypes.Count() > 1)
                return _one;

            if (_other.AllowedDatatypes.Count() > 1)
                return _other;

            return fromThis;
        }

        public ValidationResult Validate()
        {
            var first = _datatypeProvider.GetFor(_one);
            var second = _datatypeProvider.GetFor(_other);

            // Each point must accept the type currently held by the opposite point; _one is
            // checked before _other.
            if (!_one.CanBeLinkedWithDatatype(second.Type.AsDataType()))
            {
                return new LinkValidationResult(LinkValidationResult.Reasons.DataTypeNotSupportedByElement,
                                            RestrictedTypesHint(GetTypeRestrictedConnectionPoint(_one).AllowedDatatypes));
            }

            if (!_other.CanBeLinkedWithDatatype(first.Type.AsDataType()))
            {
                return new LinkValidationResult(LinkValidationResult.Reasons.DataTypeNotSupportedByElement,
                                            RestrictedTypesHint(GetTypeRestrictedConnectionPoint(_other).AllowedDatatypes));
            }

            IVisualConnectionPoint willHaveBrokenTypes;
            DataTypeInfo willBrakeRestirction;
            // Before plain assignability, checks whether linking would push a type into an adapted
            // chain whose points cannot accept it. The out values name the first such point and
            // the type that breaks it.
            var wouldBreakSomeTypeRestirction = AssignmentWillBreakChain(first, second, out willHaveBrokenTypes, out willBrakeRestirction);
            if (wouldBreakSomeTypeRestirction)
            {
                return new LinkValidationResult(LinkValidationResult.Reasons.AppliedDataTypeInUntypedChainWillBreakPointsDataTypeRestrictions,
                                                BrokenPointRestrictedTypesHint(willHaveBrokenTypes, willBrakeRestirction));
            }

            // When the types are equal, only subtype assignability decides. Otherwise the first
            // type must be assignable from the second.
            var typesAreEqual = Equals(first.Type, second.Type);
            if (typesAreEqual)
            {
                if (!first.Subtype.IsAssignableSubtype(second.Subtype))
                {
                    return new LinkValidationResult(LinkValidationResult.Reasons.DifferentDatapointSubtype, null);
                }

                return new ValidationResult(true);
            }

            if (!first.Type.IsAssignableType(second.Type))
            {
                return new LinkValidationResult(LinkValidationResult.Reasons.DifferentDataType, null);
            }

            return new ValidationResult(true);
        }

        /// <summary>
        /// Walks the chain reached from _one with outType, and the chain from _other with inType.
        /// The second walk runs only if the first found nothing. The lambda records the first point
        /// that rejects the type in the captured locals and returns false for that point, so the
        /// out values describe a single point or are null.
        /// </summary>
        private bool AssignmentWillBreakChain(DataTypeInfo inType, DataTypeInfo outType, out IVisualConnectionPoint willHaveBrokenTypes, out DataTypeInfo willBrakeRestirction)
        {
            IVisualConnectionPoint tempWillBeBroken = null;
            DataTypeInfo tempBrakingType = null;
            Func<IVisualConnectionPoint, DataTypeInfo, bool> check = (point, info) =>
                {
                    if (!point.CanBeLinkedWithDatatype(info.Type.AsDataType()))
                    {
                        tempWillBeBroken = point;
                        tempBrakingType = info;
                        return false;
                    }
                    return true;
                };

            var followChain = new FollowAdaptedTypeChain(_datatypeProvider);
            followChain.FollowThis(_one, point => check(point, outType));
            if (tempWillBeBroken == null)
            {
                followChain.FollowThis(_other, point => check(point, inType));
            }

            willHaveBrokenTypes = tempWillBeBroken;
            willBrakeRestirction = tempBrakingType;
            return willHaveBrokenTypes != null;
        }
    }
}
