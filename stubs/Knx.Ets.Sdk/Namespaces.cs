// Stands in for ETS namespaces the editor imports without taking anything from them (a namespace exists in an assembly only
// through a type in it). The editor's alias of Knx.Ets.Sdk.DataTypes.Datatype is shadowed by the runtime's own Datatype.
namespace Knx.Ets.Sdk.DataTypes
{
    public enum Datatype
    {
    }
}

namespace Knx.Ets.Model.Datatype
{
    internal static class Namespace
    {
    }
}

namespace Ets.Sdk.Devices.ApplicationProgram.ComObjects
{
    internal static class Namespace
    {
    }
}
