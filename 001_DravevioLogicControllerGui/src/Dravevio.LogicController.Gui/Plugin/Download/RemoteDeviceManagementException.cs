/*
 * Signals a failed device management step, carrying a Reason and a localized message looked up by
 * that reason's name.
 */
using System;
using Dravevio.LogicController.Gui.Properties;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    public class RemoteDeviceManagementException : Exception
    {
        public enum Reason
        {
            Ok,
            NoConnectionAvailable,
            DeviceHasNoAddress,
            DeviceAddressNotLoaded,
        }

        private readonly Reason _reason;

        /// <summary>
        /// The resource key is a fixed prefix plus the reason's name, so NoConnectionAvailable
        /// looks up "ErrorDeviceManagementNoConnectionAvailable", and messageArgs fill its
        /// placeholders.
        /// </summary>
        public RemoteDeviceManagementException(Reason reason, params object[] messageArgs ) : base ( string.Format ( DownloadText.ResourceManager.GetString( $"ErrorDeviceManagement{reason.ToString( )}" ), messageArgs ) )
        {
             _reason = reason;
        }

        public Reason ErrorReason => _reason;
    }
}
