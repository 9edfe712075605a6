/*
 * Drives seat 0, the user, through bidding, discarding and playing with autoplay off. Each step
 * checks the game's refusals and prompts, the trainer's suggestion in Spoiler, and the
 * DogTrainingItem verdicts added to Game.handHistoryList. Decision reads those verdicts back in
 * the order they were logged. The last test reads the game's source files for quoted ids and
 * checks that each one has its lesson text, and that every placeholder in that text is filled.
 */
using System.Text.RegularExpressions;
using CardGame;

//The user's seat: bidding, discarding and playing, with the trainer's suggestion and verdict.
public class UserSeatTests
{
    //Readable advice: no raw ids, no unfilled placeholders.
    private static void Readable(string text)
    {
        Assert.False(string.IsNullOrWhiteSpace(text));
        // This fails on an uppercase run of two or more letters followed by an underscore, which
        // is a raw id, and on any '[', which is an unfilled placeholder. For example, "Order up ♠"
        // passes, and text still holding "[" fails.
        Assert.DoesNotMatch(@"[A-Z]{2,}_|\[", text);
    }

    //The user deals and holds A♠ K♠ 9♥ 10♥ 9♦ with the 9♠ up; the others pass and West leads the A♥.
    private const string UserDeals = "AS KS 9H TH 9D  TS AH KH QH JH  QS 9C TC QC KC  AC TD QD KD AD  9S  JS JC JD";

    private static DogTrainingItem Decision(int n)
    {
        // Returns the n-th training record in logged order, skipping other history entries.
        // ElementAt throws if fewer than n+1 exist.
        return Game.handHistoryList.OfType<DogTrainingItem>().ElementAt(n);
    }

    [Fact]
    public async Task TheUserBidsDiscardsAndPlaysWithTheTrainersSuggestions()
    {
        var game = Table.New(dealer: 0, autoplay: false);
        game.Deal(Table.Deck(UserDeals));
        // The user deals, so the other three seats have already passed and the round-one bid panel
        // is open for seat 0.
        Assert.True(game.vm.Bid1Vis && game.vm.BidVis && game.vm.PlayVis);
        Assert.StartsWith("Order up ♠", game.vm.Spoiler);
        Readable(game.vm.Spoiler);

        // Index 20 is the up card, the first card after the twenty dealt, so passing it means
        // ordering it up. A Success of 1 means the bid matched the suggestion.
        game.HandlePlayerBid(0, game.d.cards[20], false);
        Assert.Equal(1, Decision(0).Success);
        Assert.Contains("Well played", game.vm.Suggest);
        Assert.Equal("Discard a card", game.vm.South);
        Assert.StartsWith("Discard 9♦", game.vm.Spoiler);
        Readable(game.vm.Spoiler);

        // As dealer, the user takes the 9♠ into slots 0–4 and buries the 9♦. The buried card then
        // sits at index 20, with whoBuriedMe set to 0.
        await game.UserDiscarded(game.d.cards.IndexOf(game.Find("9♦")));
        Assert.Equal(1, Decision(1).Success);
        Assert.Equal((0, "9♦"), (game.d.cards[20].whoBuriedMe, game.d.cards[20].name));
        Assert.Contains(game.Find("9♠"), game.d.cards.GetRange(0, 5));
        Assert.Equal("Your play", game.vm.South);
        Assert.Equal(Suit.Hearts, game.leadSuit);
        Assert.StartsWith("Play ", game.vm.Spoiler);

        //A spade can't be played while the user holds hearts.
        game.UserPlayed(game.Find("A♠"));
        Assert.Equal("You must follow ♥", game.vm.South);
        Assert.False(game.Find("A♠").used);
        Assert.True(game.enableUser);

        // Playing the suggested card must count as a success and leave four cards in the hand.
        game.UserPlayed(game.suggest);
        Assert.Equal(1, Decision(2).Success);
        Assert.Equal(4, game.cardsLeft);
    }

    [Fact]
    public void ABidAgainstTheSuggestionIsMarkedAFailure()
    {
        var game = Table.New(dealer: 0, autoplay: false);
        game.Deal(Table.Deck(UserDeals));

        game.HandlePlayerBid(0, null, false);

        Assert.Equal(0, Decision(0).Success);
        // A failed decision shows that item's FailImg with ".png" appended, and the bid then moves
        // to round two.
        Assert.Equal(game.training.GetImg(Decision(0).Id, "FailImg") + ".png", game.vm.SouthImg);
        Assert.False(game.vm.Bid1Vis);
        Assert.True(game.startRound2);
    }

