using System;

namespace Dravevio.LogicController {
    /// <summary>
    /// The interface to provide DateTime infromations about 'now'
    /// </summary>
    public interface IDateTimeProvider {

        /// <summary>
        /// Now is today, now is here, but when now is not now, now cant be now. Actually DateTime.Now
        /// </summary>
        DateTime Now { get; }

        /// <summary>
        /// The actual tick count of the provider
        /// </summary>
        int TickCount { get;  }

        /// <summary>
        /// The datetime that stands for undefined on the KNX bus
        /// </summary>
        DateTime Undefined { get; }


        /// <summary>
        /// Checks if <paramref name="thisOne"/> is undefined
        /// </summary>
        /// <param name="thisOne"></param>
        /// <returns></returns>
        bool IsUndefined(DateTime thisOne);

        /// <summary>
        /// Read-only here, and separate from TimeIsValid and DateIsValid, which are settable; each
        /// state is reported independently.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Forewards the DateTime provider
        /// </summary>
        /// <param name="amount">The amount to be forewarded</param>
        void Foreward(TimeSpan amount);

        /// <summary>
        /// Starts a snapshot
        /// </summary>
        void StartSnapshot();

        /// <summary>
        /// Stops a snapshot
        /// </summary>
        void StopSnapshot();

        /// <summary>
        /// Indicates whether the time is valid
        /// </summary>
        bool TimeIsValid { get; set; }

        /// <summary>
        /// Indicates whether the date is valid
        /// </summary>
        bool DateIsValid { get; set; }
    }
}
