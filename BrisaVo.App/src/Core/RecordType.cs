/*
 * The two recording kinds, kept in SessionPlayerSettings.RecordType, where Frame is the default.
 */
namespace BrisaVo.Core
{
    public enum RecordType
    {
        Frame,
        Timed
    }
}
