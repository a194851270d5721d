/*
 * Checks whether the datapoint types assigned to a group communication object agree with a
 * requested main type and optional subtype, and returns a DatapointTypeFault that names the
 * mismatch, or Ok. Evaluate sorts the object's DatapointTypes into directly assigned main types,
 * subtypes, and the distinct union of main types with subtype parents. It stores these with the
 * requested types in an Info, then runs the matches from GetRuleChain. The rule lambdas read Info
 * only when they are evaluated, so Info must be fully filled before the chain is consumed.
 */
using Dravevio.LogicController.Gui.Extensions;
using Knx.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Project;
using System.Collections.Generic;
using System.Linq;

namespace Dravevio.LogicController.Gui.Plugin
{
    public static class EtsDatapointCheck
    {
        #region Types

        #region Fault Generator

        /// <summary>
        /// Single place where faults are built; was and expected stay null when a rule has no names
        /// to report.
        /// </summary>
        private static DatapointTypeFault MakeFault(DatapointTypeFaultReasons reason, string was = null, string expected = null)
        {
            return new DatapointTypeFault(reason, was, expected);
        }

        #endregion

        #region Rule Set

        /// <summary>
        /// Shared state that every rule lambda reads when it runs.
        /// </summary>
        private class Info
        {
            /// <summary>
            /// Holds only the main types assigned directly on the object, not parents derived from
            /// subtypes.
            /// </summary>
            public List<Knx.Ets.Sdk.MasterData.DatapointType> CoMainTypes;
            /// <summary>
            /// Holds direct main types plus each assigned subtype's parent, deduplicated by
            /// Distinct under the type's default equality. For example, main type 1 plus subtype
            /// 1.001 gives one entry when the parent equals that main type.
            /// </summary>
            public List<Knx.Ets.Sdk.MasterData.DatapointType> AllCoMainTypes;

            public List<Knx.Ets.Sdk.MasterData.DatapointSubtype> AllCoSubtypes;

            public IDatapointType MainType;
            public IDatapointSubtype Subtype;
        }

