/*
 * Abstract base for settings objects that load and write themselves.
 */
namespace VH
{
    public abstract class SettingsBaseInterface
    {
        public abstract void LoadSettings();
        public abstract void WriteSettings();
    }
}
