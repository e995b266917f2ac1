/*
 * Writes sessions as delimited text and reads frame data back. For saving, the file extension
 * chooses which data is written. Calibration data goes to a sensor calibration serializer;
 * ordinary frames are written as a start-time line, a header, a blank line and one row per frame.
 * Loading reads a size from the second line, then deserializes frames until the frame serializer
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BrisaVo.App.Masks;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Serializers.SensorCalibrations;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Tools.Csv;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.Serialization
{
    public class SessionCsvSerializer
    {

        private readonly IFrameCsvSerializer _frameSerializer;
        private readonly CsvWriter _csvWriter;
        private readonly SensorCalibrationCsvSerializer _sensorCsvSerializer;

        public SessionCsvSerializer(ICsvParser csvParser)
        {
            csvParser = csvParser ?? SdkServiceLocator.CsvParser();
            _csvWriter = new CsvWriter(csvParser.Delimiter);
            _frameSerializer = SdkServiceLocator
                .FrameCsvSerializerFactory()
                .Create(csvParser.Delimiter);
            _sensorCsvSerializer = new SensorCalibrationCsvSerializer(csvParser);
        }

        public void SerializeAndSave(string filepath, ISession session, FrameMask selection = null)
        {
            using (var sw = new StreamWriter(filepath))
            {
                // Paths with a CSV extension get the session's processed Data; other paths get
                // DataRaw when it exists, else Data. Lines are produced lazily while the file is
                // open, so an empty session leaves an empty file.
                ISessionData data = GetDataForSaving(filepath, session); 
                foreach (var line in Serialize(data, selection))
                {
                    sw.WriteLine(line);
                }
            }
        }

        private ISessionData GetDataForSaving(string path, ISession session)
        {
            if (FileFormat.IsCsv(path)) { return session.Data; }
            return session.DataRaw ?? session.Data;
        }

        public SessionData LoadAndDeserialize(string filename)
        {
            using (StreamReader sr = File.OpenText(filename))
            {
                // The first line is skipped. The second holds comma-separated parameters, of which
                // index 3 is read as the width and index 1 as the height; a missing or empty
                // second line raises MexException.
                sr.ReadLine();
                string line = sr.ReadLine();
                if (string.IsNullOrEmpty(line)) { throw new MexException("File is empty"); }
                var packParams = line.Split(',');

                var size = new System.Drawing.Size(int.Parse(packParams[3]), int.Parse(packParams[1]));
                var session = new SessionData(size, "N/A", BrisaVoDataUnits.Base);
                // Frames are read until the frame serializer returns null for a line, and every
                // frame is parsed with the size taken from the header.
                while (true)
                {
                    line = sr.ReadLine();
                    Frame frame = _frameSerializer.Deserialize(line, size.Height, size.Width);
                    if (frame == null)
                    {
                        break;
                    }

                    session.AddFrame(frame);
                }

                return session;
            }
        }

        public IEnumerable<string> Serialize(ISessionData session, FrameMask selection)
        {
            // Calibration session data ignores the selection and is written by the sensor
            // calibration serializer.
            if(session is CalibrationSessionData calSession)
            {
                return SerializeImpl(calSession);
            }

            return SerializeImpl(session, selection);
        }
        
        IEnumerable<string> SerializeImpl(ISessionData session, FrameMask selection)
        {
            // An empty session yields no lines at all, not even a header.
            if (session.FramesCount == 0) { yield break; }

            IDataFrame zeroFrame = session.GetFrame(0);
            var startDate = zeroFrame.TimeStamp.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            var startTime = zeroFrame.TimeStamp.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture);

            yield return "Start time: " + startDate + " " + startTime;
            // The header joins the frame number and relative time columns with the frame
            // serializer's columns for the first frame and the selection.
            yield return _csvWriter.Combine("Frame #", "Rel. time (ms)", _frameSerializer.GetHeader(zeroFrame, selection));
            yield return "";
            for (int i = 0; i < session.FramesCount; i++)
            {
                IDataFrame frame = session.GetFrame(i);
                TimeSpan timeSpan = frame.TimeStamp - zeroFrame.TimeStamp;
                // Relative time is in milliseconds with two decimals and a decimal point whatever the
                // culture: 1.5 s is 15,000,000 ticks, and 15000000 / 1e7 * 1000 = 1500.00.
                string totalMilliseconds = string.Format(CultureInfo.InvariantCulture, "{0:0.00}", timeSpan.Ticks / 1e7 * 1000.0);
                yield return _csvWriter.Combine(i.ToString(), totalMilliseconds, _frameSerializer.Serialize(frame, selection, false));
            }
        }

        IEnumerable<string> SerializeImpl(CalibrationSessionData session)
        {
            ISensorCalibration cal = session.Cal;
            if(cal == null)
            {
                // Without a calibration, nothing is written.
                return new List<string>();
            }

            // Non-empty ACTIVE and HEAL selections replace the calibration's masks before it is
            // written.
            var active = session.Selections.GetByName(DrawnMask.ACTIVE_MASK);
            if (!active.isEmpty()) { cal.ActiveMask = active; }
            
            var heal = session.Selections.GetByName(DrawnMask.HEAL_MASK);
            if (!heal.isEmpty()) { cal.HealMask = heal; }

            return _sensorCsvSerializer.Serialize(cal);
        }

    }
}
