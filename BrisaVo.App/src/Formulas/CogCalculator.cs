/*
 * Finds the centre of gravity of the cells a mask selects, weighting each cell's coordinates by
 * its frame value. With no selected cells it returns the frame centre. With a zero total weight it
 * returns the plain average position of the selected cells. Pressure frames whose scaled total
 * weight is below the given minimum are forced onto that zero-weight path.
 */
using BrisaVo.App.Models;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Formulas
{
    public class CogCalculator
    {
        public PointD Calc(IDataFrame frame, FrameMask mask, double minimalTotalWeight)
        {
            double sum = 0;
            double sumX = 0;
            double sumY = 0;

            int x = 0;
            int y = 0;
            int count = 0;

            var array = frame.GetArray();
            var maskArr = mask.GetArray();
            var width = frame.Width;
            var height = frame.Height;
            for (var yCoord = 0; yCoord < height; yCoord++)
            {
                for (var xcoor = 0; xcoor < width; xcoor++)
                {
                    if (maskArr[yCoord * width + xcoor])
                    {
                        var value = array[yCoord * width + xcoor];
                        sumX += value * xcoor;
                        sumY += value * yCoord;
                        // These unweighted coordinate sums feed the zero-weight fallback.
                        x += xcoor;
                        y += yCoord;
                        count++;

                        sum += value;
                    }
                }
            }
            var totalWeight = sum / frame.Scale;
            if (frame.Units == BrisaVoDataUnits.Pressure && totalWeight < minimalTotalWeight)
            {
                sum = 0;
            }

            if (count == 0)
            {
                return new PointD((double)width / 2, (double)height / 2);
            }
            if (sum.IsZero())
            {
                return new PointD((double)(x) / count, (double)(y) / count);
            }
            // Example: selected cells (1,0) with value 2 and (3,0) with value 6 give sumX 20 and
            // sum 8, so X is 2.5 and Y is 0; the unweighted fallback would give X 2.
            return new PointD(sumX / sum, sumY / sum);
        }
    }
}
