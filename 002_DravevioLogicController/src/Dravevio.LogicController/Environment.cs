/*
 * Reads an environment variable as T through the type's TypeDescriptor converter using the
 * invariant culture; an unset or empty variable returns defaultValue instead.
 */
using System;
using System.ComponentModel;

namespace Dravevio.LogicController
{
    public static class Environment
    {
        public static T Get<T>(string variableName, T defaultValue)
        {
            var value = System.Environment.GetEnvironmentVariable(variableName);
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            return (T)TypeDescriptor.GetConverter(typeof (T)).ConvertFromInvariantString(value);
        }
    }
}
