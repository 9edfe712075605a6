using CardGame.ViewModels;
using King9CompanionsNS;
using Microsoft.Maui.Storage;

namespace CardGame
{
    //The card-game base: the deal, the turn flow, the trick, the hand's evaluation and the trainer.
    //Each game supplies its bidding, card choices, card ranks, discard and scoring.
    public abstract class Game
    {
        /// <summary>
        /// Milliseconds of pause between computer cards when no "Delay" setting is kept.
        /// </summary>
        public const int DELAY = 300;
        //The user's decisions are appended, hand results inserted at [0].
        public static List<HandHistory> handHistoryList = new List<HandHistory>();

        public int cardsPP, nPlayers, decksize, lowdeck, highdeck, lowTrumpRank, numSuits = 4, trumpLeft;
        public int dealer, partner, caller, leader, whoseTurn, cardsLeft, whoDiscarded = -1;
        public int pts, ntrump, losers, uncoveredLosers, nAces, realAces, trumpPts, totalTrumpRanks;
        public int highRank, hPR = -1, nOver, nYours;
        public bool startRound2, alone, autoplay, enableUser, discarding, riskyBid, detectedAdvanced, topTrump;
        public bool foundEquivalents, weWin, theyWin, aloneSuggest;
        public Suit trumpSuit, bidsuit, bidSuggest, leadSuit, longS, shortS;
        public Card upCard, suggest, junkCard, highCard, highSuit, hPC;
        public List<Card> trump = new List<Card>(), alternateCards = new List<Card>(), highSuitAlts = new List<Card>(), junkAlts = new List<Card>();
        public List<string> lessonIds = new List<string>(), adviceIds = new List<string>(), junkAdviceIds = new List<string>();
        public List<string> shortAdviceIds = new List<string>(), longAdviceIds = new List<string>();
        //clrSuits: the suits of the cards the caller has played, one a trick.
        public List<Suit> clrSuits = new List<Suit>(), altShortS = new List<Suit>();
        /// <summary>
        /// sLead counts how often each suit has been led this hand; Deal zeroes it.
        /// </summary>
        public Dictionary<Suit, int> nSuit = new Dictionary<Suit, int>(), sLead = new Dictionary<Suit, int>();
        public Dictionary<Suit, Card> high = new Dictionary<Suit, Card>(), low = new Dictionary<Suit, Card>();
        /// <summary>
        /// saveName, the assembly's name, names the preference store that Dealer and the settings
        /// are kept in.
        /// </summary>
        public string highSuitAdvice = "", deal_symbol = "D", saveName = typeof(Game).Assembly.GetName().Name;
        public Random rnd = new Random();
        public List<Player> players = new List<Player>();
        public Deck d;
        public MainViewModel vm;
        public King9Companions companions;
        public Training training = new Training();
        //Pause between computer cards once the hand's result is settled.
        private int releaseDelay;
        private readonly string[] seats = { "South", "West", "North", "East" };

        public Game()
        {
            // The dealer is restored so the deal keeps rotating across restarts; EndHand writes it
            // back.
            dealer = Preferences.Get("Dealer", 0, saveName);
            if (!King9Companions.IsSolo())
                companions = new King9Companions();
            InitDictionaries();
        }

        public abstract Suit GetBid(int who);
        public abstract void HandlePlayerBid(int who, Card choice, bool playalone);
        public abstract Card GetLeadCard(int who);
        public abstract Card GetFollowCard(int who);
        public abstract void SetCardRanks(Suit t);
        public abstract Card SelectDiscard(int who);
        public abstract void SwapDiscards(Card dCard);
        public abstract void ScoreHand();
        public abstract void ScoreEndGame(string hResult);
        public abstract void UpdateScore();
        public abstract void HandlePlayCard(int who, List<Card> c);
        public abstract void HandleDiscard(int who, List<Card> c);