        /// <summary>
        /// The three top-level matches are keyed on how many main types the object has in total:
        /// none, exactly one, or more than one.
        /// </summary>
        private static IEnumerable<Match<DatapointTypeFault>> GetRuleChain(Info info)
        {
            // A subtype always adds its parent to AllCoMainTypes, so a count of zero here also
            // means no subtypes, and the result is Ok.
            yield return new Match<DatapointTypeFault>(() => info.AllCoMainTypes.Count == 0)
                .WithRule(() => info.AllCoSubtypes.Count == 0, () => DatapointTypeFault.Ok);

            // One main type in total. The branch on CoMainTypes separates the case where the type
            // comes only through subtypes (count 0) from the case where it is assigned directly
            // (count 1). With one subtype, the parent and subtype numbers are compared against the
            // requested ones.
            yield return new Match<DatapointTypeFault>(() => info.AllCoMainTypes.Count == 1)
                .WithMatch(() => info.CoMainTypes.Count == 0)
                .WithMatch(() => info.AllCoSubtypes.Count == 1)
                .WithRule(() => info.MainType.Number != info.AllCoSubtypes[0].Parent.Number, () => MakeFault(DatapointTypeFaultReasons.DifferentMainTypeAssignedToComObject, info.AllCoSubtypes[0].QuotedName(), info.MainType.QuotedName()))
                .WithRule(() => info.Subtype == null, () => MakeFault(DatapointTypeFaultReasons.SubTypeOnlyAssignedOnComObject, info.AllCoSubtypes.QuotedNames()))
                .WithRule(() => info.Subtype.Number != info.AllCoSubtypes[0].Number, () => MakeFault(DatapointTypeFaultReasons.DifferentSubTypeAssignedToComObject, info.AllCoSubtypes.QuotedNames(), info.Subtype.QuotedName()))
                .End()
                .WithMatch(() => info.AllCoSubtypes.Count > 1)
                .WithRule(() => info.Subtype == null, () => MakeFault(DatapointTypeFaultReasons.SubTypeOnlyAssignedOnComObject, info.AllCoSubtypes.QuotedNames()))
                .WithRule(() => info.Subtype != null, () => MakeFault(DatapointTypeFaultReasons.MultipleSubTypesAssignedToComObject, info.AllCoSubtypes.QuotedNames(), info.Subtype.QuotedName()))
                .End()
                .End()
                .WithMatch(() => info.CoMainTypes.Count == 1)
                .WithRule(() => info.MainType.Number != info.CoMainTypes[0].Number, () => MakeFault(DatapointTypeFaultReasons.DifferentMainTypeAssignedToComObject, info.CoMainTypes[0].QuotedName(), info.MainType.QuotedName()))
                .WithRule(() => info.AllCoSubtypes.Count == 0, () => MakeFault(DatapointTypeFaultReasons.Ok))
                .WithMatch(() => info.AllCoSubtypes.Count > 0)
                .WithRule(() => info.Subtype == null, () => MakeFault(DatapointTypeFaultReasons.MainAndSubtypeAssignedToComObject, info.AllCoSubtypes.Select(subtype => subtype.QuotedName()).Concat(new[] { info.CoMainTypes[0].QuotedName() }).AsString(), info.MainType.QuotedName()))
                .WithRule(() => info.Subtype != null, () => MakeFault(DatapointTypeFaultReasons.MainAndSubtypeAssignedToComObject, info.AllCoSubtypes.Select(subtype => subtype.QuotedName()).Concat(new[] { info.CoMainTypes[0].QuotedName() }).AsString(), info.Subtype.QuotedName()))
                .End()
                .End();

            // Several main types. The fault lists every main type and expects the requested
            // subtype's name when one is given, otherwise the main type's name.
            yield return new Match<DatapointTypeFault>(() => info.AllCoMainTypes.Count > 1)
                .WithMatch(() => info.AllCoSubtypes.Count == 0)
                .WithRule(() => info.Subtype == null, () => MakeFault(DatapointTypeFaultReasons.MultipleMainTypesAssignedToComObject, info.AllCoMainTypes.QuotedNames(), info.MainType.QuotedName()))
                .WithRule(() => info.Subtype != null, () => MakeFault(DatapointTypeFaultReasons.MultipleMainTypesAssignedToComObject, info.AllCoMainTypes.QuotedNames(), info.Subtype.QuotedName()))
                .End()
                .WithMatch(() => info.AllCoSubtypes.Count > 0)
                .WithRule(() => info.Subtype == null, () => MakeFault(DatapointTypeFaultReasons.MultipleMainAndSubtypesAssignedToComObject, info.AllCoMainTypes.QuotedNames(), info.MainType.QuotedName()))
                .WithRule(() => info.Subtype != null, () => MakeFault(DatapointTypeFaultReasons.MultipleMainAndSubtypesAssignedToComObject, info.AllCoMainTypes.QuotedNames(), info.Subtype.QuotedName()))
                .End();
        }

        #endregion

        #region Entry Method

        public static DatapointTypeFault Evaluate(ComObjectInstanceRef co, IDatapointType dpt, IDatapointSubtype subtype)
        {
            var coMainTypes = co.DatapointTypes.OfType<DatapointType>().ToList();
            var allCoMainTypes = coMainTypes.Concat(co.DatapointTypes.OfType<DatapointSubtype>().Select(sub => sub.Parent)).Distinct().ToList();
            var allCoSubtypes = co.DatapointTypes.OfType<DatapointSubtype>().ToList();
            var info = new Info
            {
                CoMainTypes = coMainTypes,
                AllCoMainTypes = allCoMainTypes,
                AllCoSubtypes = allCoSubtypes,
                MainType = dpt,
                Subtype = subtype
            };

            // Only matches whose IsMatch holds are evaluated, and the first non-null fault wins;
            // the iterator stops there, so later matches are not built. If nothing produces a
            // fault, the result is Ok.
            return GetRuleChain(info).Where(match => match.IsMatch()).Select(match => match.Evaluate()).FirstOrDefault(f => f != null) ?? DatapointTypeFault.Ok;
        }

        #endregion

        #endregion
    }
}
