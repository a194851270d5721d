// Stands in for the ETS helpers on property types: the bytes one element of a property type takes.
namespace Knx.Ets.Common.Types
{
    using System;

    using Knx.Ets.Common.Types.Enumerations;

    public static class PropTypeExtensions
    {
        /// <param name="forWriteAccess">the count for writing; the property types here read and write the same count</param>
        public static int GetByteCount(this PropType propType, bool forWriteAccess)
        {
            switch (propType)
            {
                case PropType.Pt_String:
                case PropType.Pt_Switch:
                case PropType.Pt_VariantUnsigned1Byte:
                    return 1;
                case PropType.Pt_Time1Ms:
                    return 2;
                case PropType.Pt_VariantUnsigned3Byte:
                    return 3;
                case PropType.Pt_IPAddress:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException("propType");
            }
        }

        public static int GetByteCountForReadAccess(this PropType propType)
        {
            return propType.GetByteCount(false);
        }
    }
}
