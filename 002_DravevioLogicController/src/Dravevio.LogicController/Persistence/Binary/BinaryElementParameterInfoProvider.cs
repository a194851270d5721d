/*
 * Wraps one parameter table entry and converts its stored value to a caller-requested type.
 */
using System;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Persistence;

namespace Dravevio.LogicController.Persistence.Binary
{
    public class BinaryElementParameterInfoProvider : IElementParameterInfoProvider
    {
        private readonly ParameterTableEntry _entry;

        public BinaryElementParameterInfoProvider(ParameterTableEntry entry)
        {
            _entry = entry;
        }
        
        #region IElementParameterInfoProvider implementation

        public int Index
        {
            get { return _entry.Index; }
        }
        
        public object GetValue(Type type)
        {
            // Null or an already matching value is returned unchanged. Enum targets go through an
            // int unboxing cast, which requires the boxed value to be exactly an int. Other types
            // use Convert.ChangeType, so a stored int 1 requested as bool gives true.
            if (_entry.Value != null && type != _entry.Value.GetType())
            {
                if (typeof(Enum).IsAssignableFrom(type))
                {
                    return Enum.ToObject(type, (int)_entry.Value);
                }
                return Convert.ChangeType(_entry.Value, type);
            }

            return _entry.Value;
        }
        #endregion
    }
}
