using System.Globalization;

namespace CardsMaui.Maui
{
    //An opponent's setting (aggression or skill) to its random switch: 0 means random each hand.
    public class IntToRandTglConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but the int 0 gives false.
            return value is int i && i == 0;
        }
    }

    //The partner detector: the names whose suspicion is at the level given as the parameter ("0".."10").
    public class SuspicionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a whole-number string, or this throws; "10" lists the names
            // sure to be on the maker's team.
            int level = int.Parse((string)parameter);
            return string.Join("\n", ((Dictionary<string, int>)value).Where(s => s.Value == level).Select(s => s.Key));
        }
    }
}
