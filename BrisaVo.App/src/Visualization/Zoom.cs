/*
 * Enlarges a sensor frame into a flat ARGB-sized int buffer of height * width, either by copying
 * each sensel into a block of pixels or by handing off to ZoomNeighbourInterpolation. That
 * interpolation needs a grid of values at sensel corners, which getBetweenSenselsFrame builds one
 * cell larger than the frame in each direction, with an overload that ignores masked-out sensels.
 * Masked-out sensels become 0 in the output.
 */
using System;
using System.Linq;
using BrisaVo.SDK.Models;
using System.Drawing;

namespace BrisaVo.App.Visualization
{
    public class Zoom
    {
        /// <summary>
        /// output must hold at least height * width values, row by row.
        /// </summary>
        public static void zoom(IDataFrame frm, int[] output, int height, int width, bool interpolate, FrameMask activeMask)
        {
            if (interpolate)
                ZoomNeighbourInterpolation.Interpolate(frm, output, height, width, activeMask);
            else
                zoomPlain(frm, output, height, width, activeMask);
        }

        /// <summary>
        /// Each sensel fills a block of howmanynew_x by howmanynew_y pixels; when the ratio is not
        /// whole, the leftover fraction carries into the next block so the row widths still add up
        /// to width.
        /// </summary>
        private static void zoomPlain(IDataFrame frm, int[] output, int height, int width, FrameMask activeMask)
        {
            double howmanynew_x = (double)width / frm.Width;
            double howmanynew_y = (double)height / frm.Height;
            double xortemp = 0, yortemp = 0;
            double xscaletemp = 0;
            int posXcount = 0, posYcount = 0;
            int newxcount = 0, newycount = 0;
            double xscale = 0, yscale = 0;
            double xdouble = 0, ydouble = 0;
            double value = 0;

            for (int sY = 0; sY < frm.Height; sY++)
            {
                for (int sX = 0; sX < frm.Width; sX++)
                {
                    int current;
                    if (activeMask != null && !activeMask.Get(sX, sY))
                        current = 0;
                    else
                        current = frm.Get(sX, sY);
                    value = 0.0;

                    yscale = Math.Min(height - posYcount - 1, howmanynew_y + yortemp - 1);
                    xscale = 0.0;
                    // Math.Min stops a block at the last pixel of the row or column, so rounding
                    // never writes past the output edge.
                    xscaletemp = Math.Min(width - posXcount - 1, howmanynew_x + xortemp - 1);
                    ydouble = value;
                    newycount = posYcount;
                    for (; ydouble <= yscale; ydouble += 1)
                    {
                        xdouble = xscale;
                        newxcount = posXcount;
                        for (; xdouble <= xscaletemp; xdouble += 1)
                        {
                            output[newycount * width + newxcount] = current;
                            newxcount += 1;
                        }
                        newycount++;
                    }
                    // Carries the unused fraction forward; with width 10 and 4 sensels the ratio
                    // is 2.5, the first block spans xdouble 0 to 1.5 (2 pixels) and leaves 0.5,
                    // the next spans 0 to 2.0 (3 pixels) and leaves 0, giving 2, 3, 2, 3 pixels.
                    xortemp = xscaletemp - xdouble + 1;
                    posXcount = newxcount;
                }
                posXcount = 0;
                xortemp = 0;
                // Every sensel of a row uses the same vertical extent, so the last one's row count
                // becomes the start of the next sensel row.
                posYcount = newycount;
                yortemp = yscale - ydouble + 1;
            }
        }

