namespace Newtonsoft.Json
{
    /// <summary>
    /// Specifies how dates are read from JSON.
    /// </summary>
    public enum DateFormatHandling
    {
        /// <summary>
        /// Dates are read from and written according to the ISO 8601 standard.
        /// </summary>
        IsoDateFormat = 0,
        /// <summary>
        /// Dates are read from and written as <code>"/Date(1198908717056)/"</code>.
        /// </summary>
        MicrosoftDateFormat = 1
    }
}
