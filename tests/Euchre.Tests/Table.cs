using CardGame;
using Euchre.Server;
using EuchreGame;
using EuchreViewModels;
using King9CompanionsNS;
using Microsoft.Maui.Storage;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//A game joined to its view model as the start joins it, with Preferences in a new folder and no pauses;
//in a session when one is given.
static class Table
{
    public static EuGame New(int dealer, bool autoplay = true, GameData session = null)
    {
        // A fresh folder for each game keeps preferences written by one test from reaching the
        // next.
        Preferences.Folder = Path.Combine(Path.GetTempPath(), "euchre-tests", Guid.NewGuid().ToString());
        // Zero delay lets the seats act without pausing.
        Preferences.Set("Delay", 0, "Euchre");
        Preferences.Set("Dealer", dealer, "Euchre");
        King9Companions.myGameData = session;
        // The history list is static and shared, so it is emptied here; this is also why tests
        // don't run in parallel.
        Game.handHistoryList.Clear();
        return new EuGame { vm = new EuchreMainViewModel(), autoplay = autoplay };
    }

    //"AS KS ..." : five cards a seat from seat 0, then the up card and the kitty.
    public static List<Card> Deck(string cards)
    {
        var suits = new Dictionary<char, Suit> { ['S'] = Suit.Spades, ['H'] = Suit.Hearts, ['C'] = Suit.Clubs, ['D'] = Suit.Diamonds };
        // Rank is the index in "9TJQKA" plus 9, so 9 is 9 and A is 14; "QH" gives Card(12,
        // Hearts). An unknown suit letter throws.
        return cards.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(c => new Card("9TJQKA".IndexOf(c[0]) + 9, suits[c[1]])).ToList();
    }

    public static Card Find(this Game game, string card)
    {
        // Throws when no card has that name. Names use suit symbols, as in "9♦", not Deck's
        // letters.
        return game.d.cards.First(c => c.name == card);
    }

    //Seat 0 orders up spades (not alone) and dealer East buries its lone club.
    public const string OrderUp = "JS AS KS AH 9D  TS QS 9H TH TC  QC KC AC JH JD  9C QH KH TD QD  9S  JC KD AD";
    //Seat 0 holds the jacks; the others can't bid spades (up) or any other suit.
    public const string AllPass = "JS JC JH JD AS  TS 9H 9C 9D TD  QS TH QH TC QD  KH QC KC KD AD  9S  KS AC AH";
    //As AllPass, but East holds three diamonds.
    public const string EastNames = "JS JC JH JD AS  TS 9H 9C 9D TD  QS TH QH TC QC  KH QD KC KD AD  9S  KS AC AH";
    //West holds five trump.
    public const string WestAlone = "9H TH 9C TC 9D  JS JC AS KS QS  QH KH AH QC KC  TD QD KD AD JH  9S  TS AC JD";
}
