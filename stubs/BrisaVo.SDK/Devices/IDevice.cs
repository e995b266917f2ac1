// Stand-in for the device maker's SDK: a pressure sensing device: connect, start, read the frames
// acquired since the last call, stop, disconnect.
using System;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Devices
{
    public interface IDevice
    {
        /// <summary>
        /// The .mxd file the device was loaded from: a rooted path, or a name without extension.
        /// </summary>
        string FileName { get; }
        string Port { get; }
        DeviceSettings Settings { get; }
        AcquisitionDeviceState DeviceState { get; }
        /// <summary>
        /// The error that stopped reading, if any.
        /// </summary>
        Exception LastError { get; }
        string GetSerialNumber();
        IDeviceInfo GetDeviceInfo();
        void Connect();
        void start();
        /// <summary>
        /// Frames acquired since the last call; empty when none.
        /// </summary>
        IDataFrame[] GetAll();
        void Stop();
        void Disconnect();
    }
}