        //Deal d.cards, or the given deck in its order, five a seat from seat 0; [20] is the up card.
        public virtual int Deal(List<Card> deck = null)
        {
            // The deck is built once, and its Card objects are reused every hand; a given deck
            // replaces only the order.
            d ??= new Deck(lowdeck, highdeck);
            if (deck != null)
                d.cards = new List<Card>(deck);
            // A deck of the wrong size is refused with -1 before anything is reset.
            if (d.cards.Count != decksize)
                return -1;
            // The same Card objects come back every hand, so last hand's marks must go.
            foreach (Card c in d.cards)
            {
                c.used = false;
                c.whoBuriedMe = -1;
            }
            foreach (Player p in players)
            {
                p.played = p.tossed = null;
                p.tricks = 0;
                p.outtaTrump = false;
                p.response = "";
                p.aceBuried.Clear();
                // Next's upper bound is exclusive, so each is 1, 2 or 3 for this hand.
                p.handAgg = rnd.Next(1, 4);
                p.handIQ = rnd.Next(1, 4);
            }
            for (Suit s = NextSuit(Suit.End); s != Suit.End; s = NextSuit(s))
                sLead[s] = 0;
            clrSuits.Clear();
            // There is one trick per card in a hand, so cardsLeft counts the tricks still to play.
            cardsLeft = cardsPP;
            whoDiscarded = -1;
            discarding = alone = weWin = theyWin = enableUser = false;
            hPC = suggest = null;
            hPR = -1;
            // int.MaxValue lets Math.Min in NextTurn pick the setting until EnableEarlyRelease
            // lowers it.
            releaseDelay = int.MaxValue;
            for (int i = 0; i < nPlayers; i++)
            {
                vm.Set(false, seats[i] + "DealVis");
                vm.Set(0, seats[i] + "LastVis");
                vm.Set("", seats[i] + "Tricks");
            }
            ShowPlayerResponses();
            return 0;
        }

        //The bid is in: stop taking the user's input, and judge the user's bid.
        public virtual void PostBid()
        {
            vm.Bid1Vis = vm.Bid2Vis = vm.BidVis = vm.PlayVis = false;
            if (enableUser)
            {
                enableUser = false;
                // A pass is right when a pass was suggested, whatever alone says; a bid needs both
                // the suit and alone to match.
                Judge(null, bidsuit == bidSuggest && (bidsuit == Suit.None || alone == aloneSuggest));
            }
        }

        //The user's discard is taken; the game swaps it for the up card.
        public virtual Task<bool> UserDiscarded(int cardNum, List<Card> cards = null)
        {
            enableUser = false;
            return Task.FromResult(true);
        }

        //A trick starts; when the dealer still has to discard, that comes first.
        public virtual void Lead(int who)
        {
            if (discarding)
            {
                // The user discards by tapping; the suggestion is ready for judging.
                if (dealer == 0 && !autoplay)
                {
                    suggest = SelectDiscard(0);
                    Prompt("Discard a card");
                    return;
                }
                if (Remote(dealer))
                {
                    companions.WaitFor(dealer, "discard");
                    return;
                }
                // A computer dealer discards at once, then the trick starts.
                SwapDiscards(SelectDiscard(dealer));
            }
            leader = whoseTurn = who;
            // With hPC null, the first card played takes the trick.
            hPC = null;
            hPR = -1;
            for (int i = 0; i < nPlayers; i++)
            {
                players[i].played = null;
                vm.Set(false, seats[i] + "cardVis");
            }
            NextTurn();
        }

        //Ask the seat whose turn it is for a card: the user, a remote companion, or the computer.
        private void NextTurn()
        {
            // This test must come before Remote, since Remote can be true for seat 0 in a session.
            if (whoseTurn == 0 && !autoplay)
            {
                // The suggestion is the card the computer would choose for seat 0.
                suggest = whoseTurn == leader ? GetLeadCard(0) : GetFollowCard(0);
                Prompt(whoseTurn == leader ? "Your lead" : "Your play");
            }
            else if (Remote(whoseTurn))
            {
                companions.WaitFor(whoseTurn, "play");
            }
            else
            {
                Card c = whoseTurn == leader ? GetLeadCard(whoseTurn) : GetFollowCard(whoseTurn);
                // Wait blocks this thread for the pause. After EnableEarlyRelease the shorter
                // pause wins: a setting of 300 and a release of 50 give 50.
                Task.Delay(Math.Min(releaseDelay, SettingsGet("Delay", DELAY))).Wait();
                // PlayCard calls NextTurn again, so computer seats play in nested calls until a
                // user or remote seat is reached or the hand ends.
                PlayCard(c);
            }
        }

