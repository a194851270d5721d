/*
 * Engine commands, one byte each, numbered in declaration order from Run = 0.
 */
namespace Dravevio.LogicController.Pipes
{
    public enum EngineCommand : byte
    {
        Run,
        Stop,
        Load,
        Unload,
        RunWithRestore,
        StopAndSave,
        TimeIsValid,
        TimeIsInvalid,
        DateIsValid,
        DateIsInvalid,
    }
}
