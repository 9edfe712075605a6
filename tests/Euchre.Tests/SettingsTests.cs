/*
 * Each test builds a fresh game with Table.New, which points Preferences at a new folder so no
 * setting carries over from an earlier test. The test then changes one setting on a newly made
 * EuchreSettingsViewModel, deals a scripted deck and checks the game state. The game itself is
 * never handed the view model, so the tests expect settings to reach EuGame through Preferences.
 * WinScore also checks the value the other way: a second view model and EuGame.SettingsGet both
 * read back what the first one wrote.
 */
using System.Diagnostics;
using CardGame;
using EuchreGame;
using EuchreViewModels;
using Microsoft.Maui.Storage;

//The settings, changed through the settings view model, as EuGame plays by them.
public class SettingsTests
{
    [Fact]
    public void StickDealerMakesTheDealerNameTrump()
    {
        var game = Table.New(dealer: 2, autoplay: false);
        var settings = new EuchreSettingsViewModel();
        var changed = new List<string>();
        // Records each notified property name, so the next check proves that setting StickDealer
        // raises exactly one notification, and only for StickDealer.
        settings.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
        settings.StickDealer = true;
        Assert.Equal(new[] { "StickDealer" }, changed);

        game.Deal(Table.Deck(Table.AllPass));
        game.HandlePlayerBid(0, null, false);
        game.HandlePlayerBid(0, null, false);

        // With AllPass the up 9♠ is turned down, so the stuck dealer, seat 2, must name a suit
        // other than spades in round two.
        Assert.True(game.startRound2);
        Assert.Equal(2, game.caller);
        Assert.NotEqual(Suit.Spades, game.trumpSuit);
    }

    [Fact]
    public void WinScoreEndsTheGameAndIsKeptAfterARestart()
    {
        var game = Table.New(dealer: 3);
        new EuchreSettingsViewModel().WinScore = 1;

        game.Deal(Table.Deck(Table.OrderUp));

        // A win score of 1 lets the one OrderUp hand end the game. The test expects one game win
        // in total and team scores reset to zero.
        Assert.Equal(1, game.players[0].wins + game.players[1].wins);
        Assert.Equal(0, game.players[0].score + game.players[1].score);
        Assert.NotEqual("", Game.handHistoryList[0].Sitch);
        Assert.Equal(1, new EuchreSettingsViewModel().WinScore);
        Assert.Equal(1, new EuGame().SettingsGet("WinScore", 10));
    }

    [Fact]
    public void CanadianKeepsTheDealersPartnerFromOrderingUpTheRightBower()
    {
        var game = Table.New(dealer: 2, autoplay: false);
        new EuchreSettingsViewModel().Canadian = true;

        game.Deal(Table.Deck("9S JC JH JD AS  TS 9H 9C 9D TD  QS TH QH TC QD  KH QC KC KD AD  JS  KS AC AH"));

        Assert.True(game.vm.BidVis);
        Assert.False(game.vm.PlayVis);
    }

    [Fact]
    public void WithoutAllPassSkipDealerTheSameDealerDealsAgain()
    {
        var game = Table.New(dealer: 2, autoplay: false);
        new EuchreSettingsViewModel().AllPassSkipDealer = false;
        var deck = Table.Deck(Table.AllPass);

        game.Deal(deck);
        game.HandlePlayerBid(0, null, false);
        game.HandlePlayerBid(0, null, false);

        Assert.Equal(2, game.dealer);
        // The dealer is stored under "Dealer" in the "Euchre" share, so after a misdeal it must
        // still read 2.
        Assert.Equal(2, Preferences.Get("Dealer", -1, "Euchre"));
        // The redeal must give new cards, so the dealt list differs from the scripted deck.
        Assert.NotEqual(deck, game.d.cards);
    }

    [Fact]
    public void DelayPausesBetweenComputerMoves()
    {
        var game = Table.New(dealer: 3);
        // The assertion below compares against elapsed milliseconds, so Delay is taken as
        // milliseconds per computer move.
        new EuchreSettingsViewModel().Delay = 25;

        var clock = Stopwatch.StartNew();
        // Timing starts before Deal and is read after it returns, so Deal must run every
        // autoplayed move, with its pauses, before returning.
        game.Deal(Table.Deck(Table.OrderUp));

        //One bid and twenty cards.
        Assert.True(clock.ElapsedMilliseconds >= 21 * 25, clock.ElapsedMilliseconds + " ms");
    }
}
