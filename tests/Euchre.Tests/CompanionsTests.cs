using CardGame;
using Euchre.Server;

//Play with companions: the host's computer plays the dogbots, a remote person's moves come through the handlers.
public class CompanionsTests
{
    [Fact]
    public void ARemoteDealerBidsDiscardsAndPlaysAWholeHandThroughTheHandlers()
    {
        // Seats 0 and 1 are people and seats 2 and 3 are played by the host's computer.
        var session = new GameData { Players = new[] { false, false, true, true }.Select(d => new PlayerData { dogbot = d }).ToList() };
        var game = Table.New(dealer: 1, autoplay: true, session);
        game.Deal(Table.Deck("TS 9H TH 9C TC  JS JC AS KS AH  QS QH KH QC KC  9D TD QD KD AD  9S  AC JH JD"));
        // With dealer 1, seats 2, 3 and 0 bid first under autoplay, so the turn stops at the
        // remote dealer.
        Assert.Equal(1, game.whoseTurn);

        game.HandlePlayerBid(1, game.d.cards[20], false);
        game.HandleDiscard(1, new List<Card> { game.Find("A♥") });
        while (game.cardsLeft > 0)
        {
            Assert.Equal(1, game.whoseTurn);
            var hand = game.d.cards.GetRange(5, 5).Where(c => !c.used).ToList();
            // Seat 1 plays its first unused card when leading. Otherwise it follows the suit led
            // if it can.
            Card c = game.whoseTurn == game.leader ? hand[0] : hand.FirstOrDefault(h => h.suit == game.leadSuit) ?? hand[0];
            game.HandlePlayCard(1, new List<Card> { c });
        }

        Assert.Equal(1, game.caller);
        Assert.Equal(1, game.d.cards[20].whoBuriedMe);
        Assert.True(game.players[1].score > 0);
        var sent = game.companions.sent;
        // SpinUntil waits up to 2000 ms because the three pass bids may still be arriving in the
        // list.
        Assert.True(SpinWait.SpinUntil(() => sent.Count(s => s.StartsWith("Bid")) == 3, 2000));
        Assert.Equal(new[] { "WaitFor 2 bid", "WaitFor 3 bid", "WaitFor 0 bid", "WaitFor 1 bid", "WaitFor 1 discard" }
            .Concat(Enumerable.Repeat("WaitFor 1 play", 5)), sent.Where(s => s.StartsWith("WaitFor")));
        // The bids are sorted before comparing, so only their set is checked, not their arrival
        // order.
        Assert.Equal(new[] { "Bid 0 pass", "Bid 2 pass", "Bid 3 pass" }, sent.Where(s => s.StartsWith("Bid")).Order());
    }
}
