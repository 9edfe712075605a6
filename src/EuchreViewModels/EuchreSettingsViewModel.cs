/*
 * Subclasses CardGame.ViewModels.SettingsViewModel without adding members, so all settings
 * behaviour comes from the base class.
 */
namespace EuchreViewModels
{
    /// <summary>
    /// With no access modifier this class is internal, so it is visible only inside its own
    /// assembly.
    /// </summary>
    class EuchreSettingsViewModel : CardGame.ViewModels.SettingsViewModel
    {
        public EuchreSettingsViewModel()
        {

        }
    }
}
