/*
 * Extensions on IComObject that produce a readable size label and set its communication flags in
 * one call.
 */
namespace Dravevio.LogicController.Extensions
{
    public static class ComObjectExtensions 
    {
        /// <summary>
        /// A size of 1 gives "1 bit" and 2 to 7 give "n bits". A size of 8 gives "1 Byte", and
        /// larger sizes are divided by 8 with integer division, so 16 gives "2 Bytes" and 32 gives
        /// "4 Bytes". Sizes below 1 fall into the "bits" branch, so 0 gives "0 bits".
        /// </summary>
        public static string MakeSizeInBitsText(this IComObject @this)
        {
            if(@this.SizeInBit == 1)
            {
                return string.Format("{0} bit", @this.SizeInBit);
            } 
            else if(@this.SizeInBit < 8)
            {
                return string.Format("{0} bits", @this.SizeInBit);
            }
            else if(@this.SizeInBit == 8)
            {
                return "1 Byte";
            }

            return string.Format("{0} Bytes", @this.SizeInBit / 8);
        }

        /// <summary>
        /// Sets the update and read-on-init flags to the same value and leaves the other flags
        /// unchanged.
        /// </summary>
        public static void SetReadGroupAddress(this IComObject comObject, bool value)
        {
            // due knx
            comObject.UpdateFlag = value;
            comObject.ReadOnInitFlag = value;
        }

        /// <summary>
        /// Overwrites all six flags at once, so the caller must pass the current value for any flag
        /// it wants to keep.
        /// </summary>
        public static void SetFlags(this IComObject comObject, bool communicationFlag, bool readFlag, bool writeFlag, bool transmitFlag, bool readOnInitFlag, bool updateFlag)
        {
            comObject.CommunicationFlag = communicationFlag;
            comObject.ReadFlag = readFlag;
            comObject.WriteFlag = writeFlag;
            comObject.TransmitFlag = transmitFlag;
            comObject.ReadOnInitFlag = readOnInitFlag;
            comObject.UpdateFlag = updateFlag;
        }
    }
}
