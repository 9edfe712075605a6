/*
 * Holds every value the game table binds to in one dictionary keyed by property name. Each
 * property's getter reads its entry through Get, and its setter stores the entry through Set,
 * which raises PropertyChanged with that name so bound views refresh. Names never set read as
 * their type's default: cards, text and colours are null, flags false and counts 0. The game can
 * also write an entry by name through Set, which skips any side effects a property setter has.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CardGame.ViewModels
{
    //What the game table shows: each seat's table card, last trick, tricks and response, the user's hand,
    //the bid buttons, the score and the trainer.
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The name defaults to the calling property's name. The stored object is cast to T, so
        /// reading an entry written with a value of another type throws InvalidCastException. An
        /// example is an int written under a name that a bool property reads.
        /// </summary>
        public T Get<T>([CallerMemberName] string name = null)
        {
            return values.TryGetValue(name, out object v) ? (T)v : default;
        }

        //Set a property by its name (the game sets a seat's properties as seat + "card", ...).
        public void Set(object value, [CallerMemberName] string name = null)
        {
            // Stores first and notifies second, so a handler that reads the property sees the new
            // value. The event is raised on every call, even when the value is unchanged.
            values[name] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        //A card put on the table shows.
        public string Southcard { get => Get<string>(); set { Set(value); SouthcardVis = value != null; } }
        /// <summary>
        /// Writing Set(value, "Westcard") directly stores the card, but unlike this setter it
        /// leaves WestcardVis as it was.
        /// </summary>
        public string Westcard { get => Get<string>(); set { Set(value); WestcardVis = value != null; } }
        public string Northcard { get => Get<string>(); set { Set(value); NorthcardVis = value != null; } }
        public string Eastcard { get => Get<string>(); set { Set(value); EastcardVis = value != null; } }
        /// <summary>
        /// The card setters above set these to true for any non-null card and to false for null.
        /// </summary>
        public bool SouthcardVis { get => Get<bool>(); set => Set(value); }
        public bool WestcardVis { get => Get<bool>(); set => Set(value); }
        public bool NorthcardVis { get => Get<bool>(); set => Set(value); }
        public bool EastcardVis { get => Get<bool>(); set => Set(value); }
        /// <summary>
        /// WestWestcardVis has no card property of its own and changes only when it is set from
        /// outside.
        /// </summary>
        public bool WestWestcardVis { get => Get<bool>(); set => Set(value); }
        public Color SouthColor { get => Get<Color>(); set => Set(value); }
        public Color WestColor { get => Get<Color>(); set => Set(value); }
        public Color NorthColor { get => Get<Color>(); set => Set(value); }
        public Color EastColor { get => Get<Color>(); set => Set(value); }
        public bool SouthDealVis { get => Get<bool>(); set => Set(value); }
        public bool WestDealVis { get => Get<bool>(); set => Set(value); }
        public bool NorthDealVis { get => Get<bool>(); set => Set(value); }
        public bool EastDealVis { get => Get<bool>(); set => Set(value); }
        public string SouthLast { get => Get<string>(); set => Set(value); }
        public string WestLast { get => Get<string>(); set => Set(value); }
        public string NorthLast { get => Get<string>(); set => Set(value); }
        public string EastLast { get => Get<string>(); set => Set(value); }
        public string SouthLastText { get => Get<string>(); set => Set(value); }
        public string WestLastText { get => Get<string>(); set => Set(value); }
        public string NorthLastText { get => Get<string>(); set => Set(value); }
        public string EastLastText { get => Get<string>(); set => Set(value); }
        public Color SouthLastColor { get => Get<Color>(); set => Set(value); }
        public Color WestLastColor { get => Get<Color>(); set => Set(value); }
        public Color NorthLastColor { get => Get<Color>(); set => Set(value); }
        public Color EastLastColor { get => Get<Color>(); set => Set(value); }
        /// <summary>
        /// The LastVis values are ints, unlike the bool visibility flags, and read 0 until set.
        /// </summary>
        public int SouthLastVis { get => Get<int>(); set => Set(value); }
        public int WestLastVis { get => Get<int>(); set => Set(value); }
        public int NorthLastVis { get => Get<int>(); set => Set(value); }
        public int EastLastVis { get => Get<int>(); set => Set(value); }
        public string SouthTricks { get => Get<string>(); set => Set(value); }
        public string WestTricks { get => Get<string>(); set => Set(value); }
        public string NorthTricks { get => Get<string>(); set => Set(value); }
        public string EastTricks { get => Get<string>(); set => Set(value); }

        //Each seat's response; South is also the user's prompt.
        public string South { get => Get<string>(); set => Set(value); }
        public string West { get => Get<string>(); set => Set(value); }
        public string North { get => Get<string>(); set => Set(value); }
        public string East { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// These flags and the hand flags below are independent: no setter among them touches
        /// another property.
        /// </summary>
        public bool Bid1Vis { get => Get<bool>(); set => Set(value); }
        public bool Bid2Vis { get => Get<bool>(); set => Set(value); }
        public bool BidVis { get => Get<bool>(); set => Set(value); }
        public bool PlayVis { get => Get<bool>(); set => Set(value); }

        //The user's hand.
        public string Card1 { get => Get<string>(); set => Set(value); }
        public string Card2 { get => Get<string>(); set => Set(value); }
        public string Card3 { get => Get<string>(); set => Set(value); }
        public string Card4 { get => Get<string>(); set => Set(value); }
        public string Card5 { get => Get<string>(); set => Set(value); }
        public bool Card1Vis { get => Get<bool>(); set => Set(value); }
        public bool Card2Vis { get => Get<bool>(); set => Set(value); }
        public bool Card3Vis { get => Get<bool>(); set => Set(value); }
        public bool Card4Vis { get => Get<bool>(); set => Set(value); }
        public bool Card5Vis { get => Get<bool>(); set => Set(value); }

        public bool ScoreVis { get => Get<bool>(); set => Set(value); }
        /// <summary>
        /// We and They hold text, not numbers; a value of another type written to them by name
        /// would throw when read.
        /// </summary>
        public string We { get => Get<string>(); set => Set(value); }
        public string They { get => Get<string>(); set => Set(value); }

        //The trainer: the lesson, the user's progress in it, the suggested move with its advice, and the verdict.
        public string DogTitle { get => Get<string>(); set => Set(value); }
        public string DogProgress { get => Get<string>(); set => Set(value); }
        public string Spoiler { get => Get<string>(); set => Set(value); }
        public string Suggest { get => Get<string>(); set => Set(value); }
        public string SouthImg { get => Get<string>(); set => Set(value); }
    }
}
