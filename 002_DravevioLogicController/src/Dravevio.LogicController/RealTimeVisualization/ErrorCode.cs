namespace Dravevio.LogicController.RealTimeVisualization
{
    /// <summary>
    /// The codes used by the api
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Everything is fine
        /// </summary>
        Ok = 200,

        /// <summary>
        /// Given hash differs from the current logic hash
        /// </summary>
        DifferentHash = 503,
    }
}
