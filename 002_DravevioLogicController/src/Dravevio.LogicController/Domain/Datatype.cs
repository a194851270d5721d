namespace Dravevio.LogicController
{
    /// <summary>
    /// Represents possible datatypes adapted from the KNX specification
    /// </summary>
    public enum Datatype : uint
    {
        /// <summary>
        /// The datatype does not matter
        /// </summary>
        Any = 0,
        /// <summary>1 bit (Switch / Push button)</summary>
        [DataTypeCategory(DataTypeCategory.Generic)]
        OneBit = 1,
        /// <summary>2 bit (Switch control / Push button with priority)</summary>
        [DataTypeCategory(DataTypeCategory.Generic)]
        TwoBit = 2,
        /// <summary>4 bit (dimming / step control)</summary>
        [DataTypeCategory(DataTypeCategory.Generic)]
        FourBit = 3,
        /// <summary>1 byte - Count, value and scaling (0 ... 255)</summary>
        [DataTypeCategory(DataTypeCategory.Unsigned)]
        OneByteUnsigned = 5,
        /// <summary>1 byte - Count, value and scaling (-128 ... 127)</summary>
        [DataTypeCategory(DataTypeCategory.Signed)]
        OneByteSigned = 6,
        /// <summary>2 bytes - Count, value (0 ... 65535)</summary>
        [DataTypeCategory(DataTypeCategory.Unsigned)]
        TwoByteUnsigned = 7,
        /// <summary>2 bytes - Count, value (-32678 ... 32767)</summary>
        [DataTypeCategory(DataTypeCategory.Signed)]
        TwoByteSigned = 8,
        /// <summary>2 bytes - Count, value and scaling (-273 ... 670760 °C)</summary>
        [DataTypeCategory(DataTypeCategory.Float)]
        TwoByteFloat = 9,
        /// <summary>3 bytes - Only for Time-of-day (special case)</summary>
        [DataTypeCategory(DataTypeCategory.Generic)]
        Time = 10,
        /// <summary>3 bytes - Only for Date (special case)</summary>
        [DataTypeCategory(DataTypeCategory.Generic)]
        Date = 11,
        /// <summary>4 bytes - Count and value (0 ... 4294967295)</summary>
        [DataTypeCategory(DataTypeCategory.Unsigned)]
        FourByteUnsigned = 12,
        /// <summary>4 bytes - Count and value (-2147483648 ... 2147483647)</summary>
        [DataTypeCategory(DataTypeCategory.Signed)]
        FourByteSigned = 13,
        /// <summary>4 bytes - Count, value and scaling (-3.40282E+38 ... 3.40282E+38)</summary>
        [DataTypeCategory(DataTypeCategory.Float)]
        FourByteFloat = 14,
        /// <summary>8 bytes - Date and Time</summary>
        [DataTypeCategory(DataTypeCategory.Generic)]
        DateTime = 19,
        /// <summary>3 bytes - RGB Color Model</summary>
        [DataTypeCategory(DataTypeCategory.Generic)]
        Color = 232
    }

    /// <summary>
    /// Datatype categories
    /// </summary>
    public enum DataTypeCategory
    {
        /// <summary>
        /// Every Datatype member except Any carries one of these categories through its attribute.
        /// Generic covers the bit, time, date, date-time and color types, and is 0, the default of
        /// this enum.
        /// </summary>
        Generic,
        /// <summary>
        /// Signed covers OneByteSigned, TwoByteSigned and FourByteSigned.
        /// </summary>
        Signed,
        /// <summary>
        /// Unsigned covers OneByteUnsigned, TwoByteUnsigned and FourByteUnsigned.
        /// </summary>
        Unsigned,
        /// <summary>
        /// Float covers TwoByteFloat and FourByteFloat.
        /// </summary>
        Float
    }
}
