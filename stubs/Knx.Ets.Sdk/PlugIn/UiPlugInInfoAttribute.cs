// Stands in for the ETS SDK's marking of a parameter-dialog plug-in class and what it offers.
namespace Knx.Ets.Sdk.PlugIn
{
    using System;

    [Flags]
    public enum UiPlugInCapabilities
    {
        ParameterDialogExtensions = 1,
        UnconfiguredDevice = 2
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class UiPlugInInfoAttribute : Attribute
    {
        public UiPlugInInfoAttribute(UiPlugInCapabilities capabilities)
        {
            Capabilities = capabilities;
        }

        public UiPlugInCapabilities Capabilities { get; private set; }
    }
}
