/*
 * Enlarges a frame with bilinear shading: each sensel cell is painted as a block whose four
 * corners take the corner-grid values from Zoom.getBetweenSenselsFrame. Block sizes and the
 * carried fraction follow the same scheme as Zoom.zoomPlain, and pixels are written through a
 * pinned pointer into output.
 */
using System;
using System.Linq;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Visualization
{
    class ZoomNeighbourInterpolation
    {
        public static unsafe void Interpolate(IDataFrame frm, int[] output, int height, int width, FrameMask activeMask)
        {
            double howmanynew_x = (double)width / frm.Width;
            double howmanynew_y = (double)height / frm.Height;
            double square = howmanynew_x * howmanynew_y;
            double xortemp = 0, yortemp = 0;
            double xscaletemp = 0, yscaletemp = 0;
            int posXcount = 0, posYcount = 0;
            int newYcount = 0;
            double xscale = 0, yscale = 0;
            double xdouble = 0, ydouble = 0;
            double v, v2;
            // Writes through the pointer are not bounds-checked, so output must have at least
            // height * width elements; the Math.Min clamps keep each block inside its row.
            fixed (int* pOutput = output)
            {
                // The corner grid is one larger than the frame, so looping to Height - 1 and Width
                // - 1 visits exactly one cell per sensel.
                Frame cornerFrame = (activeMask == null ? Zoom.getBetweenSenselsFrame(frm) : Zoom.getBetweenSenselsFrame(frm, activeMask));
                for (int gSY = 0; gSY < cornerFrame.Height - 1; gSY++)
                {
                    for (int gSX = 0; gSX < cornerFrame.Width - 1; gSX++)
                    {
                        int a = cornerFrame.Get(gSX, gSY);
                        int b = cornerFrame.Get(gSX + 1, gSY);
                        int c = cornerFrame.Get(gSX, gSY + 1);
                        int d = cornerFrame.Get(gSX + 1, gSY + 1);
                        yscaletemp = Math.Min(height - posYcount - 1, howmanynew_y + yortemp - 1);
                        xscaletemp = Math.Min(width - posXcount - 1, howmanynew_x + xortemp - 1);

                        // The mask is indexed by the sensel under this cell; inactive cells are
                        // filled with 0.
                        if (activeMask == null || activeMask.Get(gSX, gSY))
                        {
                            // xscale and yscale stay zero, so v reduces to a and v2 to (c - a) /
                            // howmanynew_y, the step per output row down the left edge.
                            v = a * (howmanynew_x - xscale) * (howmanynew_y - yscale) +
                                b * xscale * (howmanynew_y - yscale) +
                                c * (howmanynew_x - xscale) * yscale +
                               d * xscale * yscale;
                            v /= square;
                            v2 = -a * (howmanynew_x - xscale) - b * xscale + c * (howmanynew_x - xscale) + d * xscale;
                            v2 /= square;
                            double xportemp = v;
                            newYcount = posYcount;
                            for (ydouble = 0; ydouble <= yscaletemp; ydouble++)
                            {
                                int* pRes = pOutput + (newYcount * width + posXcount);
                                double xportemp2 = xportemp;

                                // Horizontal step for this row, blending the top slope (b - a) and
                                // bottom slope (d - c); with a 2 by 2 block and a, b, c, d = 0, 4,
                                // 8, 12 the rows come out 0, 2 and 4, 6.
                                double ff = (-a * (howmanynew_y - ydouble) +
                                   b * (howmanynew_y - ydouble) -
                                   c * ydouble +
                                   d * ydouble) / square;
                                for (xdouble = 0; xdouble <= xscaletemp; xdouble++)
                                {
                                    *(pRes++) = (int)(xportemp2 + 0.5);
                                    xportemp2 += ff;
                                }
                                xportemp += v2;
                                newYcount++;
                            }
                        }
                        else
                        {
                            newYcount = posYcount;
                            for (ydouble = 0; ydouble <= yscaletemp; ydouble++)
                            {
                                int* pRes = pOutput + (newYcount * width + posXcount);
                                for (xdouble = 0; xdouble <= xscaletemp; xdouble++)
                                {
                                    *(pRes++) = 0;
                                }
                                newYcount++;
                            }
                        }

                        xortemp = xscaletemp - xdouble + 1;
                        // Advances by the number of pixels just written: an extent of 1.5 adds 2,
                        // an extent of 2.0 adds 3.
                        posXcount += (int)(xscaletemp - xscale + 1);
                    }
                    posXcount = 0;
                    xortemp = 0;
                    posYcount = newYcount;
                    yortemp = yscaletemp - ydouble + 1;
                }
            }
        }
    }
}
