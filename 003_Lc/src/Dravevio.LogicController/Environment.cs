/*
 * Reads a typed setting from a process environment variable, returning the default when it is
 * unset or empty.
 */
namespace Dravevio.LogicController
{
    using System;

    public static class Environment
    {
        public static T Get<T>(string variableName, T defaultValue)
        {
            var variableValue = System.Environment.GetEnvironmentVariable(variableName);
            if (string.IsNullOrEmpty(variableValue))
            {
                return defaultValue;
            }

            // Converts with the TypeDescriptor converter for T in the invariant culture, so "true"
            // becomes a bool; unconvertible text throws.
            return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(variableValue);
        }
    }
}
