namespace Dravevio.LogicController.Pipes
{
    /// <summary>
    /// The properties of the engine's interface object (<see cref="Statics.EngineObjectType"/>) whose values the runtime holds
    /// </summary>
    public enum EngineProperty : byte
    {
        /// <summary>
        /// The later members follow on as 0x34 to 0x37, so their order fixes their ids.
        /// </summary>
        CycleTime = 0x33,
        EngineVersion,
        WiringHash,
        CalculationState,
        UsePersistedData,
    }
}
