/*
 * Plain data holder pairing a rectangle with an integer colour and a maximum pressure.
 */
namespace BrisaVo.App.Models
{
    public class ColoredRectangle
    {
        public System.Drawing.Rectangle Rectangle { get; set; }
        public int Color { get; set; }
        public float MaxPressure { get; set; }
    }
}
