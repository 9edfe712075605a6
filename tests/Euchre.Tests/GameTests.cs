/*
 * Tests of EuGame's core rules, set up with fixed decks from Table. Deck slots 0 to 4 are the
 * user's hand, 5 to 9 West's, 10 to 14 North's and 15 to 19 East's, with slot 20 the up card. Most
 * tests deal and let autoplay finish the hand. Others stop at the user's bid, or make every seat a
 * person, then call the handlers themselves and check tricks, turns, scores and the view model's
 * text.
 */
using CardGame;
using Euchre.Server;
using EuchreGame;
using Microsoft.Maui.Storage;

//The base under EuGame: the deal, bidding, the discard, tricks, scoring and the game's end.
public class GameTests
{
    [Fact]
    public void OrderingUp()
    {
        var game = Table.New(dealer: 3);
        game.Deal(Table.Deck(Table.OrderUp));

        Assert.False(game.startRound2);
        Assert.Equal(0, game.caller);
        Assert.Equal(Suit.Spades, game.trumpSuit);
        Assert.Equal("Dealer", game.players[3].response);
        Assert.Equal(0, game.cardsLeft);
        // Partners carry the same trick count, so seats 0 and 1 together hold all 5 tricks of a
        // finished hand.
        Assert.Equal(5, game.players[0].tricks + game.players[1].tricks);
    }

    [Fact]
    public void TheDealerBuriesACardForTheUpCard()
    {
        var game = Table.New(dealer: 3);
        game.Deal(Table.Deck(Table.OrderUp));

        //East's lone club goes down; the 9 of spades takes its place in East's hand.
        Assert.Equal("9♣", game.d.cards[20].name);
        // The buried card takes the up card's slot 20 and records who buried it.
        Assert.Equal(3, game.d.cards[20].whoBuriedMe);
        Assert.Equal("9♠", game.d.cards[15].name);
        Assert.Equal(3, game.whoDiscarded);
    }

    [Fact]
    public void NamingTrumpInRoundTwo()
    {
        // With autoplay off, the deal stops at the user's bid. The user passes and the game goes
        // on to round two.
        var game = Table.New(dealer: 2, autoplay: false);
        game.Deal(Table.Deck(Table.EastNames));
        game.HandlePlayerBid(0, null, false);

        Assert.True(game.startRound2);
        Assert.Equal(3, game.caller);
        Assert.Equal(Suit.Diamonds, game.trumpSuit);
        Assert.True(game.Find("9♠").used);
        // No discard happens when trump is named in round two, so whoDiscarded stays -1.
        Assert.Equal(-1, game.whoDiscarded);
    }

    [Fact]
    public void GoingAloneSkipsThePartner()
    {
        var game = Table.New(dealer: 0);
        game.Deal(Table.Deck(Table.WestAlone));

        Assert.True(game.alone);
        Assert.Equal(1, game.caller);
        // Seat 3's cards, slots 15 to 19, are never played when West goes alone.
        Assert.All(game.d.cards.GetRange(15, 5), c => Assert.False(c.used));
        Assert.Equal(5, game.players[1].tricks);
        // A lone caller taking all 5 tricks scores 4.
        Assert.Equal(4, game.players[1].score);
    }

    [Fact]
    public void AllPassTwiceRedealsToTheNextDealer()
    {
        var game = Table.New(dealer: 2, autoplay: false);
        var deck = Table.Deck(Table.AllPass);
        game.Deal(deck);
        game.HandlePlayerBid(0, null, false);
        Assert.True(game.startRound2 && game.vm.Bid2Vis);
        game.HandlePlayerBid(0, null, false);

        //A new deal: round one again, the user (left of the new dealer) bids first.
        Assert.Equal(3, game.dealer);
        // The new dealer is stored under "Dealer" in the "Euchre" preferences, which is how it
        // survives a restart.
        Assert.Equal(3, Preferences.Get("Dealer", -1, "Euchre"));
        Assert.False(game.startRound2);
        Assert.True(game.vm.Bid1Vis);
        Assert.NotEqual(deck, game.d.cards);
    }