        //As in EuGame's bidding: in a session, a seat that the computer doesn't play moves through the handlers.
        private bool Remote(int seat)
        {
            // The computer plays the seat only for seat 0 under autoplay, in a solo game, or for a
            // dogbot seat when hosting; otherwise the seat waits on the companions.
            return !((autoplay && seat == 0) || King9Companions.IsSolo() || (King9Companions.IsHost() && King9Companions.myGameData.Players[seat].dogbot));
        }

        //Show the user the suggested move and wait for the tap.
        private void Prompt(string text)
        {
            // The snapshot goes first because UpdateSpoiler reads the last history entry, which
            // this adds.
            DecisionSnapshot(suggest, Suit.None, false);
            UpdateSpoiler();
            UpdateAdvice();
            vm.South = text;
            // Taps are taken only from here on, once the prompt is ready.
            enableUser = true;
        }

        //Seat whoseTurn plays c; then the next seat plays, or the trick ends and the next starts or the hand is scored.
        public void PlayCard(Card c)
        {
            Player p = players[whoseTurn];
            p.played = c;
            c.used = true;
            if (whoseTurn == leader)
            {
                leadSuit = c.suit;
                sLead[leadSuit]++;
            }
            else if (c.suit != leadSuit && !c.isTrump)
                p.tossed = c;
            // A card that isn't trump under a trump lead shows that the seat is out of trump.
            if (leadSuit == trumpSuit && !c.isTrump)
                p.outtaTrump = true;
            if (c.isTrump)
                trumpLeft--;
            if (whoseTurn == caller)
                clrSuits.Add(c.suit);
            // A trump takes only when its rank is over hPR, so the ranks must set every trump
            // above the plain cards.
            if (TakesTrick(c))
            {
                hPC = c;
                hPR = c.rank;
            }
            vm.Set(c.color, seats[whoseTurn] + "Color");
            vm.Set(c.name, seats[whoseTurn] + "card");
            vm.Set(true, seats[whoseTurn] + "cardVis");
            RefreshHand();

            // The trick is over when the turn comes back round to the leader.
            int next = NextPlayer(whoseTurn);
            if (next != leader)
            {
                whoseTurn = next;
                NextTurn();
            }
            else
            {
                // EndTrick sets leader to the winner, who then leads.
                EndTrick();
                if (cardsLeft > 0)
                    Lead(leader);
                else
                    ScoreHand();
            }
        }

        //The user's card: taken on the user's turn, when it follows suit where the hand can.
        public void UserPlayed(Card c)
        {
            // Taps out of turn, during the discard or the bid, or without a card are turned away.
            if (!enableUser || discarding || vm.BidVis || whoseTurn != 0 || c == null)
            {
                vm.South = "Wait for your turn";
                return;
            }
            // Only the user's unplayed cards count toward holding the suit led.
            if (whoseTurn != leader && c.suit != leadSuit && Hand(0).Any(h => h.suit == leadSuit))
            {
                vm.South = "You must follow " + ToSuitString(leadSuit, true);
                return;
            }
            enableUser = false;
            // The suggestion and the equivalent alternates kept with it are all judged right.
            Judge(c, c == suggest || alternateCards.Contains(c));
            PlayCard(c);
        }

        //Mark the user's decision right or wrong, then close it.
        private void Judge(Card played, bool right)
        {
            // The last entry is the open decision, because decisions are appended and hand results
            // go to [0]; the cast below needs it to be a DogTrainingItem.
            HandHistory item = handHistoryList[handHistoryList.Count - 1];
            item.Played = played;
            item.Success = 0;
            item.SuccessColor = "DarkRed";
            if (right)
            {
                vm.Suggest = MarkSuccess();
                vm.SouthImg = "";
            }
            else
            {
                string img = training.GetImg(((DogTrainingItem)item).Id, "FailImg");
                // A lesson without its own fail image falls back to fail.png.
                vm.SouthImg = string.IsNullOrEmpty(img) ? "fail.png" : img + ".png";
                vm.Suggest = "";
            }
            alternateCards.Clear();
            lessonIds.Clear();
            suggest = null;
            // lessonIds is already cleared, so this blanks the spoiler.
            UpdateSpoiler();
        }

