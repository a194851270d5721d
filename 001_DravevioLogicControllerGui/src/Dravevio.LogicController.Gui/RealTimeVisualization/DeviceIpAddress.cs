/*
 * Caches a device IP address obtained from a supplied function and reads it again only after
 * SetInvalid. The first Get fetches the address and clears the invalid flag, so it does not fetch
 * a second time.
 */
namespace Dravevio.LogicController.Gui.RealTimeVisualization
{
    using System;
    using System.Net;

    using Dravevio.LogicController.Gui.Properties;

    public class DeviceIpAddress
    {
        private readonly Func<IPAddress> _ipAddress;
        private IPAddress _currentAddress;
        private bool _isInvalid;

        public DeviceIpAddress(Func<IPAddress> ipAddress)
        {
            _ipAddress = ipAddress;
            _isInvalid = true;
        }

        public void SetInvalid()
        {
            _isInvalid = true;
        }

        public IPAddress Get(bool firstAttempt)
        {
            if (_currentAddress == null)
            {
                // If the function returns null, the cache stays empty and the function is called
                // again on every Get.
                _currentAddress = _ipAddress();
                _isInvalid = false;
            }

            if (_isInvalid)
            {
                var newAddress = _ipAddress();
                // On a retry, getting back the cached address throws, and the flag stays set, so
                // the next Get reads again. On a first attempt, the same address is accepted.
                if (!firstAttempt && Equals(_currentAddress, newAddress))
                {
                    throw new SameAsCurrentIpAddressException();
                }

                _currentAddress = newAddress;
                _isInvalid = false;
            }

            return _currentAddress;
        }

        public class SameAsCurrentIpAddressException : Exception
        {
            public SameAsCurrentIpAddressException()
                : base(ErrorText.GetAddressRetryResultsInSameAddress)
            {
            }
        }
    }
}
