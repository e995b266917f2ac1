/*
 * Wraps a recorded session's processed and raw frame data in one object with a current frame
 * index, a display name and a formula pack. Each constructor fills Data, DataRaw and Device and
 * then calls FormulaPack.Init, so formulas always see a populated session. AcceptStore repeats
 * that step when a store arrives later. Remove and Copy act on both data sets, and AcceptFrames
 * hands new frames to the store before it recalculates the formulas.
 */
using System;
using System.Collections.Generic;
using BrisaVo.SDK.Models;
using System.Drawing;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.App.Sessions;
using BrisaVo.App.Tools;
using ZENREVEX.Application.AppCore.Formula;

namespace ZENREVEX.Application.AppCore.Sessions
{
    public class Session : ISession, ISessionStore
    {
        private ISessionStore _store;
        private string _name;

        /// <summary>
        /// Every public constructor runs this first, so Id and FormulaPack exist before data is
        /// assigned and Init is called.
        /// </summary>
        protected Session()
        {
            Id = ModelIdGenerator.Generate<Session>();
            FormulaPack = Di.Get<IFormulaPack>();
        }

        public Session(ISessionData data) : this()
        {
            Data = data;
            // DataRaw stays null unless the given data is in original units; in that case both
            // properties point at the same object.
            if (data.Units == BrisaVoDataUnits.Original)
            {
                DataRaw = data;
            }
            Device = data.Device;
            SetName(data.Name); 
            FormulaPack.Init(this);
        }

        public Session(ISessionData dataRaw, ISessionData dataProcessed) : this()
        {
            DataRaw = dataRaw;
            // A null processed set falls back to the raw set.
            Data = dataProcessed ?? dataRaw;
            Device = Data.Device;
            SetName(Data.Name);
            FormulaPack.Init(this);
        }

        public Session(IMexDevice device, ISessionStore store, string name) : this()
        {
            // AcceptFrames forwards incoming frames to the kept store; sessions built by the other
            // constructors have no store.
            _store = store;
            Data = store.Data;
            DataRaw = store.DataRaw;
            Device = device;
            SetName(name);
            FormulaPack.Init(this);
        }

        #region ISession

        public int Id { get; }

        public ISessionData Data { get; private set; }

        public ISessionData DataRaw { get; private set; }

        public double Scale => Data.FramesCount == 0 ? 0 : Data.GetFrame(0).Scale;

        public IFormulaPack FormulaPack { get; }

        public IMexDevice Device { get; private set; }

        public string PathToVideo { get; set; }

        public int CurrentFrameNo { get; set; } = 0;

        public bool IsSaved { get; set; } = false;

        public int FramesCount => Data.FramesCount;

        public DrawnMaskCollection Masks => Data.Selections;

        public BrisaVoDataUnits DataUnits => Data.Units;

        public Size FrameSize => Data.FrameSize; 

        public string Name
        {
            get => _name;
            set => SetName(value);
        } 

        public double GetDurationInSec()
        {
            if (FramesCount < 2)
            {
                return 0;
            }
            return GetFrameInfo(FramesCount - 1).TimeStamp.Subtract(GetFrameInfo(0).TimeStamp).TotalSeconds;
        }

        /// <summary>
        /// Binary search over frame timestamps measured from the first frame: returns the index
        /// whose offset equals the time exactly, otherwise the final value of finish (the last frame
        /// at or before the time, or 0 when the time comes before every frame). Example with
        /// frames at 0, 1, 2 and 3 s and a time of 1.5 s: center 1 (1 s) moves start to 2, center 2
        /// (2 s) moves finish to 1, the loop ends and 1 is returned.
        /// </summary>
        public int FindFrameNoByTime(double timeInSessionSec)
        {
            if (Data == null || Data.FramesCount < 2)
            {
                return 0;
            }

            int start = 0;
            int finish = Data.FramesCount - 1;
            var sessionStart = Data.GetFrameInfo(0).TimeStamp;
            while (start <= finish)
            {
                int center = start + (finish - start) / 2;
                double secs = (Data.GetFrameInfo(center).TimeStamp - sessionStart).TotalSeconds;
                if (secs > timeInSessionSec)
                {
                    finish = center - 1;
                }
                else if (secs < timeInSessionSec)
                {
                    start = center + 1;
                }
                else
                {
                    return center;
                }
            }
            return Math.Max(finish, 0);
        }

        public void AcceptStore(ISessionStore store)
        {
            _store = store;
            DataRaw = store.DataRaw;
            // Processed data falls back to raw, and the device is read again from the data before
            // the formulas are set up against the new data.
            Data = store.Data ?? DataRaw;
            Device = Data.Device;
            FormulaPack.Init(this);
        }

        public IDataFrame GetFrame() => Data.GetFrame(CurrentFrameNo);

        public IList<IDataFrame> GetFrames(Range range) => Data.GetFrames(range);

        public DateTime GetStartTime() => GetFrameInfo(0).TimeStamp;

        public ISession Copy(Range range)
        {
            // Both sets (the raw one when there is one) are cut to the same range; the two-data
            // constructor then takes the copy's name from the processed set and gives it a new Id.
            var dataRaw = DataRaw?.Copy(range);
            var data = Data.Copy(range);
            return new Session(dataRaw, data);
        }

        private void SetName(string name)
        {
            // Null becomes N/A, and the name is written into both data sets so they match the
            // session.
            name = name ?? "N/A";
            _name = name;
            if (Data != null)
            {
                Data.Name = name;
            }
            if (DataRaw != null)
            {
                DataRaw.Name = name;
            }
        }

        public void Remove(Range range)
        {
            Data.RemoveRange(range);
            // When Data and DataRaw are the same object, a second removal would cut the range
            // twice.
            if (DataRaw != null && !ReferenceEquals(Data, DataRaw))
            {
                DataRaw.RemoveRange(range);
            }
            // Keeps the cursor inside the shortened session; if every frame was removed it becomes
            // -1.
            if (CurrentFrameNo >= FramesCount)
            {
                CurrentFrameNo = FramesCount - 1;
            }
        }
         
        #endregion

        #region ISessionStore

        public void AcceptFrames(IEnumerable<IDataFrame> frames)
        {
            // Needs a store, which only the device constructor or AcceptStore supplies; formulas
            // are recalculated after the frames are in.
            _store.AcceptFrames(frames);
            FormulaPack.Calc();
        }
         
        public IDataFrame GetFrame(int index) => Data.GetFrame(index);

        public IDataFrameInfo GetFrameInfo(int frameNumber) => Data.GetFrameInfo(frameNumber);

        #endregion

        public bool Equals(ISession other)
        {
            return other != null && other.Id == Id && other.FramesCount == FramesCount;
        }

        public override string ToString()
        {
            return $"{FramesCount} - {CurrentFrameNo}";
        }
    }
}
