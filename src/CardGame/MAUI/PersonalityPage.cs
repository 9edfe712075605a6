using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Storage;

namespace CardGame.MAUI;

//The Opponents page: select an opponent by tapping its seat (or swiping), then set its aggression and skill.
public partial class PersonalityPage : ContentPage
{
    private ColumnDefinition FourthColumn;
    private BoxView WestLine, NorthLine, EastLine, FourthLine;
    private Image DogImg;
    private Label Flavor;
    private Slider agg, iq;
    private Switch randRisk, randIQ;
    private readonly Game game;
    private int seat;

    public PersonalityPage(Game game)
    {
        this.game = game;
        InitializeComponent();
        BindingContext = this;
        // Seat 0 is the user, so the first opponent is selected.
        Select(1);
    }

    public string Name1 => game.players[1].name;
    public string Name2 => game.players[2].name;
    public string Name3 => game.players[3].name;
    /// <summary>
    /// With only seats 0..3 there is no fourth opponent to name.
    /// </summary>
    public string Name4 => Is4 ? game.players[4].name : "";
    public bool Is4 => game.nPlayers > 4;
    //The partner detector is for games with hidden partners; in Euchre partners sit across.
    public bool Sheeps => false;

    //How sure it is that each opponent is on the maker's team: 10 yes, 0 no, 5 before trump is made.
    public Dictionary<string, int> Suspicion =>
        game.players.Skip(1).ToDictionary(p => p.name, p => game.bidsuit == Suit.None ? 5 : p.seat % 2 == game.caller % 2 ? 10 : 0);

    //Mark the seat's line, and show its opponent's settings: the sliders first, then the random switches.
    private void Select(int s)
    {
        // seat is set first, so the value handlers fired below write to this seat.
        seat = s;
        // lines[i] marks seat i + 1.
        BoxView[] lines = { WestLine, NorthLine, EastLine, FourthLine };
        for (int i = 0; i < lines.Length; i++)
            lines[i].Color = i == s - 1 ? Colors.Yellow : Colors.White;
        Player p = game.players[s];
        var random = (IValueConverter)Resources["intToRandTgl"];
        // A 0 means random, and the slider keeps its last value.
        if (p.agg != 0)
            agg.Value = p.agg;
        if (p.iq != 0)
            iq.Value = p.iq;
        // Changing a switch fires its handler, which keeps the slider's value or 0, so the sliders
        // must already hold this seat's values.
        randRisk.IsToggled = (bool)random.Convert(p.agg, typeof(bool), null, null);
        randIQ.IsToggled = (bool)random.Convert(p.iq, typeof(bool), null, null);
        Flavor.Text = "<b>" + p.name + "</b>";
    }

    private void OnSwiped(object sender, SwipedEventArgs e)
    {
        int n = Is4 ? 4 : 3;
        // Swiping wraps through seats 1..n: with n = 3, left from 3 goes to 1 and right from 1
        // goes to 3.
        Select(e.Direction == SwipeDirection.Left ? seat % n + 1 : (seat + n - 2) % n + 1);
    }

    private void West_Tapped(object sender, TappedEventArgs e) => Select(1);
    private void Second_Tapped(object sender, TappedEventArgs e) => Select(2);
    private void Third_Tapped(object sender, TappedEventArgs e) => Select(3);
    private void Fourth_Tapped(object sender, TappedEventArgs e) => Select(4);

    private void Agg_ValueChanged(object sender, ValueChangedEventArgs e)
    {
        if (!randRisk.IsToggled)
            Keep("Agg", game.players[seat].agg = (int)Math.Round(e.NewValue));
    }

    private void Iq_ValueChanged(object sender, ValueChangedEventArgs e)
    {
        if (!randIQ.IsToggled)
            Keep("IQ", game.players[seat].iq = (int)Math.Round(e.NewValue));
    }

    private void RandRisk_Toggled(object sender, ToggledEventArgs e)
    {
        // On stores 0 for random; off stores the slider's value again.
        Keep("Agg", game.players[seat].agg = e.Value ? 0 : (int)Math.Round(agg.Value));
    }

    private void RandIQ_Toggled(object sender, ToggledEventArgs e)
    {
        Keep("IQ", game.players[seat].iq = e.Value ? 0 : (int)Math.Round(iq.Value));
    }

    //Kept where the Player reads it at the next start.
    private void Keep(string key, int value)
    {
        // The key carries the seat, such as Agg2 for seat 2.
        Preferences.Set(key + seat, value);
    }
}