    [Fact]
    public void TheLeftBowerBeatsTheAceAndTheRightBeatsTheLeft()
    {
        //Seats 1..3 are people in a session, so every card is chosen here.
        var session = new GameData { Players = Enumerable.Range(0, 4).Select(i => new PlayerData()).ToList() };
        var game = Table.New(dealer: 3, autoplay: false, session);
        game.Deal(Table.Deck("AS 9H TH 9C TC  JC KS QH KH AH  TS JS QC KC AC  QS 9D TD QD KD  9S  AD JH JD"));
        game.HandlePlayerBid(0, game.d.cards[20], false);
        game.HandleDiscard(3, new List<Card> { game.Find("K♦") });

        // Spades are trump, so West's J♣, the left bower, beats the user's A♠ and takes the trick.
        game.UserPlayed(game.Find("A♠"));
        game.HandlePlayCard(1, new List<Card> { game.Find("J♣") });
        game.HandlePlayCard(2, new List<Card> { game.Find("10♠") });
        game.HandlePlayCard(3, new List<Card> { game.Find("9♠") });
        Assert.Equal((1, 1, 0), (game.players[1].tricks, game.players[3].tricks, game.players[0].tricks));
        Assert.Equal("Won", game.vm.WestLastText);
        Assert.Equal(1, game.leader);
        Assert.Equal(3, game.trumpLeft);

        // West leads the next trick as winner. North's J♠, the right bower, beats West's K♠.
        game.HandlePlayCard(1, new List<Card> { game.Find("K♠") });
        game.HandlePlayCard(2, new List<Card> { game.Find("J♠") });
        game.HandlePlayCard(3, new List<Card> { game.Find("Q♠") });
        game.UserPlayed(game.Find("9♥"));
        Assert.Equal(1, game.players[2].tricks);
        Assert.Equal("Won", game.vm.NorthLastText);
        Assert.Equal(3, game.cardsLeft);
        // Spades have now been led twice.
        Assert.Equal(2, game.sLead[Suit.Spades]);
    }

    [Theory]
    [InlineData(0, 3, false, 1, "We made it, scored: 1")]
    [InlineData(0, 5, false, 2, "We made it, scored: 2")]
    [InlineData(0, 5, true, 4, "We made it alone, scored: 4")]
    [InlineData(1, 2, false, 2, "We euchred them, scored: 2")]
    public void Scoring(int caller, int tricks, bool alone, int we, string result)
    {
        var game = Table.New(dealer: 0);
        // Only caller, partner, alone and tricks are set before ScoreHand. The partner's seat is
        // always caller plus 2. Example: caller 0 with 3 tricks scores 1; with 5 it scores 2;
        // alone with 5 it scores 4. When seat 1 calls and makes only 2, seats 0 and 2 score 2 for
        // the euchre.
        game.caller = caller;
        game.partner = caller + 2;
        game.alone = alone;
        game.players[caller].tricks = game.players[caller + 2].tricks = tricks;
        game.ScoreHand();

        Assert.Equal(we, game.players[0].score);
        Assert.Equal(we, game.players[2].score);
        // vm.We starts with a space and then the score.
        Assert.StartsWith(" " + we, game.vm.We);
        Assert.Equal(result, Game.handHistoryList[0].GameLessonTitle);
    }

    [Fact]
    public void TheGameEndsAtWinScore()
    {
        var game = Table.New(dealer: 0);
        // Hands are dealt until either team records a win, capped at 60 hands. The
        // null-conditional shuffle covers the first pass, before any deck exists.
        for (int hand = 0; hand < 60 && game.players[0].wins + game.players[1].wins == 0; hand++)
        {
            game.d?.Shuffle();
            game.Deal();
        }

        //The winners reached 10, the scores start again and the result says who won.
        bool weWon = game.players[0].wins == 1;
        Assert.Equal(1, game.players[0].wins + game.players[1].wins);
        Assert.True(int.Parse((weWon ? game.vm.We : game.vm.They).Split('\n')[0]) >= 10);
        Assert.Equal(0, game.players[0].score + game.players[1].score);
        Assert.StartsWith(weWon ? "You earned" : "They took the game", Game.handHistoryList[0].Sitch);
    }

    [Fact]
    public void TheDealMovesOnAfterEachHandAndSurvivesARestart()
    {
        var game = Table.New(dealer: 3);
        game.Deal(Table.Deck(Table.OrderUp));

        // After one hand the deal moves from seat 3 to seat 0, and a fresh EuGame reads the same
        // dealer back.
        Assert.Equal(0, game.dealer);
        Assert.Equal(0, new EuGame().dealer);
    }

