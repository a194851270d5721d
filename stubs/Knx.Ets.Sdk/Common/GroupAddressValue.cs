// Stands in for the ETS value of a KNX group address and its spellings in the three group address styles.
namespace Knx.Ets.Common.Types
{
    public class GroupAddressValue
    {
        private readonly ushort _address;

        public GroupAddressValue(ushort address)
        {
            _address = address;
        }

        // main/sub: 5 and 11 bits
        public string TwoLevelString
        {
            get { return string.Format("{0}/{1}", _address >> 11, _address & 0x7FF); }
        }

        // main/middle/sub: 5, 3 and 8 bits
        public string ThreeLevelString
        {
            get { return string.Format("{0}/{1}/{2}", _address >> 11, (_address >> 8) & 0x7, _address & 0xFF); }
        }

        public string NumericString
        {
            get { return _address.ToString(); }
        }
    }
}
