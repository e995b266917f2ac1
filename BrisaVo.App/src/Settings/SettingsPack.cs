/*
 * Holds a device's settings; its one member is the session player settings.
 */
namespace BrisaVo.App.Settings
{
    public class SettingsPack
    {
        public SessionPlayerSettings PlayerSettings { get; } = new SessionPlayerSettings();
    }
}
