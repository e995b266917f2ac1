// Stand-in for the device maker's SDK: a grid of values read by column and row.
namespace BrisaVo.SDK.Models
{
    public interface IFrame<T>
    {
        int Width { get; }
        int Height { get; }
        T Get(int x, int y);
    }
}