    [Fact]
    public void ACardIsRefusedWhileTheUserBids()
    {
        var game = Table.New(dealer: 3, autoplay: false);
        game.Deal(Table.Deck(Table.OrderUp));

        // While a bid is pending, a played card is ignored: it stays unused and the bid panel
        // stays open.
        game.UserPlayed(game.Find("A♠"));

        Assert.False(game.Find("A♠").used);
        Assert.True(game.vm.BidVis);
    }

    [Fact]
    public void TheLeftBowerFollowsTrumpNotItsPrintedSuit()
    {
        //Hearts are named; East leads a diamond and the user holds the jack of diamonds (the left) and no other.
        var session = new Euchre.Server.GameData { Players = Enumerable.Range(0, 4).Select(i => new Euchre.Server.PlayerData()).ToList() };
        // The session gives King9Companions four blank players, so this path runs with session
        // data present.
        var game = Table.New(dealer: 2, autoplay: false, session);
        game.Deal(Table.Deck("JD 9C TC QC KC  9H TH QH KH AH  9S TS QS KS AS  9D TD QD KD AD  JS  JC JH AC"));
        // Round one passes at seats 3, 0, 1 and 2. In round two seats 3 and 0 pass, then seat 1
        // names hearts with the A♥, and seat 3 leads the A♦.
        game.HandlePlayerBid(3, null, false);
        game.HandlePlayerBid(0, null, false);
        game.HandlePlayerBid(1, null, false);
        game.HandlePlayerBid(2, null, false);
        game.HandlePlayerBid(3, null, false);
        game.HandlePlayerBid(0, null, false);
        game.HandlePlayerBid(1, game.Find("A♥"), false);
        game.HandlePlayCard(3, new List<Card> { game.Find("A♦") });
        Assert.Equal(Suit.Hearts, game.trumpSuit);
        Assert.Equal(0, game.whoseTurn);

        // The J♦ counts as a heart, so the user holds no diamond and may play the 9♣.
        game.UserPlayed(game.Find("9♣"));

        Assert.True(game.Find("9♣").used);
    }

    [Fact]
    public void ALessonStartsOnlyForASeatSkilledEnough()
    {
        var game = Table.New(dealer: 3, autoplay: false);
        game.Deal(Table.Deck(Table.OrderUp));
        // The list is cleared so the check after StartLesson sees only the lesson started here.
        game.lessonIds.Clear();

        //East is a beginner, West is not.
        game.whoseTurn = 3;
        Assert.False(game.StartLesson("SANDBAG"));
        game.whoseTurn = 1;
        // Seat 1 is skilled enough, so StartLesson returns true and records the id once.
        Assert.True(game.StartLesson("SANDBAG"));
        Assert.Equal(new[] { "SANDBAG" }, game.lessonIds);
    }

    [Fact]
    public void EveryLessonAndAdviceHasItsTextAndEveryPlaceholderIsFilled()
    {
        var game = Table.New(dealer: 3, autoplay: false);
        game.Deal(Table.Deck(Table.OrderUp));
        string dir = AppContext.BaseDirectory;
        // The loop walks up from the test binaries until it finds the repository root that holds
        // the game sources.
        while (!File.Exists(Path.Combine(dir, "src/EuchreGame/EuGame.cs")))
            dir = Path.GetDirectoryName(dir);
        string source = File.ReadAllText(Path.Combine(dir, "src/EuchreGame/EuGame.cs")) + File.ReadAllText(Path.Combine(dir, "src/CardGame/Game.cs"));

        // The pattern captures quoted all-caps or digit strings that contain an underscore or are
        // at least two characters long, such as "SANDBAG".
        foreach (Match m in Regex.Matches(source, "\"([A-Z0-9]+_[A-Z0-9_]+|[A-Z0-9]{2,})\""))
        {
            string id = m.Groups[1].Value;
            string title = game.training.Get(id, "Title");
            string text = game.training.Get(id, "Text");
            // Every id needs a Title or a Text. A titled id must also have a FailImg, and any Text
            // must read cleanly after MakeSubs.
            Assert.True(title != null || text != null, id);
            if (title != null)
                Assert.NotNull(game.training.GetImg(id, "FailImg"));
            if (text != null)
                Readable(game.MakeSubs(text));
        }
    }
}
