namespace Dravevio.LogicController
{
    /// <summary>
    /// Basic behaviours of a computable
    /// </summary>
    public interface IComputable
    {
        /// <summary>
        /// Executes the computation of the computable
        /// </summary>
        void Compute();
        
        /// <summary>
        /// Resets the computable
        /// </summary>
        /// <param name="withTriggerChanged"></param>
        void Reset(bool withTriggerChanged);
    }
}