        /// <summary>
        /// Result is (Width + 1) by (Height + 1): corner points copy the corner sensels, edge
        /// points take the mean of the two sensels along the edge, and interior points the
        /// truncated mean of the four sensels around them.
        /// </summary>
        public static Frame getBetweenSenselsFrame(IDataFrame f)
        {
            Frame res = new Frame(new Size(f.Width + 1, f.Height + 1), f.TimeStamp, f.GainDelay);
            res.Scale = f.Scale;
            res.Units = f.Units;

            res.Set(0, 0, f.Get(0, 0));
            res.Set(0, res.Height - 1, f.Get(0, f.Height - 1));
            res.Set(res.Width - 1, 0, f.Get(f.Width - 1, 0));
            res.Set(res.Width - 1, res.Height - 1, f.Get(f.Width - 1, f.Height - 1));
            for (int x = 0; x < f.Width; x += Math.Max(1, f.Width - 1))
            {
                for (int y = 1; y < f.Height; y++)
                    res.Set(x, y, (ushort)((f.Get(x, y - 1) + f.Get(x, y) + 0.5) / 2));
            }

            for (int x = 1; x < f.Width; x++)
            {
                res.Set(x, 0, (ushort)((f.Get(x - 1, 0) + f.Get(x, 0) + 0.5) / 2));
                res.Set(x, res.Height - 1, (ushort)((f.Get(x - 1, f.Height - 1) + f.Get(x, f.Height - 1) + 0.5) / 2));
            }
            for (int y = 1; y < f.Height; y++)
            {
                res.Set(0, y, (ushort)((f.Get(0, y - 1) + f.Get(0, y) + 0.5) / 2));
                res.Set(res.Width - 1, y, (ushort)((f.Get(f.Width - 1, y - 1) + f.Get(f.Width - 1, y) + 0.5) / 2));
            }

            // Interior point (x, y) sits where sensels x - 1 and x meet horizontally and y - 1 and
            // y vertically.
            for (int x = 1; x < f.Width; x++)
            {
                for (int y = 1; y < f.Height; y++)
                {
                    res.Set(x, y, (ushort)((f.Get(x - 1, y - 1) +
                                            f.Get(x - 1, y) +
                                            f.Get(x, y - 1) +
                                            f.Get(x, y)) / 4));
                }
            }

            return res;
        }

        /// <summary>
        /// Same corner grid, but edges and interior average only sensels the mask marks active;
        /// corner points still copy their sensels unconditionally. activeMask must not be null.
        /// </summary>
        public static Frame getBetweenSenselsFrame(IDataFrame f, FrameMask activeMask)
        {
            Frame res = new Frame(new Size(f.Width + 1, f.Height + 1), f.TimeStamp, f.GainDelay);
            res.Scale = f.Scale;
            res.Units = f.Units;

            res.Set(0, 0, f.Get(0, 0));
            res.Set(0, res.Height - 1, f.Get(0, f.Height - 1));
            res.Set(res.Width - 1, 0, f.Get(f.Width - 1, 0));
            res.Set(res.Width - 1, res.Height - 1, f.Get(f.Width - 1, f.Height - 1));
            for (int x = 1; x < f.Width; x++)
            {
                res.Set(x, 0, average2(f, activeMask, x - 1, 0, x, 0));
                res.Set(x, res.Height - 1, average2(f, activeMask, x - 1, f.Height - 1, x, f.Height - 1));
            }

            for (int y = 1; y < f.Height; y++)
            {
                res.Set(0, y, average2(f, activeMask, 0, y - 1, 0, y));
                res.Set(res.Width - 1, y, average2(f, activeMask, f.Width - 1, y - 1, f.Width - 1, y));
            }

            for (int x = 1; x < f.Width; x++)
            {
                for (int y = 1; y < f.Height; y++)
                {
                    double sum = 0.0;
                    int num = 0;
                    if (activeMask.Get(x - 1, y - 1)) { sum += f.Get(x - 1, y - 1); num++; }
                    if (activeMask.Get(x - 1, y)) { sum += f.Get(x - 1, y); num++; }
                    if (activeMask.Get(x, y - 1)) { sum += f.Get(x, y - 1); num++; }
                    if (activeMask.Get(x, y)) { sum += f.Get(x, y); num++; }
                    // Mean of the active neighbours rounded half up, so active values 3 and 4 give
                    // 3.5 + 0.5, stored as 4.
                    res.Set(x, y, (ushort)(num == 0 ? 0 : sum / num + 0.5));
                }
            }

            return res;
        }

        /// <summary>
        /// Mean of the two sensels if both are active, the active one alone if only one is,
        /// otherwise 0.
        /// </summary>
        private static ushort average2(IDataFrame f, FrameMask m, int x1, int y1, int x2, int y2)
        {
            if (m.Get(x1, y1) && m.Get(x2, y2))
                return (ushort)((f.Get(x1, y1) + f.Get(x2, y2)) / 2);
            else if (m.Get(x1, y1))
                return f.Get(x1, y1);
            else if (m.Get(x2, y2))
                return f.Get(x2, y2);
            else
                return 0;
        }
    }
}