    //The user holds J♠ A♠ K♠ A♥ 9♦ with spades up; the left bower (J♣) is in the kitty.
    private static EuGame Bidding()
    {
        var game = Table.New(dealer: 3, autoplay: false);
        game.Deal(Table.Deck(Table.OrderUp));
        return game;
    }

    [Fact]
    public void CardsAreEquivalentWhenEveryCardBetweenThemIsOutOfPlay()
    {
        var game = Bidding();
        Card right = game.Find("J♠"), ace = game.Find("A♠"), king = game.Find("K♠"), left = game.Find("J♣");
        Assert.False(game.Equivalent(right, ace));
        left.used = true;
        // Once the left bower, the only card ranked between them, is used, the right bower and the
        // ace count as equal.
        Assert.True(game.Equivalent(right, ace));

        //The user's own ace lies between the right bower and the king.
        Assert.False(game.Equivalent(right, king));
        // With the fourth argument true, the user's own ace no longer keeps the right bower and
        // king apart.
        Assert.True(game.Equivalent(right, king, false, true));

        //A card on the table this trick fills the gap, unless table cards don't count.
        game.players[1].played = left;
        Assert.False(game.Equivalent(right, ace, true));
        Assert.False(game.Equivalent(ace, game.Find("A♥")));
    }

    //North takes up diamonds; East, the last seat, leads the king of K♣ Q♣ 9♣, as good as the queen.
    [Fact]
    public void EastLeadsTheHighOfEquivalentCards()
    {
        var game = Table.New(dealer: 2, autoplay: false);
        game.Deal(Table.Deck("9S TC KD AC JD  QS JC JH KS AS  KH TS QH 9D TD  QC JS 9C QD KC  AD  9H AH TH"));
        game.HandlePlayerBid(0, null, false);

        Assert.Equal((2, Suit.Diamonds), (game.caller, game.trumpSuit));
        Assert.Equal("K♣", game.players[3].played.name);
    }

    [Fact]
    public void AVirtualAceHasNoHigherCardStillInPlay()
    {
        var game = Bidding();
        Card ace = game.Find("A♥"), king = game.Find("K♥");
        // A♥ has no higher heart; K♥ is not virtual while A♥ is still out. Null gives false.
        Assert.True(game.IsVirtualAce(ace));
        Assert.False(game.IsVirtualAce(king));
        Assert.False(game.IsVirtualAce(null));

        //A buried card is gone for the seat that buried it only.
        ace.whoBuriedMe = 3;
        Assert.False(game.IsVirtualAce(king));
        game.whoseTurn = 3;
        // The same buried ace counts as gone only when the burying seat, 3, is the one asking.
        Assert.True(game.IsVirtualAce(king));
    }

    [Fact]
    public void ATrickIsTakenByTrumpOrAHigherCardOfTheSuitLed()
    {
        var game = Bidding();
        game.leadSuit = Suit.Hearts;
        game.hPC = game.Find("Q♥");
        // hPC and hPR are the card and rank currently winning the trick; here that is Q♥ with
        // hearts led.
        game.hPR = game.hPC.rank;

        Assert.True(game.TakesTrick(game.Find("K♥")));
        // Any spade, even the 9, takes a hearts trick because spades are trump.
        Assert.True(game.TakesTrick(game.Find("9♠")));
        Assert.False(game.TakesTrick(game.Find("10♥")));
        Assert.False(game.TakesTrick(game.Find("A♦")));
    }

    [Fact]
    public void TheHandIsSizedUpForBiddingAndForPlay()
    {
        var game = Bidding();
        game.EvaluateForBid(0);
        // The user holds J♠ A♠ K♠ A♥ 9♦ with spades as trump.
        Assert.Equal((15, 3, 14, 1, 1, 1), (game.pts, game.ntrump, game.trumpPts, game.nAces, game.realAces, game.losers));
        Assert.True(game.topTrump);

        game.EvaluateHand(0);
        Assert.Equal(new[] { "J♠", "A♠", "K♠" }, game.trump.Select(c => c.name));
        Assert.Equal("A♥", game.highSuit.name);
        Assert.Equal("9♦", game.junkCard.name);
        Assert.Equal("J♠", game.highCard.name);
        Assert.Equal(1, game.losers);
        Assert.Equal(new[] { "JUNK_VOID" }, game.junkAdviceIds);
    }
}