        //Decide the trick: the card that took it (the highest trump, else the highest of the suit led) wins it
        //for its team; the winner leads next.
        protected virtual void EndTrick()
        {
            // The first card of every trick sets hPC, so a winner is always found.
            int winner = players.FindIndex(p => p.played == hPC);
            players[winner].tricks++;
            // Partners sit across and both count the trick: with four seats, a trick won by seat 1
            // counts for seats 1 and 3.
            players[(winner + nPlayers / 2) % nPlayers].tricks++;
            cardsLeft--;
            for (int i = 0; i < nPlayers; i++)
            {
                Card c = players[i].played;
                vm.Set(false, seats[i] + "cardVis");
                vm.Set(c == null ? 0 : 100, seats[i] + "LastVis");
                if (c != null)
                {
                    vm.Set(c.name, seats[i] + "Last");
                    vm.Set(c.color, seats[i] + "LastColor");
                    vm.Set(i == winner ? "Won" : "", seats[i] + "LastText");
                }
                vm.Set(players[i].tricks.ToString(), seats[i] + "Tricks");
                players[i].played = null;
            }
            leader = winner;
        }

        //The hand is over: the deal moves on. The tricks stay until the next deal.
        public void EndHand()
        {
            enableUser = false;
            vm.South = "";
            dealer = (dealer + 1) % nPlayers;
            Preferences.Set("Dealer", dealer, saveName);
        }

        //The game is over: scores and euchres start again.
        public void EndGame()
        {
            foreach (Player p in players)
            {
                p.score = 0;
                p.defeats = 0;
            }
        }

        //The hand's result is settled: the rest plays out quickly.
        public void EnableEarlyRelease(int delay)
        {
            releaseDelay = delay;
        }

        protected virtual int NextPlayer(int p)
        {
            // Seats play in index order, wrapping back to 0.
            return (p + 1) % nPlayers;
        }

        public static Suit NextSuit(Suit s)
        {
            // None + 1 is Spades, and Diamonds + 1 is End, which stops the suit loops.
            return s == Suit.End ? Suit.None + 1 : s + 1;
        }

        public static string ToSuitString(Suit s, bool symbol)
        {
            // Only the four suits work: Spades (1) picks index 0, while None or End fall outside
            // the string and throw.
            return symbol ? "♠♥♣♦".Substring((int)s - 1, 1) : s.ToString();
        }

        public virtual string MakeSubs(string s)
        {
            // A null text stays null.
            return s?.Replace("[TRUMP]", ToSuitString(trumpSuit, true));
        }

        public T SettingsGet<T>(string key, T defaultValue)
        {
            return Preferences.Get(key, defaultValue, saveName);
        }

        //Show the user's hand.
        public void RefreshHand()
        {
            // The user's hand is the first cardsPP cards of the deck, seat 0's block.
            for (int i = 0; i < cardsPP; i++)
            {
                vm.Set(d.cards[i].name, "Card" + (i + 1));
                vm.Set(!d.cards[i].used, "Card" + (i + 1) + "Vis");
            }
        }

        public void ShowPlayerResponses()
        {
            for (int i = 0; i < nPlayers; i++)
                vm.Set(players[i].response, seats[i]);
        }

        public void InitDictionaries()
        {
            for (Suit s = NextSuit(Suit.End); s != Suit.End; s = NextSuit(s))
            {
                nSuit[s] = 0;
                high[s] = low[s] = null;
            }
        }

        //The cards seat still holds.
        private List<Card> Hand(int seat)
        {
            // Seat n's cards are the block from n × cardsPP: with five a seat, seat 2 holds
            // d.cards[10..14].
            return d.cards.GetRange(seat * cardsPP, cardsPP).FindAll(c => !c.used);
        }

        //Seat who's five cards under the current ranks.
        public void EvaluateForBid(int who)
        {
            pts = ntrump = losers = nAces = realAces = trumpPts = totalTrumpRanks = 0;
            topTrump = false;
            InitDictionaries();
            // All five cards count here, played or not, since the bid comes before play.
            foreach (Card c in d.cards.GetRange(who * cardsPP, cardsPP))
            {
                pts += c.value;
                nSuit[c.suit]++;
                if (c.isTrump)
                {
                    ntrump++;
                    trumpPts += c.value;
                    totalTrumpRanks += c.rank;
                    // topTrump is set when any trump held is the highest left of its suit.
                    topTrump |= IsVirtualAce(c);
                }
                else if (IsVirtualAce(c))
                {
                    nAces++;
                    // Only a card of rank lowTrumpRank - 1 counts as a real ace.
                    if (c.rank == lowTrumpRank - 1)
                        realAces++;
                }
                else
                    losers++;
            }
        }

