/*
 * Checks the app's frame arithmetic against hand-computed numbers: centre of gravity over a mask,
 * block and interpolated zoom into an int buffer, and the calibration palette's colour bands. Each
 * test builds a small frame with NewFrame, sets a few cells, runs one calculator and compares the
 * result.
 */
using System;
using System.Drawing;
using BrisaVo.App.Formulas;
using BrisaVo.App.Masks;
using BrisaVo.App.Settings;
using BrisaVo.App.Visualization;
using BrisaVo.SDK.Models;
using Xunit;

namespace Backend.Tests.Library
{
    public class FrameMathTests
    {
        /// <summary>
        /// Builds a frame with Scale 1 and pressure units and sets only the listed cells; the zoom
        /// tests expect unset cells to read as zero.
        /// </summary>
        private static Frame NewFrame(int width, int height, params (int x, int y, ushort v)[] values)
        {
            var frame = new Frame(new Size(width, height), DateTime.Now, 0) { Scale = 1, Units = BrisaVoDataUnits.Pressure };
            foreach (var (x, y, v) in values)
            {
                frame.Set(x, y, v);
            }
            return frame;
        }

        [Fact]
        public void CentreOfGravityIsTheWeightedMean()
        {
            // Weights 30 at x=1 and 10 at x=3 give (30*1 + 10*3) / 40 = 1.5; both cells sit on row
            // 1, so Y is 1.
            var frame = NewFrame(4, 4, (1, 1, 30), (3, 1, 10));
            var cog = new CogCalculator().Calc(frame, DrawnMask.CreateFullFrameMask(new Size(4, 4)), 0);
            Assert.Equal(1.5, cog.X, 6);
            Assert.Equal(1, cog.Y, 6);
        }

        [Fact]
        public void CentreOfGravityOfAMaskInColumnZeroStaysThere()
        {
            // A single loaded cell is its own weighted mean, so a mask in column 0 must give
            // exactly X=0.
            var frame = NewFrame(10, 10, (0, 5, 100));
            var mask = DrawnMask.CreateSenselMask(new Size(10, 10), new Point(0, 5));
            var cog = new CogCalculator().Calc(frame, mask, 0);
            Assert.Equal(0, cog.X, 6);
            Assert.Equal(5, cog.Y, 6);
        }

        [Fact]
        public void LightFrameOrEmptyMaskFallBack()
        {
            var frame = NewFrame(4, 2, (1, 0, 1), (3, 0, 1));
            var mask = DrawnMask.CreateFullFrameMask(new Size(4, 2));

            // Total weight is 2, below the minimum of 5, so no weighted mean is used: the expected
            // result is (4-1)/2, (2-1)/2 = 1.5, 0.5 rather than the mean 2, 0.
            var belowMinimum = new CogCalculator().Calc(frame, mask, 5);
            // A mask built from size, colour and name has no cells set; the expected fallback is
            // 4/2, 2/2 = 2, 1.
            var emptyMask = new CogCalculator().Calc(frame, new DrawnMask(new Size(4, 2), Color.Red, "e"), 0);

            Assert.Equal(1.5, belowMinimum.X, 6);
            Assert.Equal(0.5, belowMinimum.Y, 6);
            Assert.Equal(2, emptyMask.X, 6);
            Assert.Equal(1, emptyMask.Y, 6);
        }

        [Fact]
        public void PlainZoomCopiesEachSenselIntoItsBlockAndBlanksMaskedCells()
        {
            var frame = NewFrame(2, 1, (0, 0, 5), (1, 0, 9));
            // The expected arrays show that the third argument of zoom is the output height and
            // the fourth is the output width, so this buffer is 5 wide and 2 high.
            var output = new int[5 * 2];
            var mask = DrawnMask.CreateSenselMask(new Size(2, 1), new Point(1, 0));

            Zoom.zoom(frame, output, 2, 5, false, null);
            // Five output columns over two sensels: sensel 0 fills columns 0-1 and sensel 1 fills
            // columns 2-4, on both rows.
            Assert.Equal(new[] { 5, 5, 9, 9, 9, 5, 5, 9, 9, 9 }, output);

            Zoom.zoom(frame, output, 2, 5, false, mask);
            // The mask covers only sensel (1,0), so the block of sensel 0, which lies outside it,
            // is written as 0.
            Assert.Equal(new[] { 0, 0, 9, 9, 9, 0, 0, 9, 9, 9 }, output);
        }

        [Fact]
        public void InterpolatedZoomShadesBetweenSensels()
        {
            var frame = NewFrame(2, 2, (0, 0, 0), (1, 0, 8), (0, 1, 8), (1, 1, 16));
            var output = new int[4 * 4];

            Zoom.zoom(frame, output, 4, 4, true, null);

            // Each output cell here equals 2x + 2y. The bottom-right cell is 12, not the 16 of the
            // last sensel.
            Assert.Equal(new[] { 0, 2, 4, 6, 2, 4, 6, 8, 4, 6, 8, 10, 6, 8, 10, 12 }, output);

            var column = NewFrame(1, 2, (0, 1, 8));
            var columnOutput = new int[2 * 4];
            Zoom.zoom(column, columnOutput, 4, 2, true, null);
            // With a one-column frame, values rise 0, 2, 4, 6 down the rows and are copied across
            // both output columns.
            Assert.Equal(new[] { 0, 0, 2, 2, 4, 4, 6, 6 }, columnOutput);
        }

        [Fact]
        public void LinearPaletteMapsTheRangeOntoTenBands()
        {
            // The default calibration palette spans 0 to 100.
            var palette = new SessionPlayerSettings().PaletteCal;
            int band(double v) => palette.getArgbColor(v);

            Assert.Equal(0, palette.MinValue);
            Assert.Equal(100, palette.MaxValue);
            Assert.Equal(Color.White.ToArgb(), band(0));
            // 31 and 40 fall in the same band and 41 in the next, so the bands are ten units wide
            // over the range.
            Assert.Equal(band(31), band(40));
            Assert.NotEqual(band(40), band(41));
            Assert.Equal(Color.Red.ToArgb(), band(100));
            // Values above the maximum take the top band's red, and values below the minimum take
            // the white of 0.
            Assert.Equal(band(100), band(500));
            Assert.Equal(band(0), band(-3));

            // setRange rescales the bands, so 0.8 is now the top of the range and maps to red.
            palette.setRange(0, 0.8);
            Assert.Equal(Color.Red.ToArgb(), band(0.8));
        }
    }
}
