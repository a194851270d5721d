namespace Dravevio.LogicController
{
    /// <summary>
    /// Represents an element that is triggered by a new external (e.g. knx) value
    /// </summary>
    public interface IExternalInElement : IExternalElement
    {
        /// <summary>
        /// Indicates whether the element is blocked until it receives an external trigger
        /// </summary>
        bool IsBlockedUntilExternalTriggerReceived { get; }

        /// <summary>
        /// Inidcates whether the element has received a new external value
        /// </summary>
        bool NewValueReceived { get; }
    }
}