        //Size up seat who's cards against what has been played, for a new lead or follow.
        public void EvaluateHand(int who)
        {
            adviceIds.Clear();
            lessonIds.Clear();
            alternateCards.Clear();
            junkAdviceIds.Clear();
            junkAlts.Clear();
            highSuitAlts.Clear();
            shortAdviceIds.Clear();
            longAdviceIds.Clear();
            altShortS.Clear();
            InitDictionaries();
            List<Card> hand = Hand(who);
            foreach (Card c in hand)
            {
                nSuit[c.suit]++;
                if (high[c.suit] == null || c.rank > high[c.suit].rank)
                    high[c.suit] = c;
                if (low[c.suit] == null || c.rank < low[c.suit].rank)
                    low[c.suit] = c;
            }
            // Highest first, so the last trump that beats a rank is the lowest one that does.
            trump = hand.FindAll(c => c.isTrump).OrderByDescending(c => c.rank).ToList();

            //Sure winners to lead (the shortest suit's first), and losers.
            losers = uncoveredLosers = nAces = realAces = 0;
            highSuit = null;
            highSuitAdvice = "";
            foreach (Card c in hand.Where(c => !c.isTrump))
            {
                if (IsVirtualAce(c))
                {
                    nAces++;
                    if (c.rank == lowTrumpRank - 1)
                        realAces++;
                    // The sure winner of the shortest suit is led first, and equal lengths are
                    // kept as alternates; ADV_SHORT1 is added once sure winners sit in suits of
                    // different lengths.
                    if (highSuit == null || nSuit[c.suit] < nSuit[highSuit.suit])
                    {
                        if (highSuit != null)
                            highSuitAdvice = "ADV_SHORT1";
                        highSuitAlts.Clear();
                        highSuit = c;
                    }
                    else if (nSuit[c.suit] == nSuit[highSuit.suit])
                        highSuitAlts.Add(c);
                    else
                        highSuitAdvice = "ADV_SHORT1";
                }
                else
                {
                    losers++;
                    // A loser is uncovered when the top card held of its suit isn't a sure winner
                    // either.
                    if (!IsVirtualAce(high[c.suit]))
                        uncoveredLosers++;
                }
            }

            //Junk: the lowest loser, from the shortest suit; trump only when nothing else is left.
            junkCard = hand.OrderBy(c => c.isTrump).ThenBy(c => IsVirtualAce(c)).ThenBy(c => c.rank).ThenBy(c => nSuit[c.suit]).FirstOrDefault();
            if (junkCard != null)
            {
                // Cards equal on every sort key are equally good junk.
                junkAlts.AddRange(hand.Where(c => c != junkCard && c.rank == junkCard.rank && c.isTrump == junkCard.isTrump &&
                    IsVirtualAce(c) == IsVirtualAce(junkCard) && nSuit[c.suit] == nSuit[junkCard.suit]));
                // JUNK_W_ACE_SIGNAL applies when the top card held of the junk's suit is a sure
                // winner; JUNK_VOID applies when the junk is its suit's only card and trump is
                // held.
                if (!junkCard.isTrump && high[junkCard.suit] != junkCard && IsVirtualAce(high[junkCard.suit]))
                    junkAdviceIds.Add("JUNK_W_ACE_SIGNAL");
                else if (!junkCard.isTrump && nSuit[junkCard.suit] == 1 && trump.Count > 0)
                    junkAdviceIds.Add("JUNK_VOID");
            }

            //The longest and shortest plain suits held.
            List<Suit> plain = hand.Where(c => !c.isTrump).Select(c => c.suit).Distinct().ToList();
            // With no plain cards, both fall back to trump.
            longS = shortS = trumpSuit;
            if (plain.Count > 0)
            {
                // Ties in length go to the suit with the higher top card.
                shortS = plain.OrderBy(s => nSuit[s]).ThenByDescending(s => high[s].rank).First();
                longS = plain.OrderByDescending(s => nSuit[s]).ThenByDescending(s => high[s].rank).First();
                altShortS.AddRange(plain.Where(s => s != shortS && nSuit[s] == nSuit[shortS]));
                shortAdviceIds.Add("ADV_SHORT1");
                if (nSuit[shortS] == 1)
                    shortAdviceIds.Add("ADV_SHORT2");
                longAdviceIds.Add("ADV_LONG1");
                if (nSuit[longS] >= 3)
                    longAdviceIds.Add("ADV_LONG2");
            }

            //The boss trump, and the cards over the one winning the trick.
            highCard = d.cards.Where(c => c.isTrump && !Used(c)).OrderByDescending(c => c.rank).FirstOrDefault();
            highRank = highCard == null ? -1 : highCard.rank;
            nOver = nYours = 0;
            if (hPC != null)
            {
                // nOver counts the cards of hPC's suit over it still out; nYours counts those held
                // among them.
                foreach (Card c in d.cards.Where(c => c.suit == hPC.suit && c.rank > hPR && !Used(c)))
                {
                    nOver++;
                    if (hand.Contains(c))
                        nYours++;
                }
            }
        }

