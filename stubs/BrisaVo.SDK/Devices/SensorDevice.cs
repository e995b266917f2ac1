// Stand-in for the device maker's SDK: a device that reads the sensor on its settings' port (a dual
// device's "a|b" port reads the first) on a thread of its own. A read error ends reading: the device is
// Faulted, the error is LastError, and GetAll, once the frames read before it are handed over, throws
// ImproperDeviceStateException. Saved with the binary serializer, it is an .mxd file.
using System;
using System.Collections.Generic;
using System.Threading;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Devices
{
    [SerializationGuid("CBB935D3-5317-48F0-A16B-E24FF628D507")]
    [SerializationVersion(1)]
    public class SensorDevice : IDevice, IMxSerializable, IDisposable
    {
        private readonly object _lock = new object();
        private readonly List<IDataFrame> _frames = new List<IDataFrame>();
        private SimulatedSensor _sensor;
        private Thread _thread;
        private volatile bool _running;

        public SensorDevice(DeviceSettings settings)
        {
            Settings = settings;
        }

        protected SensorDevice(MxSerializationInfo info)
        {
            Settings = (DeviceSettings)info.GetValue("settings");
        }

        public string FileName { get; set; }
        public string Port => Settings.Port;
        public DeviceSettings Settings { get; }
        public AcquisitionDeviceState DeviceState { get; private set; }
        public Exception LastError { get; private set; }

        public string GetSerialNumber()
        {
            return Settings.SerialNumber;
        }

        public IDeviceInfo GetDeviceInfo()
        {
            return new DeviceInfo(Settings.FrameSize);
        }

        public void Connect()
        {
            _sensor = SimulatedSensor.Open(Port?.Split('|')[0], Settings.FrameSize, Settings.Fps);
            LastError = null;
            DeviceState = AcquisitionDeviceState.Connected;
        }

        public void start()
        {
            _running = true;
            DeviceState = AcquisitionDeviceState.Running;
            _thread = new Thread(read) { IsBackground = true };
            _thread.Start();
        }

        public IDataFrame[] GetAll()
        {
            lock (_lock)
            {
                if (_frames.Count == 0 && DeviceState == AcquisitionDeviceState.Faulted)
                {
                    throw new ImproperDeviceStateException($"The device failed: {LastError?.Message}");
                }
                var result = _frames.ToArray();
                _frames.Clear();
                return result;
            }
        }

        public void Stop()
        {
            _running = false;
            _thread?.Join();
            _thread = null;
            if (DeviceState == AcquisitionDeviceState.Running)
            {
                DeviceState = AcquisitionDeviceState.Connected;
            }
        }

        public void Disconnect()
        {
            Stop();
            _sensor = null;
            DeviceState = AcquisitionDeviceState.Disconnected;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("settings", Settings);
        }

        private void read()
        {
            try
            {
                while (_running)
                {
                    var frame = _sensor.Read();
                    lock (_lock)
                    {
                        _frames.Add(frame);
                    }
                }
            }
            catch (Exception e)
            {
                lock (_lock)
                {
                    LastError = e;
                    _running = false;
                    DeviceState = AcquisitionDeviceState.Faulted;
                }
            }
        }
    }
}
