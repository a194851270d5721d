/*
 * Reads and writes properties of the logic engine and KNXnet/IP interface objects on a device
 * through a DeviceManagement session. Connect opens a session from the factory and stores it in
 * _management, and disposing the returned object disconnects and clears it, so only one session is
 * open at a time. GetProperty and SetProperty reuse an open session or else open one for that
 * single call, which lets callers batch several calls inside one Connect block. Raw bytes become
 * values through converters from the value converter factory.
 */
using System;
using System.Linq;
using System.Net;
using Dravevio.LogicController.Gui.Plugin.Download;
using Dravevio.LogicController.ValueConverter;
using Knx.Ets.Common.Types;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.Network;
using Knx.Ets.Sdk.Project;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    public partial class RemoteDeviceManager : IRemoteDeviceManager
    {
        /// <summary>
        /// Called each time a session opens; a null result is reported as NoConnectionAvailable.
        /// </summary>
        private readonly Func<DeviceManagement> _managementFactory;
        private readonly Func<Device> _device;
        private DeviceManagement _management;
        private readonly IKnxValueConverterFactory _valueFactory;
        
        public RemoteDeviceManager (
            Func<DeviceManagement> managementFactory,
            Func<Device> device,
            IKnxValueConverterFactory valueFactory
        )
        {
            _managementFactory = managementFactory;
            _device = device;
            _valueFactory = valueFactory;
        }
        
        /// <summary>
        /// Throws instead of nesting when a session is already open; the caller must dispose the
        /// result to close it.
        /// </summary>
        public IDisposable Connect ()
        {
            if ( _management != null )
            {
                throw new NotSupportedException ( "Device management already connected" );
            }
            return new Connected ( this );
        }

        private partial class Connected : IDisposable
        {
            private readonly RemoteDeviceManager _this;

            public Connected ( RemoteDeviceManager @this )
            {
                _this = @this;
                // The field is assigned before the null check, so a failed factory call leaves it
                // null and IsConnected false.
                _this._management = _this._managementFactory ();
                if ( _this._management == null )
                {
                    throw new RemoteDeviceManagementException ( RemoteDeviceManagementException.Reason.NoConnectionAvailable );
                }
            }

            public void Dispose ()
            {
                _this._management.Disconnect ();
                _this._management.Dispose ();
                _this._management = null;
            }
        }

        private bool IsConnected => _management != null;

        private T GetProperty<T> ( byte objectIndex, PropInfo property, Func<byte[],T> converter )
        {
            // Reads one element starting at index 1, with the length taken from the property
            // type's byte count for read access.
            Func<T> action = () => converter ( _management.ReadProperty ( objectIndex, property.Id, property.Type, startIndex: 1, elements: 1, length: (uint)property.Type.GetByteCountForReadAccess ( ) ) );

            if ( IsConnected )
            {
                return action ( );
            }

            // Without an open session, a temporary one is opened and closed around this single
            // read.
            using ( Connect ( ) )
            {
                return action ( );
            }
        }

        /// <summary>
        /// Mirrors GetProperty: writes one element at index 1, reusing an open session or opening
        /// one for this write only.
        /// </summary>
        private void SetProperty<T> ( byte objectIndex, PropInfo property, Func<T, byte[]> converter, T value )
        {
            Action<T> action = val =>
            {
                _management.WriteProperty ( objectIndex, property.Id, property.Type, startIndex: 1, elements: 1, data: converter ( value ), offLineData: null, writeOptions: WriteOptions.ReadBackEnabled );
            };

            if ( IsConnected )
            {
                action ( value );
                return;
            }

            using ( Connect ( ) )
            {
                action ( value );
            }
        }

        // the properties are shorter than four bytes (Pt_Time1Ms, Pt_VariantUnsigned3Byte): big-endian, padded in front
        private uint ToUInt ( byte[] bytes ) => _valueFactory.GetFor ( Datatype.FourByteUnsigned ).FromKnx ( new byte[4 - bytes.Length].Concat ( bytes ).ToArray ( ) ).As<uint> ( );

        /// <summary>
        /// The raw value counts milliseconds; for example bytes 00 03 E8 are padded to 00 00 03 E8,
        /// which is 1000, giving one second.
        /// </summary>
        private TimeSpan ToTimeSpan ( byte[] bytes ) => TimeSpan.FromMilliseconds ( ToUInt ( bytes ) );

        public TimeSpan GetCycleTime ()
        {
            return GetProperty ( EngineDeviceObject.RealObjectIndex, EngineDeviceObject.PropertyCycleTime, ToTimeSpan );
        }

        public uint GetEngineVersion ()
        {
            return GetProperty ( EngineDeviceObject.RealObjectIndex, EngineDeviceObject.PropertyEngineVersion, ToUInt );
        }

        public IPAddress GetIpAddress ()
        {
            return GetProperty ( KnxnetIpDeviceObject.RealObjectIndex, KnxnetIpDeviceObject.PropertyIpAddress, bytes => new IPAddress ( bytes ) );
        }

        public bool GetRunState ()
        {
            // A raw OneBit value of false is reported as running, so the method returns true for
            // it.
            return GetProperty ( EngineDeviceObject.RealObjectIndex, EngineDeviceObject.PropertyCalculationState, bytes => _valueFactory.GetFor ( Datatype.OneBit ).FromKnx ( bytes ).As<bool> ( ) == false );
        }

        public void SetRunState ( bool running )
        {
            // Uses the same inverted encoding as GetRunState: running writes 0x00, stopped writes
            // 0x01.
            SetProperty ( EngineDeviceObject.RealObjectIndex, EngineDeviceObject.PropertyCalculationState, val => new byte[] { val ? (byte)0x00 : (byte)0x01 }, running );
        }
    }
}
