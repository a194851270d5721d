/*
 * Contract for a remote device: Connect returns an IDisposable, and the getters read its address,
 * cycle time, engine version and run state.
 */
using System;
using System.Net;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    public interface IRemoteDeviceManager
    {
        IDisposable Connect();

        IPAddress GetIpAddress();

        TimeSpan GetCycleTime();

        uint GetEngineVersion();

        bool GetRunState();

        void SetRunState(bool running);
    }
}
