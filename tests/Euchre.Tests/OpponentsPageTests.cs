/*
 * Tests of the Opponents page, driven only through its controls: taps on seat entries, swipes on
 * the main grid, and slider and switch values. Each test builds a fresh game and page. The tests
 * check what the page shows, and what the players and the stored preferences then hold. These
 * settings are the ones GetAggAdjust and GetIQLevel read, so some tests deal hands to see them
 * take effect.
 */
using CardGame;
using CardGame.MAUI;
using CardsMaui.Game.GameTypes;
using CardsMaui.Maui;
using EuchreGame;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Storage;

//The Opponents page, worked through its own controls: taps, swipes, sliders and switches.
public class OpponentsPageTests
{
    private readonly EuGame game = Table.New(dealer: 3, autoplay: false);
    private readonly List<Element> page;
    private readonly List<StackLayout> seats;

    public OpponentsPageTests()
    {
        page = new PersonalityPage(game).GetVisualTreeDescendants().ToList();
        // Seat entries are the StackLayouts with a gesture recognizer, in page order: West,
        // Partner, East, then a hidden fourth.
        seats = page.OfType<StackLayout>().Where(v => v.GestureRecognizers.Count > 0).ToList();
    }

    private Slider Aggression => page.OfType<Slider>().First();
    private Slider Skill => page.OfType<Slider>().Last();
    private string Flavor => page.OfType<Label>().First(l => l.TextType == TextType.Html).Text;

    private void Tap(int seat)
    {
        // Seat numbers are 1-based here, as in the game, with entry 0 being West.
        seats[seat - 1].GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(seats[seat - 1]);
    }

    private void Swipe(SwipeDirection direction)
    {
        var main = page.OfType<Grid>().First(g => g.GestureRecognizers.Count > 0);
        foreach (var swipe in main.GestureRecognizers.OfType<SwipeGestureRecognizer>())
            swipe.SendSwiped(main, direction);
    }

    /// <summary>
    /// The selected seat is the entry whose BoxView is not white. The result is 0 when none is
    /// selected.
    /// </summary>
    private int Selected => seats.FindIndex(s => ((BoxView)s.Children[1]).Color != Colors.White) + 1;

    [Fact]
    public void TheSeatsAndTheDetectorAreBound()
    {
        Assert.Equal(new[] { "West", "Partner", "East", "" }, seats.Select(s => ((Label)s.Children[0]).Text));
        Assert.False(seats[3].IsVisible);
        // The grid with ten rows starts hidden.
        Assert.False(page.OfType<Grid>().Single(g => g.RowDefinitions.Count == 10).IsVisible);
        //Before trump is made every opponent is neutral (level 5).
        Assert.Contains(page.OfType<Label>(), l => l.Text == " West\nPartner\nEast");
    }

    [Fact]
    public void TappingASeatSelectsThatOpponent()
    {
        // West is selected when the page opens.
        Assert.Equal(1, Selected);
        Tap(3);

        Assert.Equal(3, Selected);
        Assert.Equal("<b>East</b>", Flavor);
        // These are the stored defaults: aggression 2, and skill 1 for this seat.
        Assert.Equal(2, Aggression.Value);
        Assert.Equal(1, Skill.Value);
    }

    [Fact]
    public void SwipingMovesToTheNextOrPreviousOpponent()
    {
        Swipe(SwipeDirection.Left);
        Assert.Equal(2, Selected);
        Swipe(SwipeDirection.Right);
        Swipe(SwipeDirection.Right);
        Assert.Equal(3, Selected);
        Assert.Equal("<b>East</b>", Flavor);
    }

    [Fact]
    public void AConservativeWestNeedsMorePointsToBidAndStaysSoAfterARestart()
    {
        Tap(1);
        Aggression.Value = 1;
        // Aggression 1 gives an adjust of 3 - 1 = 2, the highest bid minimum.
        Assert.Equal(2, game.players[1].GetAggAdjust());

        //West, the dealer's partner, holds two trump and 11 points: enough for a moderate West, not a conservative one.
        game.Deal(Table.Deck("9H TH 9C TC KH  JS AS 9D TD QC  TS QH AH KC AC  JH JD QD KD AD  9S  QS KS JC"));
        game.HandlePlayerBid(0, null, false);
        Assert.True(game.startRound2);

        var restarted = new EuGame();
        // A new EuGame reads Agg1 back from preferences. East keeps the default 2, an adjust of 1.
        Assert.Equal(2, restarted.players[1].GetAggAdjust());
        Assert.Equal(1, restarted.players[3].GetAggAdjust());
    }

    [Fact]
    public void TheSkillSliderSetsWhichLessonsAnOpponentKnows()
    {
        Tap(3);
        game.whoseTurn = 3;
        Assert.False(game.StartLesson("BLOCK"));

        Skill.Value = 3;

        // Skill 3 maps to IQLevel 3 - 1, Advanced, and is stored as IQ3 = 3.
        Assert.Equal(IQLevel.Advanced, game.players[3].GetIQLevel());
        Assert.True(game.StartLesson("BLOCK"));
        Assert.Equal(3, Preferences.Get("IQ3", 0));
    }

    [Theory]
    [InlineData(0, "Agg1")]
    [InlineData(1, "IQ1")]
    public void ASwitchMakesTheOpponentRandomEachHand(int which, string key)
    {
        Player west = game.players[1];
        page.OfType<Switch>().ElementAt(which).IsToggled = true;
        // Turning a switch on stores 0, which makes the player roll a new value each hand.
        Assert.Equal(0, Preferences.Get(key, -1));

        var seen = new HashSet<int>();
        for (int i = 0; i < 30; i++)
        {
            game.Deal(Table.Deck(Table.OrderUp));
            seen.Add(which == 0 ? west.GetAggAdjust() : (int)west.GetIQLevel());
        }
        // Over 30 deals, more than one rolled value must appear, each within 0 to 2.
        Assert.True(seen.Count > 1 && seen.All(v => v >= 0 && v <= 2));

        //Off again: the slider's setting is back.
        page.OfType<Switch>().ElementAt(which).IsToggled = false;
        // Turning the switch off stores the slider's value, 2, again.
        Assert.Equal(2, Preferences.Get(key, -1));
    }

    [Fact]
    public void TheConvertersShowRandomSettingsAndTheNamesAtALevel()
    {
        var random = new IntToRandTglConverter();
        // A stored 0 shows the random switch as on; any other level shows it off.
        Assert.Equal(true, random.Convert(0, typeof(bool), null, null));
        Assert.Equal(false, random.Convert(3, typeof(bool), null, null));

        var suspicion = new SuspicionConverter();
        var levels = new Dictionary<string, int> { ["West"] = 10, ["Partner"] = 0, ["East"] = 10 };
        // The converter lists the names whose level equals the parameter, one per line, and gives
        // an empty string when none match.
        Assert.Equal("West\nEast", suspicion.Convert(levels, typeof(string), "10", null));
        Assert.Equal("", suspicion.Convert(levels, typeof(string), "5", null));
    }
}
