/*
 * Reads and writes session files. Save writes one session's data with the SDK binary serializer.
 * Loading picks a reader by file extension (binary session, CSV, calibration, or a pack of several
 * sessions), wraps each result in a Session, and names it and finds its video from the file path.
 * The callback Load reports each session as it is built and sends any exception to onError, while
 * the single-file Load returns the first session and lets exceptions escape.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Tools;
using ZENREVEX.Application.AppCore.Localization;
using ZENREVEX.Application.AppCore.Serialization;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.Files
{
    public class SessionFile
    {
        private readonly IBinarySerializer _binarySerializer;
        private readonly SessionCsvSerializer _csvSerializer;

        public SessionFile(SessionCsvSerializer sessionCsvSerializer)
        {
            _binarySerializer = SdkServiceLocator.Serializer();
            _csvSerializer = sessionCsvSerializer;
        }

        public void Save(string filename, ISession session)
        {
            // Raw data is preferred, but when the chosen set has zero frames the calibrated Data
            // is written instead.
            var dataToSave = session.DataRaw ?? session.Data;
            if (dataToSave.FramesCount == 0)
            {
                dataToSave = session.Data;
            }

            using (var file = File.Create(filename))
            {
                _binarySerializer.Serialize(file, dataToSave);
            }
        }

        public void Load(IEnumerable<string> filepaths, Action<ISession> whenSessionLoaded, Action<Exception> onError)
        {
            // Each file is loaded on its own, so a failing file reports through onError and the
            // remaining files are still tried.
            foreach (var item in filepaths)
            {
                Load(item, whenSessionLoaded, onError);
            }
        }

        public void Load(string filepath, Action<ISession> whenSessionLoaded, Action<Exception> onError)
        {
            try
            {
                var sessionsData = Open(filepath);
                // An exception thrown by the callback itself also reaches onError and stops the
                // remaining sessions of that file.
                sessionsData.ToList().ForEach(x =>
                {
                    var session = new Session(x);
                    PrepareSession(session, filepath);
                    whenSessionLoaded(session);
                });
            }
            catch (Exception e)
            {
                onError(e);
            }
        }

        public ISession Load(string filepath)
        {
            // Only the first data set is used, and an empty pack passes null to the Session
            // constructor. Unlike the callback overload, sensor calibration is not switched on
            // here.
            var sessionData = Open(filepath).FirstOrDefault();
            var session = new Session(sessionData);
            UpdateFilePaths(session, filepath);
            return session;
        }

        private void PrepareSession(ISession session, string filepath)
        {
            // Every session loaded through the callback overloads gets sensor calibration switched
            // on in its device settings.
            session.Device.Settings.UseSensorCalibration = true;
            UpdateFilePaths(session, filepath);
        }

        private void UpdateFilePaths(ISession session, string filepath)
        {
            // The video is looked up beside the session file, so PathToVideo becomes null when no
            // .avi or .mp4 is found.
            session.PathToVideo = VideoFile.FindVideoFileByPath(filepath);
            session.Name = Path.GetFileNameWithoutExtension(filepath);
        }

        private IEnumerable<ISessionData> Open(string filepath)
        {
            if (File.Exists(filepath) == false)
            {
                throw new FileNotFoundException();
            }

            // The checks run in this order and the first match wins. The .Mxs and .Mxc tests use
            // case-sensitive EndsWith, and unknown extensions end in a localized WarningException.
            if (filepath.EndsWith($".{FileFormat.Mxs}"))
            {
                return new ISessionData[] { openBinary(filepath) };
            }

            if (FileFormat.IsCsv(filepath))
            {
                return new[] { _csvSerializer.LoadAndDeserialize(filepath) };
            }

            if (filepath.EndsWith($".{FileFormat.Mxc}"))
            {
                return new ISessionData[] { openCalibration(filepath) };
            }

            if (filepath.EndsWith($".{FileFormat.Spd}"))
            {
                return openSessionPack(filepath);
            }

            throw new WarningException(Lang.Message.FileCannotBeOpen(filepath));
        }

        /// <summary>
        /// A pack is read as a series of marker bytes. Marker 1 means one serialized session data
        /// follows at the current position. Any other byte is skipped, and reading continues until
        /// the end of the stream.
        /// </summary>
        private IEnumerable<ISessionData> openSessionPack(string filepath)
        {
            var result = new List<ISessionData>();
            using (var stream = File.OpenRead(filepath))
            {
                int marker;
                while ((marker = stream.ReadByte()) >= 0)
                {
                    switch (marker)
                    {
                        case 1:
                            // The deserializer has to stop right after its record; otherwise the
                            // next marker read would land inside a record.
                            result.Add(load(stream));
                            break;
                    }
                }
            }

            return result;
        }

        private ISessionData openCalibration(string filepath)
        {
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                var calibration =
                    (BrisaVo.SDK.Calibration.ISensorCalibration)_binarySerializer.Deserialize(stream);
                // Calibration files hold an ISensorCalibration, which is wrapped so it can be
                // handled as session data named after the file.
                return new CalibrationSessionData(calibration) { Name = Path.GetFileNameWithoutExtension(filepath) };
            }
        }

        private ISessionData openBinary(string filepath)
        {
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                return load(stream);
            }
        }

        private ISessionData load(Stream stream)
        {
            return (ISessionData)_binarySerializer.Deserialize(stream);
        }
    }
}