        //Played, turned down, or buried by the seat whose turn it is.
        public bool Used(Card c)
        {
            // A card a seat buried counts as gone only for that seat.
            return c.used || c.whoBuriedMe == whoseTurn;
        }

        //No higher card of its suit is still in play.
        public bool IsVirtualAce(Card c)
        {
            // c passes itself through equal rank, and null is never one: once A and K of a suit
            // are played at plain ranks, its Q qualifies.
            return c != null && d.cards.All(o => o.suit != c.suit || o.rank <= c.rank || Used(o));
        }

        public bool IsAtLeastVirtualAce(Card c)
        {
            return c != null && (c.isTrump || IsVirtualAce(c));
        }

        //c would win the trick if it were played now.
        public bool TakesTrick(Card c)
        {
            // The first card of a trick always takes it.
            return hPC == null || ((c.suit == leadSuit || c.isTrump) && c.rank > hPR);
        }

        public bool IsHighest(int seat)
        {
            return players[seat].played != null && players[seat].played == hPC;
        }

        //a and b are of one suit and every card between them is out of play. With ownCards the cards
        //whoseTurn holds fill the gap; with notTable the cards on the table this trick don't.
        public bool Equivalent(Card a, Card b, bool notTable = false, bool ownCards = false)
        {
            if (a == null || b == null || a.suit != b.suit)
                return false;
            List<Card> hand = Hand(whoseTurn);
            foreach (Card c in d.cards)
            {
                // Only ranks strictly between a and b matter, so cards next to each other in rank
                // are always equivalent.
                if (c.suit != a.suit || c.rank <= Math.Min(a.rank, b.rank) || c.rank >= Math.Max(a.rank, b.rank))
                    continue;
                bool onTable = players.Exists(p => p.played == c);
                // A card fills the gap if it is out of play, unless notTable is set and it lies on
                // the table; with ownCards, a held card fills it too.
                if (!((Used(c) && !(notTable && onTable)) || (ownCards && hand.Contains(c))))
                    return false;
            }
            return true;
        }

        //The cards held that are equivalent to c, c among them.
        private List<Card> Equivalents(Card c, bool notTable)
        {
            List<Card> eq = Hand(whoseTurn).FindAll(h => h != c && Equivalent(c, h, notTable, true));
            // foundEquivalents only ever becomes true here; this method never clears it.
            foundEquivalents |= eq.Count > 0;
            eq.Add(c);
            return eq;
        }

        public Card HiEquiv(Card c, bool notTable = false)
        {
            return Equivalents(c, notTable).MaxBy(h => h.rank);
        }

        public Card LoEquiv(Card c, bool notTable = false, bool alts = false)
        {
            List<Card> eq = Equivalents(c, notTable);
            Card lo = eq.MinBy(h => h.rank);
            // Alternates are kept so that Judge also accepts the other equivalent cards.
            if (alts)
                alternateCards.AddRange(eq.Where(h => h != lo && !alternateCards.Contains(h)));
            return lo;
        }

