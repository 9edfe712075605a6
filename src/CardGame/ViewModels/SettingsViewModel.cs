/*
 * Exposes the game's rules and pacing as bindable properties that live in Preferences rather than
 * in fields. Each getter reads Preferences on every access, using the property's own name as its
 * key and the default written beside it as its fallback. Each setter writes at once and then
 * raises PropertyChanged for that name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Storage;

namespace CardGame.ViewModels
{
    //The game's settings, kept in Preferences under the game's saveName, where the game reads them.
    public class SettingsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly string saveName = typeof(Game).Assembly.GetName().Name;

        public int WinScore { get => Get(10); set => Set(value); }
        public bool Canadian { get => Get(false); set => Set(value); }
        public bool StickDealer { get => Get(false); set => Set(value); }
        public bool AllPassSkipDealer { get => Get(true); set => Set(value); }
        public int Delay { get => Get(Game.DELAY); set => Set(value); }

        private T Get<T>(T defaultValue, [CallerMemberName] string key = null)
        {
            return Preferences.Get(key, defaultValue, saveName);
        }

        private void Set<T>(T value, [CallerMemberName] string key = null)
        {
            Preferences.Set(key, value, saveName);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key));
        }
    }
}
