namespace Dravevio.LogicController.Gui.Elements
{
    /// <summary>
    /// Compares a value with a limit: less than 0 below, 0 equal, greater than 0 above.
    /// </summary>
    public interface IValidateValue<T>
    {
        /// <summary>
        /// Callers should rely only on the sign of the result.
        /// </summary>
        int ValueCheck(T val);
    }
}
