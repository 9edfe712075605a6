// Stand-in for Microsoft.Maui.Controls, the phone UI framework (not served off-device): only the members
// that the Opponents page and its code-behind use. Nothing is drawn; a page is a tree of elements whose
// bindings resolve their path on the inherited BindingContext (following PropertyChanged) through the
// converter, its parameter and StringFormat, and whose taps, swipes, slider moves and switch flips are
// raised as the phone raises them (SendTapped, SendSwiped, setting Value or IsToggled).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace Microsoft.Maui.Controls
{
    public class BindableProperty
    {
        public string PropertyName;
        public Type ReturnType;
        public object DefaultValue;

        public BindableProperty(string name, Type type, object defaultValue = null)
        {
            PropertyName = name;
            ReturnType = type;
            DefaultValue = defaultValue;
        }
    }

    public interface IValueConverter
    {
        /// <summary>
        /// MAUI's IValueConverter also declares ConvertBack; here there is only Convert, and no
        /// binding writes back to its source.
        /// </summary>
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path;
        public IValueConverter Converter;
        public object ConverterParameter;
        public string StringFormat;
        internal BindableObject target;
        internal BindableProperty property;
        internal INotifyPropertyChanged watched;

        public Binding(string path, IValueConverter converter = null, object converterParameter = null, string stringFormat = null)
        {
            Path = path;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
        }

        internal void Changed(object sender, PropertyChangedEventArgs e)
        {
            // Only an exact name match re-applies the binding; MAUI also refreshes on a null or
            // empty PropertyName, which stands for all properties.
            if (e.PropertyName == Path)
                target.Apply(this);
        }
    }

    public class BindableObject
    {
        private readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        private readonly List<Binding> bindings = new List<Binding>();
        private readonly Dictionary<BindableProperty, string> dynamicResources = new Dictionary<BindableProperty, string>();
        private object context;

        //Set here, or inherited from the parent.
        public object BindingContext
        {
            get => context ?? (this as Element)?.Parent?.BindingContext;
            set
            {
                context = value;
                Refresh();
            }
        }

        public object GetValue(BindableProperty property)
        {
            return values.TryGetValue(property, out object v) ? v : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            // There is no type check and no change event here. MAUI's SetValue throws
            // ArgumentException for a value that doesn't fit the property's type and raises
            // PropertyChanged when the value changes.
            values[property] = value;
        }

        public void SetBinding(BindableProperty property, string path)
        {
            SetBinding(property, new Binding(path));
        }

        public void SetBinding(BindableProperty property, Binding binding)
        {
            binding.target = this;
            binding.property = property;
            bindings.Add(binding);
            Apply(binding);
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            dynamicResources[property] = key;
            Refresh();
        }

        //Resolve the bindings and resources of this element and of everything under it.
        internal void Refresh()
        {
            bindings.ForEach(Apply);
            foreach (var r in dynamicResources)
            {
                for (Element e = this as Element; e != null; e = e.Parent)
                {
                    if (e is VisualElement v && v.Resources.TryGetValue(r.Value, out object value))
                    {
                        SetValue(r.Key, value);
                        break;
                    }
                }
            }
            if (this is Element element)
            {
                foreach (Element child in element.LogicalChildren)
                    child.Refresh();
            }
        }

        internal void Apply(Binding binding)
        {
            object source = BindingContext;
            if (binding.watched != source)
            {
                if (binding.watched != null)
                    binding.watched.PropertyChanged -= binding.Changed;
                binding.watched = source as INotifyPropertyChanged;
                if (binding.watched != null)
                    binding.watched.PropertyChanged += binding.Changed;
            }
            if (source == null)
                return;
            // Path is read as a single property name of the source; MAUI also takes dotted paths
            // and indexers. A name the source lacks makes GetProperty return null and this line
            // throw, whereas MAUI reports a binding error and goes on.
            object value = source.GetType().GetProperty(binding.Path).GetValue(source);
            if (binding.Converter != null)
                value = binding.Converter.Convert(value, binding.property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (binding.StringFormat != null)
                value = string.Format(binding.StringFormat, value);
            SetValue(binding.property, value);
        }
    }

    public class Element : BindableObject
    {
        public Element Parent { get; internal set; }

        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();

        //As MAUI's GetVisualTreeDescendants: this element and everything under it, in order.
        public IEnumerable<Element> GetVisualTreeDescendants()
        {
            return LogicalChildren.SelectMany(c => c.GetVisualTreeDescendants()).Prepend(this);
        }
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = new BindableProperty("IsVisible", typeof(bool), true);
        public static readonly BindableProperty StyleProperty = new BindableProperty("Style", typeof(object));

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public double Opacity { get; set; } = 1;
        public Color BackgroundColor { get; set; }
        public double HeightRequest { get; set; }
        public double MinimumHeightRequest { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
    }

    public class ContentPage : VisualElement
    {
        private View content;

        public string Title { get; set; }

        public View Content
        {
            get => content;
            set
            {
                content = value;
                // A null Content throws here, while MAUI's ContentPage accepts null.
                content.Parent = this;
                content.Refresh();
            }
        }

        public override IEnumerable<Element> LogicalChildren => content == null ? Enumerable.Empty<Element>() : new Element[] { content };
    }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<GestureRecognizer> GestureRecognizers { get; } = new List<GestureRecognizer>();
    }

    //Children added to a layout take it as their parent.
    public class ElementCollection : Collection<View>
    {
        private readonly Element owner;

        public ElementCollection(Element owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, View item)
        {
            base.InsertItem(index, item);
            // Parent is set on insert only, so a removed child keeps this layout as its Parent,
            // whereas MAUI clears it.
            item.Parent = owner;
            item.Refresh();
        }
    }

    public class Layout : View
    {
        public Layout()
        {
            Children = new ElementCollection(this);
        }

        public IList<View> Children { get; }
        public Thickness Padding { get; set; }

        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout
    {
        public double Spacing { get; set; }
        public StackOrientation Orientation { get; set; }
    }

    public class Grid : Layout
    {
        private static readonly BindableProperty RowProperty = new BindableProperty("Row", typeof(int), 0);
        private static readonly BindableProperty ColumnProperty = new BindableProperty("Column", typeof(int), 0);

        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static void SetRow(BindableObject view, int row)
        {
            view.SetValue(RowProperty, row);
        }

        public static void SetColumn(BindableObject view, int column)
        {
            view.SetValue(ColumnProperty, column);
        }
    }

    public class RowDefinition
    {
        public RowDefinition(GridLength height)
        {
            Height = height;
        }

        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public ColumnDefinition(GridLength width)
        {
            Width = width;
        }

        public GridLength Width { get; set; }
    }

    public readonly record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
    }

    /// <summary>
    /// Only one uniform value is kept; MAUI's Thickness also holds separate Left, Top, Right and
    /// Bottom values.
    /// </summary>
    public readonly record struct Thickness(double Uniform);

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = new BindableProperty("Text", typeof(string));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public TextType TextType { get; set; }
        public TextAlignment HorizontalTextAlignment { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class ImageSource
    {
        public string File { get; private set; }

        public static ImageSource FromFile(string file)
        {
            return new ImageSource { File = file };
        }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
    }

    public class Slider : View
    {
        private double value;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;
        public Color MinimumTrackColor { get; set; }
        public Color MaximumTrackColor { get; set; }
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        //A move: kept within Minimum..Maximum; a change is raised.
        public double Value
        {
            get => value;
            set
            {
                double old = this.value;
                this.value = Math.Clamp(value, Minimum, Maximum);
                if (this.value != old)
                    ValueChanged?.Invoke(this, new ValueChangedEventArgs(old, this.value));
            }
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double oldValue, double newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double OldValue { get; }
        public double NewValue { get; }
    }

    public class Switch : View
    {
        private bool isToggled;

        public event EventHandler<ToggledEventArgs> Toggled;

        public bool IsToggled
        {
            get => isToggled;
            set
            {
                if (isToggled == value)
                    return;
                isToggled = value;
                Toggled?.Invoke(this, new ToggledEventArgs(value));
            }
        }
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class GestureRecognizer : Element
    {
    }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<TappedEventArgs> Tapped;

        public void SendTapped(View sender)
        {
            Tapped?.Invoke(sender, new TappedEventArgs());
        }
    }

    public class TappedEventArgs : EventArgs
    {
    }

    public class SwipeGestureRecognizer : GestureRecognizer
    {
        public SwipeDirection Direction { get; set; }
        public event EventHandler<SwipedEventArgs> Swiped;

        //A swipe reaches the recognizers of its direction.
        public void SendSwiped(View sender, SwipeDirection direction)
        {
            // SwipeDirection here is a plain enum starting at Right = 0, so a recognizer takes
            // exactly one direction. MAUI's is a flags enum (Right 1, Left 2, Up 4, Down 8), and a
            // recognizer can listen for several.
            if (direction == Direction)
                Swiped?.Invoke(sender, new SwipedEventArgs(direction));
        }
    }

    public class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(SwipeDirection direction)
        {
            Direction = direction;
        }

        public SwipeDirection Direction { get; }
    }

    public static class Device
    {
        //Font sizes in points, Micro to Large.
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            // targetElementType is ignored and the sizes are fixed; in MAUI the sizes depend on
            // platform and element type.
            return new double[] { 14, 10, 12, 16, 20 }[(int)size];
        }
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large }
    public enum LayoutOptions { Start, Center, End, Fill, FillAndExpand, CenterAndExpand }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum TextAlignment { Start, Center, End }
    public enum FontAttributes { None, Bold, Italic }
    public enum TextType { Text, Html }
    public enum StackOrientation { Vertical, Horizontal }
    public enum SwipeDirection { Right, Left, Up, Down }
}

namespace Microsoft.Maui.Controls.Shapes
{
    //A filled box; the page draws the seat lines with it.
    public class BoxView : View
    {
        public Color Color { get; set; }
    }
}