        //Cards of c's suit under it still in other hands.
        public int NumCardsUnder(Card c)
        {
            List<Card> hand = Hand(whoseTurn);
            // Cards the seat holds itself are left out.
            return d.cards.Count(o => o.suit == c.suit && o.rank < c.rank && !Used(o) && !hand.Contains(o));
        }

        public int NumCardsUnused(Suit s)
        {
            return d.cards.Count(o => o.suit == s && !Used(o));
        }

        public Card GetCard(int rank, Suit s)
        {
            return d.cards.Find(c => c.rank == rank && c.suit == s);
        }

        //The lowest trump held that beats the trick.
        public Card TryTrump(string advice = null)
        {
            // trump is highest first, so this is the lowest trump over hPR; on a lead hPR is -1,
            // and any trump does.
            Card c = trump.LastOrDefault(t => t.rank > hPR);
            if (c != null && advice != null)
                AddAdvice(advice);
            return c;
        }

        public Card PlayTrump()
        {
            // Otherwise the lowest trump is played, so trump must not be empty.
            return TryTrump() ?? trump[trump.Count - 1];
        }

        //The lowest card of the suit led that beats the trick.
        public Card PlayEnough()
        {
            // The result is null when no card of the suit led can take the trick.
            return Hand(whoseTurn).Where(c => c.suit == leadSuit && TakesTrick(c)).OrderBy(c => c.rank).FirstOrDefault();
        }

        public Card Advise(Card c, string id)
        {
            AddAdvice(id);
            return c;
        }

        //Trumping in: say whether a trump stays behind to guard.
        public void GuardedTrumpAdvice()
        {
            AddAdvice(trump.Count > 1 ? "GUARDED_T" : "UNGUARDED_T");
        }

        public void AddAdvice(string id)
        {
            adviceIds.Add(id);
        }

        //A strategy is used only when the seat's skill reaches its lesson's level.
        public bool StartLesson(string id)
        {
            // A lesson's Level must be an integer; it is compared with the IQLevel's number, from
            // Beginner 0 to Expert 3.
            if (int.Parse(training.Get(id, "Level")) > (int)players[whoseTurn].GetIQLevel())
                return false;
            // Inserted at [0], so the lesson started last is the one shown and kept.
            lessonIds.Insert(0, id);
            return true;
        }

        //Keep the user's decision with the suggested move and its advice.
        public void DecisionSnapshot(Card c, Suit s, bool goAlone)
        {
            string id = lessonIds.Count > 0 ? lessonIds[0] : "";
            // The move reads like "Play 9♠", "Pass", "Order up ♥", or "Name ♥" once startRound2 is
            // set.
            string move = c != null ? (discarding ? "Discard " : "Play ") + c.name :
                s == Suit.None ? "Pass" : (startRound2 ? "Name " : "Order up ") + ToSuitString(s, true) + (goAlone ? " alone" : "");
            handHistoryList.Add(new DogTrainingItem
            {
                Id = id,
                GameLessonTitle = training.Get(id, "Title"),
                Sitch = move,
                DogLessonDisplay = MakeSubs(string.Join(" ", adviceIds.Distinct().Select(a => training.Get(a, "Text")))),
                Success = -1
            });
        }

        //Mark the last decision a success; the text tells the user.
        public string MarkSuccess()
        {
            HandHistory item = handHistoryList[handHistoryList.Count - 1];
            item.Success = 1;
            item.SuccessColor = "DarkGreen";
            return "<b>Well played!</b> " + item.GameLessonTitle;
        }

        //The lesson at hand, and how often the user has got it right.
        public void UpdateAdvice()
        {
            string id = lessonIds.Count > 0 ? lessonIds[0] : "";
            // Only the decided tries of this lesson count.
            var tries = handHistoryList.OfType<DogTrainingItem>().Where(h => h.Id == id && h.Success >= 0).ToList();
            vm.DogTitle = training.Get(id, "Title");
            vm.DogProgress = tries.Count(h => h.Success == 1) + " of " + tries.Count + " right";
        }

        //The suggested move and its advice, while a decision is open.
        public void UpdateSpoiler()
        {
            var item = handHistoryList.LastOrDefault() as DogTrainingItem;
            // With no lesson there is no spoiler.
            vm.Spoiler = lessonIds.Count == 0 || item == null ? "" : (item.Sitch + ". " + item.DogLessonDisplay).Trim();
        }
    }
}
