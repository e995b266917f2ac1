// Stand-in for the device maker's SDK: the sensor hardware on its serial port, simulated. The ports and
// serial numbers come from the environment variable BRISAVO_SIMULATED_DEVICES, entries "port=serial"
// separated by ';', e.g. "COM3=0123;COM4=0456"; unset or empty, there are none. A sensor yields a frame
// every 1/fps seconds: a load circling the mat once every 4 seconds, raw values up to 1000 falling off
// from its centre. A port taken out of the setting while it is read fails like an unplugged device.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Devices
{
    public class SimulatedSensor
    {
        public const string Setting = "BRISAVO_SIMULATED_DEVICES";

        private readonly string _port;
        private readonly Size _frameSize;
        private readonly int _fps;
        private readonly DateTime _start = DateTime.Now;
        private long _count;

        private SimulatedSensor(string port, Size frameSize, int fps)
        {
            _port = port;
            _frameSize = frameSize;
            _fps = Math.Max(1, fps);
        }

        /// <summary>
        /// Port to serial number, as the setting gives them.
        /// </summary>
        public static IDictionary<string, string> Ports()
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in (Environment.GetEnvironmentVariable(Setting) ?? "").Split(';'))
            {
                var parts = entry.Split('=');
                if (parts.Length == 2 && parts[0].Trim().Length > 0)
                {
                    result[parts[0].Trim()] = parts[1].Trim();
                }
            }
            return result;
        }

        public static SimulatedSensor Open(string port, Size frameSize, int fps)
        {
            if (port == null || !Ports().ContainsKey(port))
            {
                throw new IOException($"The port '{port}' does not exist.");
            }
            return new SimulatedSensor(port, frameSize, fps);
        }

        /// <summary>
        /// Waits for the sensor's next frame and returns it.
        /// </summary>
        public Frame Read()
        {
            var wait = _start.AddSeconds((double)_count / _fps) - DateTime.Now;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
            if (!Ports().ContainsKey(_port))
            {
                throw new IOException($"The device on port '{_port}' does not answer.");
            }
            _count++;

            var frame = new Frame(_frameSize, DateTime.Now, 0);
            var data = frame.GetArray();
            var angle = 2 * Math.PI * _count / (_fps * 4.0);
            var centreX = (_frameSize.Width - 1) / 2.0 * (1 + 0.5 * Math.Cos(angle));
            var centreY = (_frameSize.Height - 1) / 2.0 * (1 + 0.5 * Math.Sin(angle));
            var radius = Math.Max(1, Math.Min(_frameSize.Width, _frameSize.Height) / 4.0);
            for (var y = 0; y < _frameSize.Height; y++)
            {
                for (var x = 0; x < _frameSize.Width; x++)
                {
                    var distance = ((x - centreX) * (x - centreX) + (y - centreY) * (y - centreY)) / (radius * radius);
                    data[y * _frameSize.Width + x] = (ushort)(distance < 1 ? 1000 * (1 - distance) : 0);
                }
            }
            return frame;
        }
    }
}
