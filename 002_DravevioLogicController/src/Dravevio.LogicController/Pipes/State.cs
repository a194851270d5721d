/*
 * Engine states, numbered in declaration order from Running = 0.
 */
namespace Dravevio.LogicController.Pipes
{
    public enum State
    {
        Running,
        Stopped,
        VersionMismatch,
        LoadError,
        NoData,
        Saved,
        Loaded,
        Unloaded
    }
}
