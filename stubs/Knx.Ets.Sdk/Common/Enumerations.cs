// Stands in for the ETS common enumerations the project uses: property types, com object sizes, group address styles, write options.
namespace Knx.Ets.Common.Types.Enumerations
{
    using System;

    public enum PropType
    {
        Pt_IPAddress,
        Pt_String,
        Pt_Switch,
        Pt_Time1Ms,
        Pt_VariantUnsigned1Byte,
        Pt_VariantUnsigned3Byte
    }

    public enum ObjectSize
    {
        Bit_1,
        Bit_2,
        Bit_4,
        Octet_1,
        Octet_2,
        Octet_3,
        Octet_4,
        Octet_8
    }

    public enum GroupAddressStyle
    {
        Free,
        TwoLevel,
        ThreeLevel
    }

    [Flags]
    public enum WriteOptions
    {
        ReadBackEnabled = 1
    }
}
