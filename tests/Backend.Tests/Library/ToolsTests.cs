/*
 * Tests small utilities: the JSON serializer's exact output, Throttler's collapsing of bursts and
 * dropping on Stop, TrackPoint's timing report after Reset, the formats and ordering of the id
 * generators, and inclusive integer and double ranges.
 */
using System;
using System.Linq;
using System.Threading;
using BrisaVo.App.Models;
using BrisaVo.App.Serialization;
using BrisaVo.App.Tools;
using BrisaVo.App.Tools.Logs;
using Xunit;

namespace Backend.Tests.Library
{
    public class ToolsTests
    {
        public class Args
        {
            public string Serial { get; set; }
            public int Weight { get; set; }
        }

        [Fact]
        public void JsonSerializerRoundTrips()
        {
            var serializer = new JsonSerializer();
            var bytes = serializer.ToBytes(new Args { Serial = "0123", Weight = 70 });
            // Properties are written in declared order with no whitespace.
            Assert.Equal("{\"Serial\":\"0123\",\"Weight\":70}", System.Text.Encoding.UTF8.GetString(bytes));
            Assert.Equal(70, serializer.Deserialize<Args>(bytes).Weight);
        }

        [Fact]
        public void ThrottlerCollapsesABurstIntoOneCall()
        {
            var calls = 0;
            // Twenty events within the 100 ms window must produce exactly one action call.
            var throttler = Throttler.Create(() => Interlocked.Increment(ref calls), 100);

            for (var i = 0; i < 20; i++)
            {
                throttler.HandleEvent();
            }
            // Waits up to 5 s for the first call, then 300 ms more to show that no second call
            // follows.
            SpinWait.SpinUntil(() => Volatile.Read(ref calls) > 0, 5000);
            Thread.Sleep(300);
            Assert.Equal(1, calls);

            // An event followed by Stop inside the window is dropped, so the count stays at 1.
            throttler.HandleEvent();
            throttler.Stop();
            Thread.Sleep(250);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void TrackPointCountsAndResetsItsMaximum()
        {
            var point = new TrackPoint();
            point.Start();
            Thread.Sleep(60);
            point.Stop();
            // Reset clears the count and the maximum, so the 60 ms first run is not in the report.
            point.Reset();
            point.Start();
            point.Stop();

            var report = point.GetFullReport();
            Assert.StartsWith("Count=1 ", report);
            // The report is space-separated Key=value fields: field 1 is the elapsed time with an
            // "s" suffix and field 3 is the maximum.
            var elapsed = double.Parse(report.Split(' ')[1].Split('=')[1].TrimEnd('s'));
            var max = double.Parse(report.Split(' ')[3].Split('=')[1]);
            Assert.True(max <= elapsed, report);
        }

        [Fact]
        public void IdGeneratorsGiveUrlSafeAndIncreasingIds()
        {
            var ids = Enumerable.Range(0, 50).Select(x => IdGenerator.NextId()).ToList();
            // Each id is 22 characters drawn from letters, digits, underscore and hyphen, and all
            // 50 differ.
            Assert.All(ids, x => Assert.Matches("^[A-Za-z0-9_-]{22}$", x));
            Assert.Equal(50, ids.Distinct().Count());

            // Ids keep growing across calls, even for different type arguments.
            var first = ModelIdGenerator.Generate<ToolsTests>();
            Assert.True(ModelIdGenerator.Generate<string>() > first);
        }

        [Fact]
        public void RangesCountJoinAndBound()
        {
            // Both ends are inclusive, so 2..5 counts 4. Join takes the lowest start and the
            // highest end and ignores Empty; joining only Empty stays empty.
            var range = new Range(2, 5);
            Assert.Equal(4, range.Count);
            Assert.True(range.Has(2) && range.Has(5) && !range.Has(6));
            Assert.Equal(0, Range.Empty.Count);
            Assert.Equal(new Range(1, 9), Range.Join(new[] { new Range(4, 9), Range.Empty, new Range(1, 3) }));
            Assert.True(Range.Join(new[] { Range.Empty }).IsEmpty);

            var band = new RangeD(0.1, 0.3);
            // Both bounds count as inside. 0.1 + 0.2 as a double is slightly above 0.3 yet still
            // passes, so the upper check allows for rounding.
            Assert.True(band.IsBetween(0.1) && band.IsBetween(0.1 + 0.2) && !band.IsBetween(0.31));
            Assert.Equal(0.2, band.GetDifference(), 9);
        }
    }
}
