/*
 * File content types; the enum declares no values.
 */
namespace BrisaVo.App.Tools
{
    public enum FileContentType
    {
    }
}
