/*
 * Tests DrawnMask and DrawnMaskCollection on a 4x3 grid. It covers the factory masks, joining
 * active masks with OR, the fallback when no mask is active, picking the next default colour,
 * cutting a sub-rectangle and copying a mask under a new colour and name.
 */
using System.Drawing;
using System.Linq;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using Xunit;

namespace Backend.Tests.Library
{
    public class MaskTests
    {
        private static readonly Size _size = new Size(4, 3);

        [Fact]
        public void FullFrameMaskCoversEveryCellAndSenselMaskOne()
        {
            var full = DrawnMask.CreateFullFrameMask(_size);
            var sensel = DrawnMask.CreateSenselMask(_size, new Point(2, 1));

            // The full-frame mask sets every cell but is inactive. A sensel mask sets one cell, is
            // active, and is named with coordinates plus one: point (2,1) becomes "Sensel Mask
            // (3x2)".
            Assert.All(full.GetArray(), Assert.True);
            Assert.Equal(DrawnMask.FULL_FRAME_MASK, full.Name);
            Assert.False(full.Active);
            Assert.Equal(1, sensel.GetArray().Count(x => x));
            Assert.True(sensel.Get(2, 1) && sensel.Active && sensel.IsSenselMask());
            Assert.Equal("Sensel Mask (3x2)", sensel.Name);
        }

        [Fact]
        public void OrAndActiveSelectionJoinTheActiveMasks()
        {
            var a = DrawnMask.CreateSenselMask(_size, new Point(0, 0));
            var b = DrawnMask.CreateSenselMask(_size, new Point(3, 2));
            var idle = DrawnMask.CreateSenselMask(_size, new Point(1, 1));
            idle.Active = false;
            var masks = new DrawnMaskCollection(a);
            masks.Add(b);
            masks.Add(idle);

            // The selection is the union of active masks only; idle is left out, so two cells are
            // set.
            var selection = masks.GetActiveSelection();
            Assert.True(selection.Get(0, 0) && selection.Get(3, 2));
            Assert.Equal(2, selection.GetArray().Count(x => x));

            // Or merges the other mask's cells whatever that mask's Active flag.
            a.Or(idle);
            Assert.True(a.Get(1, 1));
        }

        [Fact]
        public void ActiveListFallsBackToTheFirstMask()
        {
            var full = DrawnMask.CreateFullFrameMask(_size);
            var masks = new DrawnMaskCollection(full);

            // The full-frame mask is inactive, yet GetActive returns it alone: with no active
            // mask, the first mask is used. An empty collection has no selection at all.
            Assert.Same(full, masks.GetActive().Single());
            Assert.Null(new DrawnMaskCollection().GetActiveSelection());
        }

        [Fact]
        public void NextColourIsTheFirstUnusedDefault()
        {
            var masks = new DrawnMaskCollection(new DrawnMask(_size, Color.Brown, "a"));
            // Green is the first default colour not taken by the Brown mask; once Green is taken,
            // Magenta follows.
            Assert.Equal(Color.Green, masks.GetNextColor());
            masks.Add(new DrawnMask(_size, Color.Green, "b"));
            Assert.Equal(Color.Magenta, masks.GetNextColor());
        }

        [Fact]
        public void CutReturnsTheSubRectangle()
        {
            var mask = DrawnMask.CreateSenselMask(_size, new Point(2, 1));

            // Offset (1,1) and size 2x2 cover columns 1-2 and rows 1-2. The set cell (2,1) moves
            // to (1,0), which is index 1 in row order.
            var cut = mask.applyOffsetAndCut(new Point(1, 1), new Size(2, 2));

            Assert.Equal(new Size(2, 2), cut.Size);
            Assert.Equal(new[] { false, true, false, false }, cut.GetArray());
            // A zero offset with the full size returns the same instance, not a copy.
            Assert.Same(mask, mask.applyOffsetAndCut(Point.Empty, _size));
        }

        [Fact]
        public void CutOutsideTheFrameThrows()
        {
            var mask = DrawnMask.CreateFullFrameMask(_size);
            // A negative offset lies outside the frame and throws MxWrongFrameSizeException.
            Assert.Throws<MxWrongFrameSizeException>(() => mask.applyOffsetAndCut(new Point(-1, 1), new Size(2, 2)));
        }

        [Fact]
        public void CopyWithColourAndNameKeepsThem()
        {
            var source = new DrawnMask(_size, Color.Brown, "A");
            source.Set(1, 2, true);

            // The copy keeps the source's cells but takes the new colour and name.
            var copy = new DrawnMask(source, Color.Red, "B");

            Assert.Equal(Color.Red, copy.Color);
            Assert.Equal("B", copy.Name);
            Assert.True(copy.Get(1, 2));
        }
    }
}
