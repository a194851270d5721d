namespace Dravevio.LogicController.Circuitry
{
    /// <summary>
    /// What the min/max finder looks for
    /// </summary>
    public enum MinMaxFinderFunction
    {
        Minimum,
        Maximum
    }
}
