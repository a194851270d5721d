/*
 * Lets a component register named values as getter and setter pairs, and turns them into one byte
 * block and back. Each registration fixes its initial value and its type when it is added. Persist
 * writes every value in registration order and Restore reads them in that same order, so the set
 * and order of registrations must match between saving and loading. A changed flag, set by
 * TrackChanged and cleared after Persist or Restore, tells the caller whether saving is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.LogicController.Download;

namespace Dravevio.LogicController.RuntimeData
{
    public class RuntimeDataPersistenceHandler
    {
        private readonly object _lockObject = new object();

        private readonly List<Registration> _registrations = new List<Registration>();
        private bool _changedAfterLastPersist;

        private class Registration
        {
            public string Key;
            /// <summary>
            /// Called with the new value and a flag: Restore passes false, SetValue passes true,
            /// and ResetValues passes its caller's choice.
            /// </summary>
            public Action<object, bool> ValueSetter;
            public Func<object> ValueGetter;
            public Func<IBinaryReader, object> ReadValue;
            public object InitialValue;
            public Type ValueType;
            public bool IsUserVisible;

            public void AsUserVisible()
            {
                IsUserVisible = true;
            }

            public void AsNonUserVisible()
            {
                IsUserVisible = false;
            }

            public Registration()
            {
                // By default it reads the presence flag and then a ValueType value; a custom
                // reader replaces this whole step, so it must consume the flag that Persist
                // writes.
                ReadValue = Read;
            }

            public object Value
            {
                get { return ValueGetter(); }
            }

            private object Read(IBinaryReader binaryReader)
            {
                if (binaryReader.Read<bool>())
                {
                    return binaryReader.Read(ValueType);
                }
                return null;
            }
        }

        public void Register(string key, Action<object, bool> valueSetter, Func<object> valueGetter, Func<Type> valueType = null, Func<IBinaryReader, object> readValue = null)
        {
            AddRegistration(key, valueSetter, valueGetter, valueType, readValue).AsUserVisible();
        }

        private Registration AddRegistration(string key, Action<object, bool> valueSetter, Func<object> valueGetter, Func<Type> valueType, Func<IBinaryReader, object> readValue)
        {
            var initialValue = valueGetter();
            // The type comes from the current value when that is non-null, otherwise from
            // valueType, which must then be supplied; the getter's result at this moment is also
            // kept as the value ResetValues returns to.
            Type type = initialValue == null ? valueType() : initialValue.GetType();

            if (readValue != null)
            {
                var reg = new Registration { Key = key, ValueSetter = valueSetter, ValueGetter = valueGetter, ReadValue = readValue, InitialValue = initialValue, ValueType = type};
                _registrations.Add(reg);
                return reg;
            }else
            {
                var reg = new Registration { Key = key, ValueSetter = valueSetter, ValueGetter = valueGetter, InitialValue = initialValue, ValueType = type};
                _registrations.Add(reg);
                return reg;
            }
        }

        public void RegisterNonUserVisible(string key, Action<object, bool> valueSetter, Func<object> valueGetter, Func<Type> valueType = null, Func<IBinaryReader, object> readValue = null)
        {
            AddRegistration(key, valueSetter, valueGetter, valueType, readValue).AsNonUserVisible();
        }

        public void TrackChanged()
        {
            lock (_lockObject)
            {
                _changedAfterLastPersist = true;
            }
        }

        private void Reset()
        {
            lock (_lockObject)
            {
                _changedAfterLastPersist = false;
            }
        }

        public bool HasChanged
        {
            get { return _changedAfterLastPersist; }
        }

        public IEnumerable<PersistableData> Persistables
        {
            // Select is deferred, so the getters run when the sequence is enumerated, not when the
            // property is read.
            get { return _registrations.Select(registration => new PersistableData { Key = registration.Key, Value = registration.Value, Type = registration.ValueType, IsUserVisible = registration.IsUserVisible }); }
        }

        public byte[] Persist()
        {
            var memoryStream = new MemoryStream();
            using (var writer = new LittleEndianBinaryWriter(memoryStream, true))
            {
                _registrations.ForEach(reg =>
                {
                    // Each entry is a bool presence flag, followed by the value only when it is
                    // non-null.
                    if (reg.Value != null)
                    {
                        writer.Write(true);
                        writer.Write(reg.Value);
                    }
                    else
                    {
                        writer.Write(false);
                    }
                });
            }
            Reset();
            return memoryStream.ToArray();
        }

        public void Restore(byte[] data)
        {
            using (var reader = new LittleEndianBinaryReader(new MemoryStream(data), true))
            {
                // Each value is set with false as the flag, and the changed flag is then cleared,
                // since the restored state matches what was saved.
                _registrations.ForEach(reg => reg.ValueSetter(reg.ReadValue(reader), false));
            }
            Reset();
        }

        public void SetValue(string key, object value)
        {
            // Only the first registration with the key is used; an unknown key is ignored, and
            // GetValue returns null for it.
            var registration = _registrations.FirstOrDefault(reg => reg.Key == key);
            if (registration != null)
            {
                registration.ValueSetter(value, true);
            }
        }

        public object GetValue(string key)
        {
            var registration = _registrations.FirstOrDefault(reg => reg.Key == key);
            if (registration == null)
            {
                return null;
            }
            return registration.Value;
        }

        public void ResetValues(bool withChangedTrigger)
        {
            // The changed flag is raised before the reset, and only when some value actually
            // differs from its initial one, so a reset that changes nothing does not force a save.
            if (_registrations.Any(registration => !Equals(registration.InitialValue, registration.ValueGetter())))
            {
                TrackChanged();
            }
            _registrations.ForEach(registration => registration.ValueSetter(registration.InitialValue, withChangedTrigger));
        }
    }
}
