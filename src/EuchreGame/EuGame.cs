/*
 * Runs a four-seat euchre hand on a 24-card deck: it deals five cards to each seat with the
 * turned-up card in slot 20, runs both bidding rounds, picks bids, discards, leads and follows for
 * the computer seats, and scores each hand and the game. Card strength is recomputed for any suit
 * under test by SetCardRanks, so every card's rank, value, suit and isTrump reflect the last suit
 * ranked. Control runs Deal → Bid → PostBid. PostBid then loops back into Bid, redeals, or fixes
 * trump and calls Lead. While choosing a card or bid, the methods also fill lessonIds, adviceIds
 * and alternateCards to explain the choice.
 */
using CardGame;
using Microsoft.Maui.Storage;
using King9CompanionsNS;

namespace EuchreGame
{
    /// <summary>
    /// Euchre rules and computer play built on the Game base. Seat i's hand sits in d.cards[i *
    /// cardsPP] through d.cards[i * cardsPP + 4]. Slot 20 holds the turned-up card, and after the
    /// dealer discards it holds the buried card.
    /// </summary>
    public class EuGame : Game
    {
        /// <summary>
        /// leftSuit is the other suit of the same colour as the suit SetCardRanks last ranked
        /// (tempTrump). originalLeftSuit keeps the round-one value, the suit of the up card's
        /// colour that round two and MakeSubs call next.
        /// </summary>
        private Suit leftSuit, tempTrump, originalLeftSuit;
        /// <summary>
        /// Indexed by seat: 0 is the user, 2 the user's partner, 1 and 3 the opponents.
        /// </summary>
        private readonly string[] names = { "You", "West", "Partner", "East" };
        /// <summary>
        /// Skill level per seat, in the same order as names.
        /// </summary>
        private readonly int[] IQs = { 3, 1, 2, 0 };
        /// <summary>
        /// The card that was turned up. It is kept here because UserDiscarded and SwapDiscards
        /// later put a different card into slot 20.
        /// </summary>
        private Card prevUpCard;
        /// <summary>
        /// Working result of GetBid. Suit.None means pass.
        /// </summary>
        private Suit tempbidsuit;

        public EuGame()
        {
            // Five cards to each of four seats fills slots 0-19. Slot 20 is the up card, and the
            // last three cards of the 24-card deck never reach a hand.
            cardsPP = 5;
            // Equals the rank SetRank gives the trump nine (id 9 - 3 = 6). Off-suit ranks run 0-5
            // below it, so lowTrumpRank - 1 is an off-suit ace, - 2 a king, - 3 a queen, and the
            // lead and follow code leans on these offsets.
            lowTrumpRank = 6;
            decksize = 24;
            nPlayers = 4;
            for (int i = 0; i < nPlayers; i++)
            {
                // Seat number, skill level from IQs and display name are matched by position.
                players.Add(new Player(i, IQs[i], names[i]));
            }
        }

        //Deal the cards and start the bidding round
        public override int Deal(List<Card> deck = null)
        {
            // Any trump suit has seven cards in play: its six cards plus the jack of the same
            // colour. trumpLeft counts down from there as trump is seen.
            trumpLeft = 7;
            // Card ids run from 9 to 14. SetRank's arithmetic treats id 11 as the jack and id 14
            // as the ace.
            lowdeck = 9;
            highdeck = 14;
            // Hide last hand's dealer and up-card markers before the new deal is shown.
            vm.SouthcardVis = false;
            vm.WestcardVis = false;
            vm.NorthcardVis = false;
            vm.WestWestcardVis = false;
            vm.EastcardVis = false;
            // A -1 from the base deal ends here, before slot 20 is read or bidding starts.
            if (base.Deal(deck) == -1)
                return 0;
            // During bidding, partner means the dealer's partner, which GetBid uses to select the
            // dealer-side thresholds. PostBid reassigns it to the maker's partner once a suit is
            // bid.
            partner = (dealer + 2) % 4;
            //Turn over the face-up card.
            upCard = d.cards[20];
            trumpSuit = d.cards[20].displaySuit;
            // Rank the deck as if the up card's suit were trump, so the user's sorted hand and the
            // bid evaluators see round-one strength. displaySuit is used because SetRank rewrites
            // suit for the left bower.
            SetCardRanks(trumpSuit);
            d.SortCards(0, cardsPP);
            RefreshHand();

            // The up card is drawn in front of whichever seat dealt.
            if (dealer == 0)
            {
                vm.Southcard = d.cards[20].name;
                vm.SouthColor = d.cards[20].color;
                vm.SouthDealVis = true;
            }
            else if (dealer == 1)
            {
                vm.Westcard = d.cards[20].name;
                vm.WestColor = d.cards[20].color;
                vm.WestDealVis = true;
            }
            else if (dealer == 2)
            {
                vm.Northcard = d.cards[20].name;
                vm.NorthColor = d.cards[20].color;
                vm.NorthDealVis = true;
            }
            else
            {
                vm.Eastcard = d.cards[20].name;
                vm.EastColor = d.cards[20].color;
                vm.EastDealVis = true;
            }
            // Each deal starts in round one. PostBid sets this flag once the dealer passes.
            startRound2 = false;
            // Keep the turned card here before slot 20 can change hands.
            prevUpCard = d.cards[20];
            // Bid moves on from the given seat, so the first bidder is the seat after the dealer.
            Bid(dealer);

            return 0;
        }

        //Bidding round: clockwise from the player to the dealers left
        private void Bid(int plyr)
        {
            // Cleared before NextPlayer is called, because the override skips partner whenever
            // alone is set. A value left over from an earlier GetBid evaluation would otherwise
            // skip a bidder.
            alone = false;
            whoseTurn = NextPlayer(plyr);
            // Announces to the companion session, when one exists, whose bid is awaited.
            companions?.WaitFor(whoseTurn, "bid");
            // The user's own turn: show the bid controls and compute a suggestion, but do not bid.
            if (whoseTurn == 0 && !autoplay)
            {
                // Round one offers ordering up the shown card. Round two offers naming a suit.
                if (!startRound2)
                    vm.Bid1Vis = true;
                vm.Bid2Vis = startRound2;
                vm.BidVis = true;
                vm.PlayVis = true;
                if (!startRound2)
                    vm.South = "Pass or Play " + ToSuitString(d.cards[20].suit, true);
                else
                    vm.South = "Pass or Name Trump";
                // Clear the trainer title and progress text before the new decision is shown.
                vm.DogTitle = vm.DogProgress = "";

                //Canadian variant: the dealer's partner may not order up the right bower.
                if (!startRound2 && dealer == 2 && SettingsGet("Canadian", false) && d.cards[20].rank == 12)
                    vm.PlayVis = false;

                // GetBid runs for seat 0 only to produce the suggestion. It also sets alone, which
                // is copied as the alone suggestion.
                bidSuggest = GetBid(0);
                aloneSuggest = alone;
                DecisionSnapshot(null, bidSuggest, aloneSuggest);
                UpdateSpoiler();
                UpdateAdvice();
                enableUser = true;
            }
            else if ((autoplay && whoseTurn == 0) || King9Companions.IsSolo() || (King9Companions.IsHost() &&
                King9Companions.myGameData.Players[whoseTurn].dogbot))
            {
                //Get the computers bid by examining their cards.
                Card dummyBidCard = null;
                // This branch runs for seat 0 on autoplay, for a solo game, or for a dogbot seat
                // when this device is host. In any other case Bid returns having only announced
                // the wait, and the bid comes in through HandlePlayerBid.
                bidsuit = GetBid(whoseTurn);
                if (whoseTurn == 0)
                    DecisionSnapshot(null, bidsuit, alone);
                if (bidsuit != Suit.None)
                {
                    // The bid travels as a card of rank lowTrumpRank in the chosen suit, so only
                    // its suit matters. A pass sends null.
                    dummyBidCard = GetCard(lowTrumpRank, bidsuit);
                }
                //Take the seat and alone now: the task runs after the bidding has moved on.
                int bidder = King9Companions.IsHost() ? whoseTurn : King9Companions.playerNumber;
                bool bidAlone = alone;
                if (companions != null) Task.Run(() => companions.Bid(bidder, dummyBidCard, bidAlone).Wait());
                // PostBid runs on the current thread straight away and does not wait for the
                // companion send.
                PostBid();
            }
        }

        //Analyze the cards for the computer players bidding.
        public override Suit GetBid(int who)
        {
            // hiSuit starts at spades and keeps that value if no evaluated suit reaches bestPts.
            // riskyBid is set again by whichever rule accepts a weak bid.
            tempbidsuit = Suit.None;
            Suit hiSuit = Suit.Spades;
            riskyBid = false;

            // Lessons and advice are rebuilt on each call, so the advice reflects only this
            // evaluation.
            lessonIds.Clear();
            adviceIds.Clear();
            detectedAdvanced = false;

            //Hand evaluation for first round bidding.
            if (!startRound2)
            {
                lessonIds.Insert(0, "BID");

                // GetPts and the round-two loop re-rank the deck, so the up card's suit is
                // re-applied before the round-one evaluation.
                SetCardRanks(d.cards[20].displaySuit);
                //Evalute the cards in the players hand.
                EvaluateForBid(who);
                // leftSuit now belongs to the up card's suit. It is saved here before later
                // SetCardRanks calls overwrite it.
                originalLeftSuit = leftSuit;

                //
                // dealer and partner
                //
                if (who == dealer || who == partner)
                {
                    // The dealer would pick up the up card, so it is counted as if held: its value
                    // plus one extra point, one more trump, one more card of that suit, and one
                    // fewer loser.
                    if (who == dealer)
                    {
                        lessonIds.Insert(0, "BID_DEALER");
                        //Count the up card in the evaluation
                        pts += d.cards[20].value;
                        ntrump++;
                        nSuit[d.cards[20].suit]++;
                        losers--;
                        pts++;
                    }
                    else
                    {
                        lessonIds.Insert(0, "BID_PARTNER");
                        // Under the Canadian option, the dealer's partner facing a turned-up right
                        // bower gets the matching advice.
                        if (!startRound2 && dealer == 2 && SettingsGet("Canadian", false) && d.cards[20].rank == 12)
                        {
                            AddAdvice("CANADIAN");
                        }
                    }
                    // Dealer-side thresholds, each shifted by the current seat's aggression
                    // adjustment. At adjustment 0 they are 7 points with three trump, 10 points to
                    // play two trump, and 12 points for the two-trump PLAY advice.
                    int MIN_PTS = 7 + players[whoseTurn].GetAggAdjust();
                    int MIN_PLAY = 10 + players[whoseTurn].GetAggAdjust();
                    int MIN_PTS_W2T = 12 + players[whoseTurn].GetAggAdjust();
                    // trumpSuit still holds the up card's suit from Deal, so a true result orders
                    // up that suit.
                    if (DecideBid(MIN_PTS, MIN_PLAY, MIN_PTS_W2T))
                    {
                        tempbidsuit = trumpSuit;
                    }

                }
                //
                // defense
                //
                else
                {
                    lessonIds.Insert(0, "BID_DEFENSE");
                    // A defender ordering up hands the card to the opposing dealer, so half its
                    // value is subtracted and added back after the decision. With integer
                    // division, a right bower worth 8 costs 4, and a king or ace worth 3 costs 1.
                    pts -= d.cards[20].value / 2;
                    //Count the benefit of the dealer throwing up a better card.
                    if (whoseTurn == NextPlayer(dealer))
                        pts += 1;
                    // Defense needs more: 10 points with three trump and 12 to play two, each
                    // shifted by aggression.
                    int MIN_PTS = 10 + players[whoseTurn].GetAggAdjust();
                    int MIN_PLAY = 12 + players[whoseTurn].GetAggAdjust();
                    // Gate for ordering up: four or more trump, three trump with over 3 points, or
                    // two trump with over 9 points. Inside it, the first tests only choose which
                    // advice is shown.
                    if (ntrump > 3 || (ntrump == 3 && pts > 3) || (ntrump == 2 && pts > 9))
                    {
                        if (ntrump > 3 || (ntrump == 3 && pts >= MIN_PTS))
                        {
                            AddAdvice("PLAY_3T");
                        }
                        else if (ntrump == 2 && pts >= MIN_PLAY)
                        {
                            AddAdvice("PLAY");
                            if (nAces > 0)
                            {
                                AddAdvice("PLAY_ACES");
                            }
                            else if (topTrump)
                            {
                                AddAdvice("PLAY_RIGHT");
                            }
                        }

                        //Never play if the player has a better suit to name.
                        bool ignore_trump = false;
                        // Only the seat to the dealer's left, and only when the SANDBAG lesson
                        // starts, checks whether another suit scores at least pts. If one does,
                        // this seat does not order up, keeping that suit for round two.
                        if (who == (dealer + 1) % 4 && StartLesson("SANDBAG"))
                        {
                            // Each test skips the up card's own suit and is skipped once an
                            // earlier suit has matched.
                            if (d.cards[20].displaySuit != Suit.Diamonds && GetPts(who, Suit.Diamonds) >= pts)
                                ignore_trump = true;
                            if (!ignore_trump && d.cards[20].displaySuit != Suit.Clubs && GetPts(who, Suit.Clubs) >= pts)
                                ignore_trump = true;
                            if (!ignore_trump && d.cards[20].displaySuit != Suit.Spades && GetPts(who, Suit.Spades) >= pts)
                                ignore_trump = true;
                            if (!ignore_trump && d.cards[20].displaySuit != Suit.Hearts && GetPts(who, Suit.Hearts) >= pts)
                                ignore_trump = true;
                            // Each GetPts call re-ranked the whole deck, so the up card's ranking
                            // is restored here.
                            SetCardRanks(d.cards[20].displaySuit);
                            AddAdvice("SANDBAG");
                            if (ignore_trump)
                                AddAdvice("BETTER_SUIT");
                            else
                                AddAdvice("NOSANDBAG");
                        }

                        if (ignore_trump == false)
                        {
                            // Below the defense thresholds the order-up still happens, but it is
                            // flagged risky.
                            if (pts < MIN_PTS || (ntrump == 2 && pts < MIN_PLAY))
                            {
                                riskyBid = true;
                                AddAdvice("RISKY");
                            }
                            tempbidsuit = trumpSuit;
                        }
                    }
                    //Consider ordering up the right bower to block the dealer.
                    else
                    {
                        // Under the current ranking, rank 12 is the right bower, so the turned
                        // card is the jack of its own suit.
                        if (d.cards[20].rank == 12)
                        {
                            // Only the seat right after the dealer considers a block, and only at
                            // skill level 2 or above with the BLOCK lesson.
                            if (who == NextPlayer(dealer) && (int)players[who].GetIQLevel() >= 2 && StartLesson("BLOCK"))
                            {
                                // With the default target of 10, there is no block when our score
                                // is below 8 or the next seat already has 7 or more. An ace, no
                                // trump, or 7+ trump points with two trump also rule a block out.
                                int WIN_SCORE = SettingsGet("WinScore", 10);
                                if (players[who].score < WIN_SCORE - 2)
                                {
                                    AddAdvice("NOBLK_LOSCORE");
                                }
                                else if (players[NextPlayer(who)].score >= WIN_SCORE - 3)
                                {
                                    AddAdvice("NOBLK_HISCORE");
                                }
                                else if (realAces > 0)
                                {
                                    AddAdvice("NOBLK_ACE");
                                }
                                else if (ntrump == 0)
                                {
                                    AddAdvice("NOBLK_NOTRUMP");
                                }
                                else if (trumpPts >= 7 && ntrump >= 2)
                                {
                                    AddAdvice("NOBLK_TRUMP");
                                }
                                else
                                {
                                    // When no reason against applies, the right bower is ordered
                                    // up as a block and the bid is flagged risky.
                                    tempbidsuit = trumpSuit;
                                    riskyBid = true;
                                    AddAdvice("RISKY_BLOCK");
                                }
                            }
                            else
                            {
                                AddAdvice("NO_ORDER_RIGHT");
                            }
                        }
                        else
                        {
                            AddAdvice("PASS");
                        }
                    }
                    //Restore the up card's value.
                    pts += d.cards[20].value / 2;
                }
                // Alone reads the same pts, ntrump, nAces and losers, and may set alone even when
                // the result is a pass.
                Alone();
                // With the right bower turned up, the Canadian option stops the dealer's partner
                // from ordering unless going alone. A seat on the other side from the dealer never
                // goes alone here.
                if (d.cards[20].rank == 12)
                {
                    //Don't bid alone against partner if Canadian
                    if (who == partner && !alone && SettingsGet("Canadian", false))
                    {
                        tempbidsuit = Suit.None;
                    }

                    if (dealer % 2 != who % 2) alone = false;
                }
            }

            //
            //  Round 2
            //
            else
            {
                // Round two: each suit except the turned-down one is tried as trump, and the best
                // qualifying suit is kept.
                lessonIds.Insert(0, "BID_2ND");

                //Evaluate each suit and save the best one encountered.
                int bestPts = 0, bestLosers = 0, bestTT = 0;
                // The bestIfPassed values track the strongest suit other than next. The dealer's
                // partner may fall back on it below if nothing else qualifies.
                Suit bestIfPassedSuit = Suit.None;
                int bestIfPassedPts = 0, bestIfPassedTT = 0;

                // Round-two thresholds match the dealer-side values of round one.
                int MIN_PTS = 7 + players[whoseTurn].GetAggAdjust();
                int MIN_PLAY = 10 + players[whoseTurn].GetAggAdjust();
                int MIN_PTS_W2T = 12 + players[whoseTurn].GetAggAdjust();

                Suit l = Suit.None;
                // Start at the first suit after Suit.None. The loop visits numSuits suits from
                // there.
                l++;
                int ccount = 0;

                //Block advice applied if bid not-made.
                var blockadvice = false;
                // The seat after the dealer may get the lesson on naming next, the suit of the
                // turned-down card's colour.
                if (NextPlayer(dealer) == whoseTurn && StartLesson("BID_NEXT"))
                {
                    blockadvice = true;
                    AddAdvice("NEXT_HANDS");
                }

                do
                {
                    // The turned-down suit cannot be named in round two (PostBid treats it as a
                    // pass), so it is not evaluated.
                    if (l != d.cards[20].displaySuit)
                    {
                        // Each candidate re-ranks the whole deck before EvaluateForBid reads the
                        // hand. The turned-down card has rank 11 only when it is a jack and l is
                        // the other suit of its colour, i.e. it would have been this suit's left
                        // bower; that case adds 2 points.
                        SetCardRanks(l);
                        EvaluateForBid(who);

                        //Count the turned-down jack in the evaluation.
                        if (d.cards[20].rank == 11)
                            pts += 2;

                        //Count the benefit of the dealer throwing up a better card
                        //(this really only applies to the left).
                        if (whoseTurn == NextPlayer(dealer))
                        {
                            pts += 1;
                        }
                        // A suit qualifies with three or more trump, with two trump and at least
                        // MIN_PLAY, or for the next-suit lesson: next held with trump plus real
                        // aces totalling three, by a seat at aggression 1 or below and skill 1 or
                        // above.
                        if (ntrump > 2 || (ntrump > 1 && pts >= MIN_PLAY) || (blockadvice && l == originalLeftSuit && ntrump + realAces >= 3 && players[whoseTurn].GetAggAdjust() <= 1 && (int)players[whoseTurn].GetIQLevel() >= 1))
                        {
                            if (blockadvice && l == originalLeftSuit && ntrump + realAces >= 3)
                            {
                                AddAdvice("NEXT_WHY");
                            }

                            //If we have not bid yet, or this is the best suit, bid it
                            if (tempbidsuit != Suit.None)
                            {
                                // Once a suit is held, a later one replaces it only with more
                                // points than bestPts. On equal points, fewer losers decides (one
                                // loser is added unless top trump is held), and after that more
                                // total trump rank.
                                if (pts > bestPts)
                                    tempbidsuit = l;
                                else if (pts == bestPts)
                                {
                                    //Use the number of trump to determine if the bid has more support
                                    if (topTrump)
                                        losers += 0; //Don't count a loser if top trump
                                    else
                                        losers++;
                                    if (losers < bestLosers)
                                        tempbidsuit = l;
                                    else if (losers == bestLosers)
                                    {
                                        //If there are the same number of losers, bid the suit with more trump.
                                        if (totalTrumpRanks > bestTT)
                                            tempbidsuit = l;
                                    }
                                }
                            }
                            else
                            {
                                tempbidsuit = l;
                            }
                        }

                        //Keep track of the suit we would bid if our bid does not hit.
                        if (l != originalLeftSuit)
                        {
                            // The fallback ignores next and keeps the highest pts, breaking ties
                            // by total trump rank.
                            if (pts > bestIfPassedPts)
                            {
                                bestIfPassedSuit = l;
                                bestIfPassedPts = pts;
                                bestIfPassedTT = totalTrumpRanks;
                            }
                            else if (pts == bestIfPassedPts)
                            {
                                if (totalTrumpRanks > bestIfPassedTT)
                                {
                                    bestIfPassedSuit = l;
                                    bestIfPassedPts = pts;
                                    bestIfPassedTT = totalTrumpRanks;
                                }
                            }
                        }

                        //Remember the best suit in case the dealer is stuck.
                        if (pts >= bestPts)
                        {
                            hiSuit = l;
                            bestPts = pts;
                            bestTT = totalTrumpRanks;
                            bestLosers = losers + (topTrump ? 0 : 1);
                        }
                    }
                    l++; //Move to the next suit
                } while (++ccount < numSuits);
                // Stick-the-dealer: when enabled and the dealer would pass in round two, the
                // dealer names the best-scoring suit even below the thresholds.
                if (whoseTurn == dealer && tempbidsuit == Suit.None && SettingsGet("StickDealer", false))
                    tempbidsuit = hiSuit;
                if (tempbidsuit != Suit.None)
                {
                    // The loop left the deck ranked for the last suit it tried, so the chosen suit
                    // is ranked and evaluated again before Alone and DecideBid read the tallies.
                    SetCardRanks(tempbidsuit);
                    EvaluateForBid(who);

                    //Count the up card in the evaluation.
                    if (d.cards[20].rank == 11 && d.cards[20].displaySuit == leftSuit)
                        pts += 2;

                    //Count the benefit of the dealer throwing up a better card.
                    if (whoseTurn == NextPlayer(dealer))
                        pts += 1;

                    Alone();
                    //Calling next: no further bid decision needed.
                    if (blockadvice && tempbidsuit == originalLeftSuit)
                    {
                        return tempbidsuit;
                    }

                    // The result is ignored here. The suit stays bid, and DecideBid only adds the
                    // PLAY or RISKY advice and may set riskyBid.
                    DecideBid(MIN_PTS, MIN_PLAY, MIN_PTS_W2T);
                }


                //Dealer's partner with an ace may name the best remaining suit with weaker trump.
                if (tempbidsuit == Suit.None && whoseTurn == (dealer + 2) % 4 && players[whoseTurn].GetAggAdjust() <= 1 && (int)players[whoseTurn].GetIQLevel() >= 2 && StartLesson("K9_KICKER"))
                {
                    // The argument is true when the turned-down suit is red. HasAce then looks for
                    // a virtual ace of that colour in the current seat's hand.
                    if (HasAce(originalLeftSuit == Suit.Hearts || originalLeftSuit == Suit.Diamonds))
                    {
                        // The best non-next suit is re-evaluated. At least two trump and 5 trump
                        // points are needed, and under 8 points the bid is flagged risky.
                        SetCardRanks(bestIfPassedSuit);
                        EvaluateForBid(who);

                        if (ntrump >= 2 && trumpPts >= 5)
                        {
                            if (bestIfPassedPts < 8)
                                riskyBid = true;
                            tempbidsuit = bestIfPassedSuit;
                            AddAdvice("PLAYK9");
                        }
                        else
                        {
                            AddAdvice("NEED_TRUMP");
                        }
                    }
                    else
                    {
                        AddAdvice("MISSINGACE");
                    }
                }

            }
            return tempbidsuit;
        }

        /// <summary>
        /// Scans only the current seat's five slots. The colour test reads each card's suit as
        /// currently ranked, so a left bower counts in the trump suit's colour.
        /// </summary>
        private bool HasAce(bool red)
        {
            int i = whoseTurn * cardsPP;
            for (; i < whoseTurn * cardsPP + cardsPP; i++)
            {
                Card c = d.cards[i];
                if (red == (c.suit == Suit.Hearts || c.suit == Suit.Diamonds))
                {
                    if (IsVirtualAce(c))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true to play with three or more trump, or two trump and pts at least MIN_PLAY;
        /// the rest only selects advice. Example at defaults (7, 10, 12): two trump and 11 points
        /// plays, gets no PLAY advice because 11 &lt; 12, and is flagged RISKY with riskyBid set.
        /// </summary>
        private bool DecideBid(int MIN_PTS, int MIN_PLAY, int MIN_PTS_W2T)
        {
            if (ntrump > 2 || (ntrump > 1 && pts >= MIN_PLAY))
            {
                //play
                if (ntrump > 2 && pts >= MIN_PTS)
                {
                    AddAdvice("PLAY_3T");
                }
                else if (ntrump == 2 && pts >= MIN_PTS_W2T)
                {
                    AddAdvice("PLAY");
                    if (nAces > 0)
                    {
                        AddAdvice("PLAY_ACES");
                    }
                    else if (topTrump)
                    {
                        AddAdvice("PLAY_RIGHT");
                    }
                }
                if (pts < MIN_PTS || (ntrump == 2 && pts < MIN_PTS_W2T))
                {
                    if (ntrump == 3)
                        AddAdvice("RISKY3");
                    else
                        AddAdvice("RISKY");
                    riskyBid = true;
                }
                return true;
            }
            else
            {
                AddAdvice("PASS");
                return false;
            }
        }

        /// <summary>
        /// Decides whether the current seat goes alone and records why. A hand qualifies with five
        /// trump, four trump and over 12 points, or over 15 points; below that, alone is left as it
        /// was.
        /// </summary>
        private void Alone()
        {
            // Every score comparison below is measured against this target, 10 by default.
            int WIN_SCORE = SettingsGet("WinScore", 10);
            //Decide if this suit is strong enough to go alone with.
            if (ntrump > 4 || (ntrump > 3 && pts > 12) || pts > 15)
            {
                // At WIN_SCORE - 1, any made bid wins the game, so the else branch only advises
                // against going alone.
                if (players[whoseTurn].score < WIN_SCORE - 1)
                {
                    // Two short of the target, a five-trick hand's 2 points already win, so going
                    // alone is taken only with no losers. The advice list is cleared so only alone
                    // reasons show.
                    if (players[whoseTurn].score == WIN_SCORE - 2 && StartLesson("ALONE_AT_8"))
                    {
                        adviceIds.Clear();
                        // (dealer + 3) % 4 is the seat to the dealer's right.
                        if ((dealer + 3) % 4 == whoseTurn && ntrump < 5)
                        {
                            AddAdvice("ALONE_ABORT_PLEAD");
                        }
                        else if (losers <= 0)
                        {
                            AddAdvice("ALONE_EXTRA_STRONG");
                            alone = true;
                        }
                        AddAdvice("ALONE_ABORT_SCORE");
                    }
                    else if (StartLesson("ALONE"))
                    {
                        adviceIds.Clear();
                        if ((dealer + 3) % 4 == whoseTurn)
                        {
                            AddAdvice("ALONE_ABORT_PLEAD");
                        }
                        // A score of exactly WIN_SCORE - 2 reaches this test only when the
                        // ALONE_AT_8 lesson did not start.
                        if (players[whoseTurn].score >= WIN_SCORE - 2)
                        {
                            AddAdvice("ALONE_ABORT_SCORE");
                        }
                        else if (ntrump == 3)
                        {
                            // Three trump plus a two-card side suit means the two side cards share
                            // one suit. That hand goes alone with an ace, or at aggression 0 or
                            // below.
                            if (nSuit[Suit.Diamonds] == 2 || nSuit[Suit.Hearts] == 2 || nSuit[Suit.Clubs] == 2 || nSuit[Suit.Spades] == 2)
                            {
                                if (nAces >= 1 || players[whoseTurn].GetAggAdjust() <= 0)
                                {
                                    AddAdvice("ALONE_SINGLESUIT");
                                    alone = true;
                                }
                                else
                                {
                                    AddAdvice("ALONE_NO_2LOSERS");
                                }
                            }
                            else
                            {
                                // Otherwise the two side cards are in different suits, and it
                                // takes two aces, or one at aggression 0 or below.
                                if (nAces > 1 || (nAces == 1 && players[whoseTurn].GetAggAdjust() <= 0))
                                {
                                    AddAdvice("ALONE_NOT2LOSER");
                                    alone = true;
                                }
                                else
                                {
                                    AddAdvice("ALONE_NO_2LOSERS");
                                }
                            }
                        }
                        else if (ntrump == 2)
                        {
                            // Two trump: alone with no losers, or with one loser when aggression
                            // is below 1.
                            if (losers >= 2 || (losers == 1 && players[whoseTurn].GetAggAdjust() >= 1))
                            {
                                AddAdvice("ALONE_NO_2LOSERS");
                            }
                            else
                            {
                                alone = true;
                                AddAdvice("ALONE_BOWERS");
                            }
                        }
                        else
                        {
                            // Any other trump count: a loser held by the seat to the dealer's
                            // right, or a loser at aggression 2 or more, keeps the hand with
                            // partner. Otherwise alone is set, and one loser at aggression 2+
                            // clears it again.
                            if (losers > 0 && (dealer + 3) % 4 == whoseTurn)
                            {
                                AddAdvice("ALONE_ABORT_PLEAD");
                            }
                            else if (losers > 0 && players[whoseTurn].GetAggAdjust() >= 2)
                            {
                                AddAdvice("ALONE_NO_2LOSERS");
                            }
                            else
                            {
                                alone = true;
                                if (losers == 1)
                                {
                                    if (players[whoseTurn].GetAggAdjust() >= 2)
                                    {
                                        alone = false;
                                        AddAdvice("ALONE_NO_2LOSERS");
                                    }
                                    else
                                        AddAdvice("ALONE_1FAIL");
                                }
                                else
                                    AddAdvice("ALONE_EXTRA_STRONG");
                            }
                        }
                    }
                }
                else
                {
                    // At WIN_SCORE - 1 or more, the alone lesson only explains that the score
                    // makes going alone pointless.
                    StartLesson("ALONE");
                    adviceIds.Clear();
                    AddAdvice("ALONE_ABORT_SCORE");
                }
            }
        }
        //Calculate the value ot the hand if this suit were to be trump.
        int GetPts(int who, Suit s)
        {
            // Re-ranks the whole deck for s and leaves it ranked that way for the caller.
            SetCardRanks(s);

            int points = 0;
            int tc = 0;
            for (int i = who * cardsPP; i < who * cardsPP + cardsPP; i++)
            {
                Card c = d.cards[i];
                points += c.value;
                if (c.isTrump)
                    tc++;
            }
            // One trump or fewer scores 0, so such a suit never matches a positive pts in the
            // sandbag test.
            if (tc <= 1)
                return 0;
            return points;
        }


        //
        //Player has or has not bid.
        public override void HandlePlayerBid(int who, Card choice, bool playalone)
        {
            // A null choice is a pass. Otherwise only the card's displaySuit is used as the bid.
            alone = playalone;

            if (choice == null)
                bidsuit = Suit.None;
            else
                bidsuit = choice.displaySuit;
            PostBid();
        }

        //Update the display with the bids and send the message.
        public override void PostBid()
        {
            // In round two, naming the turned-down suit counts as a pass.
            if (startRound2 && bidsuit == d.cards[20].displaySuit)
                bidsuit = Suit.None;
            base.PostBid();
            if (bidsuit != Suit.None)
            {
                // On a bid, responses are reset to label the partner seat, the maker with its suit
                // (and Alone), and the dealer when the dealer is not the maker.
                players.ForEach((p) => p.response = "");
                players[2].response = "Partner";
                players[whoseTurn].response = (alone) ? " " + ToSuitString(bidsuit, true) + " Alone" : " Maker" + ToSuitString(bidsuit, true);
                if (whoseTurn != dealer)   // dealer bids to get face up card
                    players[dealer].response = "Dealer";
            }
            else
            {
                NextPlayer(whoseTurn);
                // When the dealer has just passed, earlier responses are cleared so that only the
                // new Pass and the partner label are shown.
                if (whoseTurn == dealer)
                {
                    players.ForEach((p) => p.response = "");
                    players[2].response = "Partner";
                }
                players[whoseTurn].response = "Pass";
            }

            ShowPlayerResponses();

            // Blocks the current thread for the saved Delay preference, with DELAY as the default.
            Task.Delay(Preferences.Get("Delay", DELAY, saveName)).Wait();

            if (bidsuit != Suit.None)
            {
                // From here, caller and partner name the making side, and trumpSuit, card ranks
                // and the user's sorted hand switch to the named suit.
                caller = whoseTurn;
                partner = (whoseTurn + 2) % 4;
                trumpSuit = bidsuit;
                SetCardRanks(trumpSuit);
                d.SortCards(0, cardsPP);
                RefreshHand();
                //Since dealer must discard the face-up card if it is picked up in front of them,
                // set a flag for that as opposed to folding if it is called.
                if (!startRound2)
                {
                    // In round one the dealer takes the up card and must discard, unless the
                    // dealer's partner goes alone, in which case the dealer sits out.
                    if (!(alone && caller == (dealer + 2) % 4))
                    {
                        discarding = true;
                        if (dealer == 0)
                            vm.SouthDealVis = true;
                        whoDiscarded = dealer;
                    }
                }
                else
                {
                    //If the up card was called for trump, adjust trump count accordingly.
                    if (d.cards[20].isTrump)
                        trumpLeft--;
                }

                //Need to show the up-card being picked up?
                if (dealer != 0 || (alone && caller == 2))
                    LookBackAtUpCard();
                // Play starts at the seat after the dealer. Lead moves on once more if that seat
                // is a lone caller's partner.
                Lead((dealer + 1) % 4);

            }
            else
            {
                if (whoseTurn == dealer)
                {
                    if (startRound2)
                    {
                        //Everyone passed round 2: move the deal on if set, then re-deal.
                        if (SettingsGet("AllPassSkipDealer", true))
                        {
                            // Pre-increment then wrap: dealer 3 becomes 4 % 4 = 0.
                            dealer = ++dealer % 4;
                            Preferences.Set("Dealer", dealer, saveName);
                        }
                        d.Shuffle();
                        Deal();
                        return;
                    }
                    else
                    {
                        d.cards[20].used = true; //mark the card as used to find bidding suggestions correctly
                        upCard = null;
                        LookBackAtUpCard();
                        // Round two starts: the card is shown turned down at the dealer, and the
                        // dealer markers are hidden before bidding resumes.
                        startRound2 = true;
                        players.ForEach((p) => p.response = "");
                        players[2].response = "Partner";
                        players[dealer].response = "Dealer";
                        ShowPlayerResponses();
                        vm.SouthDealVis = false;
                        vm.NorthDealVis = false;
                        vm.EastDealVis = false;
                        vm.WestDealVis = false;

                    }
                }
                // Bidding continues after the seat that just acted. After the dealer passes in
                // round one, this wraps to the dealer's left for round two.
                Bid(whoseTurn);
            }
        }

        //Show the face up card that got passed to the dealer and how it got picked up.
        protected void LookBackAtUpCard()
        {
            // Records slot 20 as the dealer's played card and shows it in that seat's last-card
            // area, labelled Dealer.
            if (dealer == 0)
            {
                players[0].played = d.cards[20];
                vm.SouthTricks = deal_symbol;
                vm.SouthLastText = "Dealer";
                vm.SouthLast = d.cards[20].name;
                vm.SouthLastVis = 100;
                vm.SouthLastColor = d.cards[20].color;
            }
            else if (dealer == 1)
            {
                players[1].played = d.cards[20];
                vm.WestTricks = deal_symbol;
                vm.WestLastText = "Dealer";
                vm.WestLast = d.cards[20].name;
                vm.WestLastVis = 100;
                vm.WestLastColor = d.cards[20].color;
            }
            else if (dealer == 2)
            {
                players[2].played = d.cards[20];
                vm.NorthTricks = deal_symbol;
                vm.NorthLastText = "Dealer";
                vm.NorthLast = d.cards[20].name;
                vm.NorthLastVis = 100;
                vm.NorthLastColor = d.cards[20].color;
            }
            else
            {
                players[3].played = d.cards[20];
                vm.EastTricks = deal_symbol;
                vm.EastLastText = "Dealer";
                vm.EastLast = d.cards[20].name;
                vm.EastLastVis = 100;
                vm.EastLastColor = d.cards[20].color;
            }

        }



        /// <summary>
        /// Handles the user's discard as dealer: it grades the choice, swaps it with slot 20, and
        /// starts play.
        /// </summary>
        public override async Task<bool> UserDiscarded(int cardNum, List<Card> cards = null)
        {
            // The latest history entry is marked a failure first. Only the matching path below
            // calls MarkSuccess.
            Game.handHistoryList[Game.handHistoryList.Count - 1].Played = d.cards[cardNum];
            Game.handHistoryList[Game.handHistoryList.Count - 1].Success = 0;
            Game.handHistoryList[Game.handHistoryList.Count - 1].SuccessColor = "DarkRed";

            await base.UserDiscarded(cardNum);


            //Show some help if they chose wrong.
            if ((d.cards[cardNum] == suggest || alternateCards.Contains(d.cards[cardNum])) && lessonIds.Count > 0)
            {
                vm.Suggest = MarkSuccess();
            }
            else
            {
                // The failure image comes from the training item. A null or empty name falls back
                // to fail.png.
                string img = training.GetImg(((DogTrainingItem)Game.handHistoryList[Game.handHistoryList.Count - 1]).Id, "FailImg");
                vm.SouthImg = (img == null || img == "") ? "fail.png" : img + ".png";
            }

            // Per-decision advice state is cleared before the next decision is computed.
            alternateCards.Clear();
            lessonIds.Clear();
            suggest = null;
            UpdateSpoiler();
            detectedAdvanced = false;

            // players[0].played holds the discard during the swap. The discard goes to slot 20,
            // the former up card takes its place in the user's hand, and players[0].played keeps
            // the discard.
            prevUpCard = d.cards[20];
            players[0].played = d.cards[cardNum];
            d.cards[cardNum] = d.cards[20];
            d.cards[20] = players[0].played;
            d.SortCards(0, cardsPP);
            RefreshHand();
            vm.South = players[0].response;
            vm.SouthDealVis = false;
            discarding = false;
            // The buried card records seat 0 as the seat that buried it.
            d.cards[20].whoBuriedMe = 0;
            vm.SouthTricks = deal_symbol;
            vm.SouthLast = d.cards[20].name;
            vm.SouthLastText = "Discard";
            vm.SouthLastColor = d.cards[20].color;
            Lead((dealer + 1) % 4);

            return true;
        }

        public override void Lead(int who)
        {
            // A lone caller's partner never leads. The lead passes to the next seat.
            if (alone && partner == who)
                who = (who + 1) % 4;
            base.Lead(who);
        }

        /// <summary>
        /// Chooses a lead for seat who. It branches on whether the leader is the caller, the
        /// caller's partner, or a defender, and on how many cards are left. Each branch records
        /// lessons and advice and may leave choice null for the junk-card fallback. Then HiEquiv
        /// and TestForUpCard pick among equivalent cards.
        /// </summary>
        public override Card GetLeadCard(int who)
        {
            Card choice = null;
            // oOpponent is the seat across from the leader, i.e. the leader's partner.
            int oOpponent = (leader + 2) % 4;

            // Everything below reads the tallies for this seat (trump, high, low, nSuit, losers,
            // nAces, highSuit, junkCard) after this evaluation.
            EvaluateHand(who);

            //In round two a king under the turned-down ace is as good as an ace.
            if (startRound2 && d.cards[20].rank == lowTrumpRank - 1)
            {
                for (int i = who * cardsPP; i < (who + 1) * cardsPP; i++)
                {
                    if (!Used(d.cards[i]) && d.cards[i].suit == d.cards[20].suit && d.cards[i].rank == lowTrumpRank - 2)
                        realAces++;
                }
            }

            //
            //Last card
            //
            if (cardsLeft == 1)
            {
                lessonIds.Insert(0, "LAST_CARD");
                AddAdvice("LAST_CARD");
                return junkCard;
            }
            // We called and we lead
            if (leader == caller)
            {
                //
                //No losers left
                //
                if (losers == 0 &&
                    //Missing only one trump
                    (
                    (trump.Count > 0 && trump[0] == highCard && trumpLeft - trump.Count <= 1) ||
                    //Missing only 2 and one of the remaining two is guarenteed top trump
                    (trump.Count > 1 && trump[0] == highCard && Equivalent(trump[0], trump[1], true, true) &&
                        (trumpLeft - trump.Count <= 2 || cardsLeft == 2)) ||
                    //Missing only 3
                    (trump.Count > 2 && trump[0] == highCard && Equivalent(trump[0], trump[1], true, true) && Equivalent(trump[2], trump[1], true, true) &&
                        (trumpLeft - trump.Count <= 3 || cardsLeft == 3)) ||
                    //Look like taking every trick...
                    ((alone || players[partner].outtaTrump) && (players[(whoseTurn + 1) % 4].outtaTrump && players[(whoseTurn + 3) % 4].outtaTrump))
                    )
                )
                {
                    // Every trick looks ours: no losers, and the top trump held with at most one
                    // trump outstanding (or two or three when the held trump are equal), or both
                    // opponents known out of trump. Example: trumpLeft 3, two held, top one the
                    // high card: 3 - 2 = 1 outstanding.
                    lessonIds.Insert(0, "LEAD_OFFENSE");
                    if (trump.Count > 0)
                    {
                        // The maker lessons start only once trump has already been led (sLead
                        // above zero).
                        if (sLead[trumpSuit] > 0)
                        {
                            if (trump.Count == 1)
                            {
                                StartLesson("LEAD_MAKER_MULTI");
                                StartLesson("LEAD_MAKER_ONETRUMP");
                            }
                            else
                                StartLesson("LEAD_MAKER_MULTI");
                        }
                        AddAdvice("ALL_GOOD");
                        choice = trump[0];
                    }
                    else
                    {
                        StartLesson("LEAD_OFFENSE_OFFSUIT");
                        AddAdvice("ALL_GOOD_SUITS");
                        choice = highSuit;
                        // Every other unused card is accepted too, since all remaining tricks are
                        // expected to be won.
                        for (int i = whoseTurn * cardsPP; i < (whoseTurn + 1) * cardsPP; i++)
                        {
                            if (!Used(d.cards[i]) && highSuit != d.cards[i])
                            {
                                alternateCards.Add(d.cards[i]);
                            }
                        }
                    }
                    //We don't need to play this card for it to pay off, there are other sure winners to
                    // get the most value
                    EnableEarlyRelease(100);
                }
                //
                // Just one more trick to make...
                else
                if (losers <= 1 && players[NextPlayer(whoseTurn)].tricks == 1 &&
                    (
                    //Missing only the upcard and they have not played...
                    (trump.Count > 0 && trump[0] == highCard && players[caller].tricks == 2) ||
                    //Missing only two cards, the highest one is guaranteed top
                    (trump.Count > 1 && trump[0] == highCard && Equivalent(trump[0], trump[1], true, true) && players[caller].tricks == 1) ||
                    //Missing only three cards, highest two are guaranteed top
                    (trump.Count > 3 && trump[0] == highCard && Equivalent(trump[0], trump[1], true, true) && Equivalent(trump[2], trump[1], true, true)) ||
                    //Look like making every trick
                    ((alone || players[partner].outtaTrump) && (players[(whoseTurn + 1) % 4].outtaTrump && players[(whoseTurn + 3) % 4].outtaTrump)) )
                )
                {
                    // Same choice as above but with one-trick advice. Every unused card other than
                    // the choice is also accepted.
                    lessonIds.Insert(0, "LEAD_OFFENSE");
                    AddAdvice("ALL_GOOD_1PT");
                    if (trump.Count > 0)
                    {
                        if (sLead[trumpSuit] > 0)
                        {
                            if (trump.Count == 1)
                            {
                                StartLesson("LEAD_MAKER_MULTI");
                                StartLesson("LEAD_MAKER_ONETRUMP");
                            }
                            else
                                StartLesson("LEAD_MAKER_MULTI");
                        }
                        choice = trump[0];
                    }
                    else
                    {
                        StartLesson("LEAD_OFFENSE_OFFSUIT");
                        choice = highSuit;
                    }
                    for (int i = whoseTurn * cardsPP; i < (whoseTurn + 1) * cardsPP; i++)
                    {
                        if (!Used(d.cards[i]) && choice != d.cards[i])
                        {
                            alternateCards.Add(d.cards[i]);
                        }
                    }
                    //We don't need to play this card for it to pay off, there are other sure winners to
                    // get the most value
                    EnableEarlyRelease(100);
                }
                //
                // More than one trump 
                //
                else if (trump.Count > 1)
                {
                    lessonIds.Insert(0, "LEAD_OFFENSE");

                    // With two or more trump, trump is saved when both opponents are out but the
                    // leader's partner still holds some and we have a loser. It is also saved when
                    // trump was led before, we have losers, partner may still hold trump, and we
                    // are not alone. Otherwise trump is led.
                    if (sLead[trumpSuit] > 0)
                    {
                        StartLesson("LEAD_MAKER_MULTI");
                    }
                    //
                    // But our left and across players are out of trump and we have a loser.
                    //
                    if (!alone &&
                        players[(whoseTurn + 1) % 4].outtaTrump && players[(whoseTurn + 3) % 4].outtaTrump &&
                        !players[oOpponent].outtaTrump && losers > 0)
                        AddAdvice("SAVE_T");
                    else
                    {

                        // Save trump if trump was led before, we have off-suit losers,
                        // partner may still hold trump and we are not alone.
                        if (sLead[trumpSuit] > 0 && losers > 0 && !players[partner].outtaTrump && !alone)
                            AddAdvice("SAVE_T");
                        else
                        {
                            // Lead small trump unless we hold the boss or its equivalent.
                            if (trump[0].rank != highRank && !alone &&
                                (!Equivalent(trump[0], highCard, true, true) || !Equivalent(trump[0], trump[1])))
                            {
                                // Small trump is led through TryTrump unless this seat already has
                                // three tricks, which leads the top one. Holding highRank, going
                                // alone, or a top trump equal to both highCard and trump[1] leads
                                // trump[0].
                                if (players[whoseTurn].tricks != 3)
                                    choice = TryTrump("SMALL_T");
                                else
                                    choice = Advise(trump[0], "TOP_T_LAST2");
                            }
                            else
                                choice = Advise(trump[0], "TOP_T");
                        }

                        //Draw out the remaining trump.
                        if (players[partner].outtaTrump || (alone && trumpLeft - trump.Count > 1))
                        {
                            // Drain advice applies when partner is out of trump, or when alone
                            // with more than one trump outside this hand.
                            AddAdvice("LEAD_DRAIN");
                        }
                    }
                }
                // 
                //Last trump
                //
                else if (trump.Count == 1)
                {
                    lessonIds.Insert(0, "LEAD_OFFENSE");

                    // The one-trump lesson takes precedence, and the multi lesson starts only if
                    // it does not.
                    if (!StartLesson("LEAD_MAKER_ONETRUMP"))
                        StartLesson("LEAD_MAKER_MULTI");
                    AddAdvice("LAST_T");
                    //If only holding blocking trump, play it right away.
                    if (sLead[trumpSuit] == 0 && cardsLeft == 5)
                        choice = Advise(trump[0], "LAST_T_ABLOCK");
                    //
                    // If we know we are going to win with trump, 
                    // there are a couple reasons why it might not be best to play it
                    //
                    else if (sLead[trumpSuit] == 0 && trump[0].rank == highRank)
                    {
                        // With the unled top trump and two tricks, or one trick and two aces, that
                        // trump is chosen with NEVERLEAD advice.
                        if (players[who].tricks == 2 || (players[who].tricks == 1 && nAces >= 2))
                        {
                            if (nAces >= 2)
                                choice = Advise(trump[0], "LAST_T_NEVERLEAD");
                            else
                                choice = Advise(trump[0], "NEVERLEAD_2");
                        }
                    }


                    //if there are no losers
                    if (choice == null)
                    {
                        // Top trump with every other card an ace leaves nothing to lose. Example:
                        // three cards left, one trump and two aces gives 3 - 1 = 2 = nAces.
                        if (trump[0].rank == highRank && cardsLeft - trump.Count == nAces)
                            choice = Advise(trump[0], "TOP_T_NOLOSERS");
                        //or if there are some cards left
                        else if (cardsLeft - trump.Count > 1)
                        {
                            // Otherwise, with more than one non-trump card, take a winner in a
                            // side suit, with its alternates and suit advice from the evaluation.
                            choice = highSuit;
                            if (choice != null)
                            {
                                highSuitAlts.ForEach(c => alternateCards.Add(c));
                                AddAdvice("TAKE_ACE");
                                if (choice.rank < 5)
                                {
                                    AddAdvice("VACE");
                                }

                                if (highSuitAdvice != "")
                                {
                                    AddAdvice(highSuitAdvice);
                                    // ADV_SHORT3 is added when the hand also holds a virtual ace
                                    // in the suit of trump's colour.
                                    if (nSuit[leftSuit] > 0 && IsVirtualAce(high[leftSuit]))
                                        AddAdvice("ADV_SHORT3");
                                }
                            }

                        }
                    }
                    // Alone endgame: with the top trump and two tricks at three cards left, or
                    // with three tricks, trump is pushed and alternates are dropped.
                    if (cardsLeft == 3 && trump[0].rank == highRank && alone && players[who].tricks == 2)
                    {
                        alternateCards.Clear();
                        choice = Advise(trump[0], "ALONE_PUSH");
                    }
                    else if (alone && players[who].tricks == 3)
                    {
                        alternateCards.Clear();
                        choice = Advise(trump[0], "ALONE_PUSH");
                    }
                    //
                    // This is like top-trump with no losers
                    else if (cardsLeft == 2 && players[partner].outtaTrump)
                    {
                        // Two cards left and partner out of trump: the single trump is led if it
                        // is top, or if this seat has one or three tricks.
                        if (trump[0].rank == highRank || players[whoseTurn].tricks == 1 || players[whoseTurn].tricks == 3)
                        {
                            alternateCards.Clear();
                            choice = Advise(trump[0], "PARTNER_OUT");
                        }
                    }
                    //
                    // Top-trump on the last trick
                    //
                    if (choice == null)
                    {
                        // With two cards left, the top trump is led if the other card is a winner,
                        // or if the junk card's suit was led and partner is out of trump. The
                        // advice records which reason applied.
                        if (cardsLeft == 2 && trump[0].rank == highRank &&
                            (highSuit != null || (sLead[junkCard.suit] != 0 && players[partner].outtaTrump)))
                        {
                            choice = trump[0];
                            AddAdvice("LEAD_OUT_T");
                            if (highSuit != null)
                            {
                                AddAdvice("SELF_RELY");
                            }
                            if (players[partner].outtaTrump)
                            {
                                AddAdvice("PART_OUT");
                            }
                            if (sLead[junkCard.suit] != 0)
                            {
                                AddAdvice("DOUBLE_SUIT");
                            }
                        }
                        else if (highSuit != null)
                        {
                            AddAdvice("TAKE_ACE");
                            if (highSuit.rank < 5)
                            {
                                AddAdvice("VACE");
                            }
                        }
                        else if (alone)
                        {
                            AddAdvice("SAVE_T_ALONE");
                        }
                        else
                        {
                            AddAdvice("SAVE_T");
                        }
                    }
                }
                else
                {
                    // The caller holds no trump, so only the off-suit lesson starts here, and the
                    // fallbacks below pick the card.
                    StartLesson("LEAD_OFFENSE_OFFSUIT");
                }
                //
                //No-trump
                //
                if (choice == null && highSuit != null)
                {
                    // No trump lead was chosen: take a winner, with its alternates and suit
                    // advice.
                    choice = highSuit;
                    highSuitAlts.ForEach(c => alternateCards.Add(c));
                    AddAdvice("TAKE_ACE");
                    if (choice.rank < 5)
                    {
                        AddAdvice("VACE");
                    }
                    if (highSuitAdvice != "")
                    {
                        AddAdvice(highSuitAdvice);
                        if (nSuit[leftSuit] > 0 && IsVirtualAce(high[leftSuit]))
                            AddAdvice("ADV_SHORT3");
                    }
                }
                if (choice == null)
                {
                    // Lead the suit the leader's partner tossed, if not yet led. Play our top card
                    // in it when it is a virtual ace, else our low card; either can be null when
                    // we hold none of that suit.
                    if (players[oOpponent].tossed != null && sLead[players[oOpponent].tossed.suit] == 0)
                    {
                        choice = high[players[oOpponent].tossed.suit];

                        if (!IsVirtualAce(choice))
                            choice = low[players[oOpponent].tossed.suit];
                        // The lesson is skipped when every card left is in the junk card's suit,
                        // since there is then no choice.
                        if (nSuit[junkCard.suit] != cardsLeft && StartLesson("LEAD_TO_PARTNER"))
                        {
                            if (choice != null)
                            {
                                AddAdvice("LEAD_PARTNER");
                            }
                            else
                            {
                                AddAdvice("LEAD_PARTNER_CANNOT");
                            }
                        }
                    }
                }
                if (choice == null)
                {
                    // Last resort for the caller: a suit not yet led.
                    choice = TryNewSuit();
                }

            }
            //
            //Our partner called and we lead
            //
            else if (leader == partner)
            {
                // The caller's partner leads.
                if (trump.Count > 0)
                {
                    lessonIds.Insert(0, "LEAD_OFFENSE");
                    // The trump-or-not lesson applies once trump has been led and the hand is not
                    // all trump.
                    if (cardsLeft != trump.Count && sLead[trumpSuit] != 0)
                    {
                        StartLesson("LEAD_TRUMPORNOT");
                    }
                    //
                    // If trump has not been led yet
                    //
                    if (sLead[bidsuit] == 0)
                    {

                        // Trump not yet led: with two or more trump in a clrSuits suit and the
                        // left bower (rank 11) on top, lead through TryTrump instead. Otherwise
                        // lead a bower (rank 11 or 12) outright, or trump through TryTrump.
                        if (trump.Count > 1 && clrSuits.Contains(trumpSuit) && trump[0].rank == 11)
                        {
                            choice = TryTrump("LEAD_AVOID_2BOWER");
                        }
                        else
                            choice = (trump[0].rank > 10) ? Advise(trump[0], "LEAD_BOWER") : TryTrump("LEAD_T");
                    }
                    else if (uncoveredLosers == 0 && trump[0].rank == highRank)
                    {
                        // Once trump has been led, lead it again only with no uncovered losers:
                        // the top trump if held, otherwise through TryTrump when holding two or
                        // more.
                        AddAdvice("LEAD_T_NOLOSERS");
                        AddAdvice("TOP_T");
                        choice = trump[0];
                    }
                    else if (trump.Count > 1 && uncoveredLosers == 0)
                    {
                        AddAdvice("LEAD_T_NOLOSERS");
                        choice = TryTrump("LEAD_T");
                    }
                }
                else
                {
                    StartLesson("LEAD_OFFENSE_OFFSUIT");
                }

                if (sLead[trumpSuit] == 0 && trump.Count == 0)
                {
                    // A leader with no trump before trump was ever led is marked out of trump.
                    players[who].outtaTrump = true;
                }
                if (choice == null && highSuit != null)
                {
                    choice = highSuit;
                    highSuitAlts.ForEach(c => alternateCards.Add(c));
                    AddAdvice("LEAD_VACE");
                    if (choice.rank < 5)
                    {
                        AddAdvice("VACE");
                    }
                    if (highSuitAdvice != "")
                    {
                        AddAdvice(highSuitAdvice);
                        if (nSuit[leftSuit] > 0 && IsVirtualAce(high[leftSuit]))
                            AddAdvice("ADV_SHORT3");
                    }
                }
                if (choice == null)
                {
                    //Lead the suit partner tossed
                    if (players[oOpponent].tossed != null && sLead[players[oOpponent].tossed.suit] == 0)
                    {
                        choice = high[players[oOpponent].tossed.suit];
                        if (!IsVirtualAce(choice))
                            choice = low[players[oOpponent].tossed.suit];

                        if (nSuit[junkCard.suit] != cardsLeft && StartLesson("LEAD_TO_PARTNER"))
                        {
                            if (choice != null)
                            {
                                // When the caller was the dealer and a discard is recorded,
                                // partner's toss is not followed.
                                if (caller != dealer || whoDiscarded == -1)
                                {
                                    AddAdvice("LEAD_PARTNER");
                                }
                                else
                                {
                                    AddAdvice("IGNORE_PARTNER_TOSS");
                                    choice = null;
                                }
                            }
                            else
                            {
                                AddAdvice("LEAD_PARTNER_CANNOT");
                            }
                        }
                    }

                    if (choice == null)
                    {
                        choice = TryNewSuit();
                    }

                    //If the caller discarded, retry ignoring that discard.
                    if (choice == null && whoDiscarded == caller)
                    {
                        // TryNewSuit skips clrSuits suits while whoDiscarded equals caller. The
                        // retry clears it for one call and then restores it.
                        int tempwd = whoDiscarded;
                        whoDiscarded = -1;
                        choice = TryNewSuit();
                        whoDiscarded = tempwd;
                    }
                }
            }
            //
            // Finally, we didn't call, parter didn't call,
            //  somebody else called and one of them led.
            //
            else
            {
                // Defense, when the leader's side did not call.
                lessonIds.Insert(0, "LEAD_DEFENSE");
                if (cardsLeft == 5)
                {
                    //Respect alone!
                    if (alone)
                    {
                        StartLesson("LEAD_ALONE_DEFENSE");
                        
                        // Against a lone caller seated to the dealer's right, lead the top card of
                        // the suit of trump's colour. If none is held, that lead is dropped.
                        if ((((caller + 1) % 4) == dealer) && StartLesson("3RD_HAND_ALONE_LEAD"))
                        {
                            choice = high[leftSuit];
                            if (choice == null)
                                AddAdvice("LEAD_NEXT_ABORT");
                        }
                        if (choice != null)
                            AddAdvice("LEAD_NEXT");
                        else if (realAces >= 2)
                        {
                            choice = highSuit;
                                highSuitAlts.ForEach(c => alternateCards.Add(c));
                                AddAdvice("LEAD_ACE_ALONE");
                            if (highSuitAdvice != "")
                            {
                                AddAdvice(highSuitAdvice);
                                if (nSuit[leftSuit] > 0 && IsVirtualAce(high[leftSuit]))
                                    AddAdvice("ADV_SHORT3");
                            }
                        }
                        else if (realAces == 1)
                        {
                            AddAdvice("LEAD_NOT_ACE");
                            for (int i1 = leader * cardsPP; i1 < (leader + 1) * cardsPP; i1++)
                            {
                                // One ace: look for the highest singleton outside the bid suit and
                                // outside the winner's suit.
                                if (d.cards[i1].suit != bidsuit && (d.cards[i1].suit != highSuit.suit) && nSuit[d.cards[i1].suit] == 1)
                                {
                                    if (choice == null || choice.rank < d.cards[i1].rank)
                                    {
                                        choice = d.cards[i1];
                                    }
                                }
                            }

                            //Just a singleton...
                            if (choice != null)
                                AddAdvice("LEAD_SINGLE");
                            else
                            {
                                for (int i1 = leader * cardsPP; i1 < (leader + 1) * cardsPP; i1++)
                                {
                                    // No singleton: from suits of two or more, take a low card
                                    // when this card ranks queen or lower (lowTrumpRank - 3 = 3)
                                    // and the suit is not headed by a king, unless the card equals
                                    // that top. Between suits, the one with the higher top card
                                    // wins.
                                    if (d.cards[i1].suit != bidsuit && (d.cards[i1].suit != highSuit.suit) && nSuit[d.cards[i1].suit] >= 2 && d.cards[i1].rank <= lowTrumpRank - 3)
                                    {
                                        //Don't lead the Ace if have king/9.
                                        if (high[d.cards[i1].suit].rank != lowTrumpRank - 2 || Equivalent(d.cards[i1], high[d.cards[i1].suit], true, true))
                                        {
                                            if (choice == null || (choice.suit != d.cards[i1].suit && high[d.cards[i1].suit].rank > high[choice.suit].rank))
                                            {
                                                AddAdvice("LEAD_LOW_NOK9");
                                                choice = low[d.cards[i1].suit];
                                            }
                                        }
                                    }
                                }
                                if (choice == null)
                                {
                                    // Still nothing: lead low from such a suit only when the
                                    // caller plays right after us. Otherwise give SAVE_K9 advice.
                                    for (int i1 = leader * cardsPP; i1 < (leader + 1) * cardsPP; i1++)
                                    {
                                        if (d.cards[i1].suit != bidsuit && (d.cards[i1].suit != highSuit.suit) && nSuit[d.cards[i1].suit] >= 2 && d.cards[i1].rank <= lowTrumpRank - 3)
                                        {
                                            if (choice == null || (choice.suit != d.cards[i1].suit && high[d.cards[i1].suit].rank > high[choice.suit].rank))
                                            {
                                                if (caller == NextPlayer(who))
                                                {
                                                    AddAdvice("LEAD_LOW");
                                                    choice = low[d.cards[i1].suit];
                                                }
                                                else
                                                    AddAdvice("SAVE_K9");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }



                    //Long-suiter short-suiter!
                    if (choice == null)
                    {
                        // The long/short lead is rejected when the caller does not play next, the
                        // card is not a virtual ace, and the suit's top is a king that is not
                        // equal to its lowest card.
                        choice = LongShort();
                        if (choice != null && caller != NextPlayer(who) && !IsVirtualAce(choice) &&
                            high[choice.suit].rank == lowTrumpRank - 2 && !Equivalent(high[choice.suit], low[choice.suit], true, true))
                        {
                            AddAdvice("SAVE_K9");
                            choice = null;
                        }
                    }

                    //Collect guaranteed winners.
                    if (choice == null && highSuit != null)
                    {
                        //Do not advise the left bower if they bid it up.
                        if (NumCardsUnder(highSuit) > 0 ||
                            caller == NextPlayer(whoseTurn))
                        {
                            // A sure winner is led when cards lie under it or the caller sits to
                            // our left. VACE is added when the winner ranks below the ace (rank
                            // under 5).
                            choice = Advise(highSuit, "LEAD_VACE");
                            if (choice.rank < 5)
                            {
                                AddAdvice("VACE");
                            }
                            highSuitAlts.ForEach(c => alternateCards.Add(c));
                        }
                    }

                    //Look for high cards that are not winners
                    if (choice == null)
                    {
                        // Tries target ranks lowTrumpRank - k for k = 2..5, i.e. king (4), queen
                        // (3), jack (2) and ten (1), and stops at the first suit whose top card
                        // matches.
                        for (int j = 0; j < 3; j++)
                        {
                            for (int k = 2; k <= 5; k++)
                            {

                                //Leave the K9 alone on that rare occasion that you find yourself
                                //holding it after the first round....
                                for (Suit s = NextSuit(Suit.End); s != Suit.End; s = NextSuit(s))
                                {
                                    // At skill 1 or above, a suit of more than one card headed by
                                    // a king is passed over.
                                    if (nSuit[s] > 1 && high[s] != null && high[s].rank == lowTrumpRank - 2 && (int)players[whoseTurn].GetIQLevel() >= 1)
                                    {
                                        AddAdvice("SKIP_K9");
                                        //Our skill level is too high to lead the K9
                                    }
                                    else if (high[s] != null && bidsuit != s && high[s].rank == lowTrumpRank - k)
                                    {
                                        // Lead low from the matching suit, or its top when an
                                        // equal card backs it.
                                        choice = low[s];
                                        if (EquivExists(high[s]))
                                        {
                                            choice = high[s];
                                        }
                                        break;
                                    }
                                }

                                if (choice != null)
                                {
                                    break;
                                }
                            }
                            if (choice != null)
                            {
                                break;
                            }
                        }
                    }
                }
                //Not our first time
                else
                {
                    if (trump.Count > 0)
                    {
                        // With two or more tricks and the top trump, when it is played no longer
                        // matters.
                        if (players[who].tricks >= 2 && trump[0].rank == highRank)
                        {
                            EnableEarlyRelease(10);
                            choice = Advise(trump[0], "LEAD_NOMATTER");
                        }
                        //Nothing but trump left
                        else if (cardsLeft == trump.Count)
                        {
                            // Only trump left: lead the top if it is the boss, or equal to the
                            // boss and to the next trump; otherwise lead the lowest.
                            StartLesson("LEAD_BOSSORNOT");
                            if (trump[0] == highCard || (Equivalent(trump[0], highCard, true, true) && Equivalent(trump[0], trump[1])))
                            {
                                AddAdvice("TOP_T");
                                choice = trump[0];
                            }
                            else
                            {
                                AddAdvice("SMALL_T");
                                choice = trump[trump.Count - 1];
                            }
                        }
                        else if ((NumCardsUnder(trump[0]) > 0 || trump.Count > 1) && StartLesson("LEAD_BOSSORNOT"))
                        {
                            // A rare trump lead: top trump, three or fewer cards left, one or
                            // three tricks, trump led before, skill 1+, aggression 1 or less, and
                            // a second trump, an ace, partner out, or at most one trump
                            // outstanding.
                            if (trump[0].rank == highRank && cardsLeft <= 3 && (players[who].tricks == 1 || players[who].tricks == 3) && sLead[trumpSuit] > 0 && (int)players[who].GetIQLevel() >= 1 && players[who].GetAggAdjust() <= 1 && (trump.Count >= 2 || nAces >= 1 || players[oOpponent].outtaTrump || trumpLeft - trump.Count <= 1))
                            {
                                choice = Advise(trump[0], "LEAD_T_RARE");
                                if (players[oOpponent].outtaTrump || trumpLeft == trump.Count)
                                {
                                    AddAdvice("PARTNER_OUT");
                                }
                                if (trump[0].rank == highRank && nAces == 1)
                                {
                                    AddAdvice("TOP_N_ACE");
                                }
                                if(trump.Count == 2 && !(trump[0].rank == highRank))
                                {
                                    AddAdvice("2T");
                                }
                            }
                            else
                            {
                                // Without the rare case, explain why no trump is led yet.
                                if (cardsLeft > 3)
                                    AddAdvice("TOO_EARLY");
                                if (players[who].tricks == 0 || players[who].tricks == 2)
                                    AddAdvice("FOCUS_ON_ONE");
                            }
                        }
                    }

                    if (choice == null)
                    {
                        //If there are non-trump cards left...
                        if (cardsLeft - trump.Count > 1 && lessonIds.Count < 2)
                            lessonIds.Insert(0, "LEAD_SUIT");

                        //Lead the suit partner tossed
                        if (choice == null && players[oOpponent].tossed != null && sLead[players[oOpponent].tossed.suit] == 0 && cardsLeft > 2)
                        {
                            // Partner's tossed suit is led only with more than two cards left at
                            // this point.
                            choice = high[players[oOpponent].tossed.suit];
                            if (!IsVirtualAce(choice))
                                choice = low[players[oOpponent].tossed.suit];

                            if (nSuit[junkCard.suit] != cardsLeft && StartLesson("LEAD_TO_PARTNER"))
                            {
                                if (choice != null)
                                {
                                    AddAdvice("LEAD_PARTNER");
                                }
                                else
                                {
                                    AddAdvice("LEAD_PARTNER_CANNOT");
                                }
                            }
                        }

                        //Lead a black suit when the caller discarded or sits to our left.
                        if (choice == null && (caller == whoDiscarded || (whoseTurn + 1) % 4 == caller))
                        {
                            // Scans the first 5 - cardsLeft entries of clrSuits, e.g. two when
                            // three cards are left. It leads our top card in an already-led suit
                            // when the caller sits to our left, or in a suit with more than one
                            // unused card when the caller discarded.
                            for (int j = 0; j < (5 - cardsLeft) && choice == null; j++)
                            {
                                if (clrSuits[j] != bidsuit && high[clrSuits[j]] != null)
                                {
                                    if (sLead[clrSuits[j]] > 0 && (whoseTurn + 1) % 4 == caller)
                                    {
                                        AddAdvice("LEAD_MAKERSUIT_AGAIN");
                                        choice = high[clrSuits[j]];
                                    }
                                    else if (NumCardsUnused(clrSuits[j]) > 1 && caller == whoDiscarded)
                                    {
                                        AddAdvice("LEAD_MAKERSUIT");
                                        choice = high[clrSuits[j]];
                                    }
                                }
                            }
                        }
                        //Lead a winner in a suit not yet led
                        if (choice == null && highSuit != null && sLead[highSuit.suit] == 0)
                        {
                            // NEW_SUIT is noted when non-trump cards outside this suit remain.
                            if ((cardsLeft - trump.Count - nSuit[highSuit.suit]) > 0)
                            {
                                AddAdvice("NEW_SUIT");
                            }
                            choice = Advise(highSuit, "LEAD_VACE");
                            if (choice.rank < 5)
                            {
                                AddAdvice("VACE");
                            }
                            highSuitAlts.ForEach(c => alternateCards.Add(c));
                        }
                        //Lead the suit partner tossed
                        if (choice == null && players[oOpponent].tossed != null && sLead[players[oOpponent].tossed.suit] == 0)
                        {
                            choice = high[players[oOpponent].tossed.suit];
                            if (!IsVirtualAce(choice))
                                choice = low[players[oOpponent].tossed.suit];
                            if (nSuit[junkCard.suit] != cardsLeft && StartLesson("LEAD_TO_PARTNER"))
                            {
                                if (choice != null)
                                {
                                    AddAdvice("LEAD_PARTNER");
                                }
                                else
                                {
                                    AddAdvice("LEAD_PARTNER_CANNOT");
                                }
                            }
                        }
                        //Lead a guaranteed winner
                        if (choice == null && highSuit != null)
                        {
                            //Do not advise the left bower if they bid it up.
                            if (NumCardsUnder(highSuit) > 0 || caller == NextPlayer(whoseTurn))
                            {
                                choice = Advise(highSuit, "LEAD_VACE");
                                if (choice.rank < 5)
                                {
                                    AddAdvice("VACE");
                                }
                                highSuitAlts.ForEach(c => alternateCards.Add(c));
                            }
                        }
                        //Short/Long
                        if (choice == null && cardsLeft == 4)
                        {
                            choice = LongShort();
                        }
                        //Look for a suit other than the one partner tossed
                        if (choice == null)
                        {
                            // available is true when partner tossed a suit we still hold and we
                            // also hold non-trump cards outside it.
                            bool available = players[partner].tossed != null && nSuit[players[partner].tossed.suit] > 0 && (cardsLeft - trump.Count - nSuit[players[partner].tossed.suit]) > 0;
                            if (available && high[players[partner].tossed.suit] != null)
                            {
                                AddAdvice("AVOID_P_TOSSED");
                            }
                            // First pass: skip king-headed multi-card suits and partner's tossed
                            // suit. Second pass: allow the king but still avoid partner's suit. A
                            // third pass, only when that suit was available, allows it. When
                            // nothing was available, the search stops after two passes.
                            bool skipknine = true;
                            //Look for high cards that are not winners
                            for (int j = 0; j < 3; j++)
                            {
                                for (int k = 2; k <= 5; k++)
                                {

                                    //Leave the K9 alone on that rare occasion that you find yourself
                                    //holding it after the first round....
                                    for (Suit s = NextSuit(Suit.End); s != Suit.End; s = NextSuit(s))
                                    {
                                        if (skipknine && nSuit[s] > 1 && high[s] != null && high[s].rank == lowTrumpRank - 2 && (int)players[whoseTurn].GetIQLevel() >= 1)
                                        {
                                            AddAdvice("SKIP_K9");
                                            //Our skill level is too high to lead the K9
                                        }
                                        else if (available && players[partner].tossed.suit == s)
                                        {
                                            //Do not lead partners tossed suit
                                        }
                                        else if (sLead[s] == 0 && high[s] != null && bidsuit != s && high[s].rank == lowTrumpRank - k)
                                        {
                                            choice = high[s];
                                            break;
                                        }
                                    }

                                    if (choice != null)
                                    {
                                        break;
                                    }
                                }
                                if (skipknine)
                                {
                                    skipknine = false;
                                }
                                else
                                {
                                    if (!available)
                                        break;
                                    available = false;
                                }
                                if (choice != null)
                                {
                                    break;
                                }

                            }
                            // NEW_SUIT is noted when non-trump cards outside the chosen suit
                            // remain.
                            if (choice != null && cardsLeft - trump.Count - nSuit[choice.suit] > 0)
                            {
                                AddAdvice("NEW_SUIT");
                            }
                            //Don't lead high if there are multiple and not an Ace
                            if (choice != null && nSuit[choice.suit] > 1 && !(EquivExists(high[choice.suit])) && (players[whoseTurn].tricks < 2))
                            {
                                // With several cards, no equal to the top, and fewer than two
                                // tricks, lead low instead. LOW_ONE is noted when cards lie under
                                // the top.
                                if (NumCardsUnder(high[choice.suit]) > 0)
                                {
                                    AddAdvice("LOW_ONE");
                                }
                                choice = low[choice.suit];
                            }
                        }
                    }
                }
            }

            //Nothing better found, use the junk card.
            if (choice == null)
            {
                // No rule chose a card, so the junk card is used.
                choice = junkCard;
                // If the junk suit was led before and its top and low differ, play the top
                // instead.
                if (sLead[choice.suit] >= 1 && !Equivalent(high[choice.suit], low[choice.suit]))
                {
                    choice = high[choice.suit];
                    if (junkAdviceIds.Count == 0)
                        AddAdvice("PLAYHI_2ND_TIME");
                }
                else
                {
                    if (junkAdviceIds.Count == 0)
                        AddAdvice("PLAYLO");
                    else
                    {
                        junkAdviceIds.ForEach(s => AddAdvice(s));
                    }
                }
            }
            // A card with nothing under it that is not a virtual ace works as a signal, so it is
            // led high.
            bool offensive_signal = false;

            //No cards under this one and it is not a winner
            if (NumCardsUnder(choice) == 0 && !IsVirtualAce(choice))
                offensive_signal = true;

            // Lead the top of an equal run when holding the boss plus an equal trump, when
            // signalling, or when the lone caller leads.
            bool playhigh = ((trump.Count > 1 && Equivalent(choice, highCard, true, true) && trump[0] == highCard)
                            || offensive_signal || (alone && whoseTurn == caller));                   //offensive signal or going alone, we just lead high

            // Cleared so that after HiEquiv the flag reflects only this call.
            foundEquivalents = false;
            choice = HiEquiv(choice, playhigh);
            if (foundEquivalents)
            {
                // A lone caller gets no advice on which equal card to lead.
                if (!(alone && whoseTurn == caller))
                {
                    if (offensive_signal) 
                    {
                        AddAdvice("LEAD_HI_OF_MANY_EXCEPTION");
                    }
                    else if(choice == highCard)
                    {
                        AddAdvice("LEAD_HI_OF_MANY_EXCEPTION_TOP");
                    }
                    else if (!playhigh)
                    {
                        if (lessonIds.Count == 1)
                            StartLesson("EQUIV");
                        AddAdvice("LEAD_HI_OF_MANY");
                    }
                }
            }
            // The round-one dealer may switch to or from the picked-up card. The making side
            // (caller or partner) is passed as offense.
            choice = TestForUpCard(choice, whoseTurn == caller || whoseTurn == partner);

            return choice;
        }

        /// <summary>
        /// Picks a long-suit or short-suit lead from longS and shortS. It applies only when they
        /// differ, the long suit has two or more cards, and the lesson starts; otherwise it returns
        /// null.
        /// </summary>
        private Card LongShort()
        {
            Card choice = null;
            if (longS != shortS && nSuit[longS] > 1 && StartLesson("LEAD_LONG_SHORT"))
            {
                // When the caller sits to the leader's right, the short suit is led; otherwise the
                // long suit.
                if (caller == (leader + 3) % 4)
                {
                    if (IsVirtualAce(high[shortS]))
                    {
                        choice = Advise(high[shortS], "LEAD_SHORT");
                    }
                    else
                    {
                        choice = Advise(low[shortS], "LEAD_SHORT");
                        if (nSuit[shortS] > 1)
                        {
                            AddAdvice("LOW_ONE");
                        }
                    }
                    // The low card of each other short-suit candidate is accepted as an alternate.
                    altShortS.ForEach(s =>
                    {
                        if (IsVirtualAce(high[s]))
                            alternateCards.Add(low[s]);
                        else
                        {
                            alternateCards.Add(low[s]);
                        }

                    });
                    // ADV_SHORT3 is appended when exactly two short-suit advice ids exist and the
                    // lead is in the suit of trump's colour.
                    if (shortAdviceIds.Count == 2 && leftSuit == choice.suit)
                    {
                        shortAdviceIds.Add("ADV_SHORT3");
                    }
                    shortAdviceIds.ForEach(a => AddAdvice(a));
                }
                else
                {
                    // The long-suit lead defaults to the low card. It becomes the top when the top
                    // is a virtual ace, or when another held card equals the top.
                    choice = Advise(low[longS], "LEAD_LONG");
                    AddAdvice("LEAD_LONG1");
                    if (IsVirtualAce(high[longS]))
                    {
                        choice = high[longS];
                        AddAdvice("LEAD_LONG2");
                    }
                    else if (!Equivalent(low[longS], high[longS]))
                    {
                        for (int j = whoseTurn * cardsPP; j < (whoseTurn + 1) * cardsPP; j++)
                        {
                            if (d.cards[j] != high[longS] && Equivalent(d.cards[j], high[longS]))
                            {
                                choice = Advise(high[longS], "LEAD_LONG3");
                                break;
                            }
                        }
                    }
                    if (longAdviceIds.Count == 2 && leftSuit == choice.suit)
                    {
                        longAdviceIds.Add("ADV_LONG3");
                    }
                    longAdviceIds.ForEach(s => AddAdvice(s));
                    if (choice == low[longS])
                    {
                        AddAdvice("LOW_ONE");
                    }
                }

            }

            return choice;
        }


        //Select a suit not yet led and a card from it.
        private Card TryNewSuit(bool skip1 = true)
        {
            // Scans the leader's unused cards in unled suits outside the bid suit. When the leader
            // called, or the seat after the leader's partner is out of trump, the suit with the
            // highest top card wins; otherwise the shortest suit wins. The first pass skips
            // multi-card suits headed by an unbacked king, and a second pass runs without that
            // rule if nothing was found.
            Card choice = null;
            if (skip1)
            {
                // NEW_SUIT is noted once, unless every non-trump card is in the junk card's suit.
                if (nSuit[junkCard.suit] != cardsLeft - trump.Count && !adviceIds.Contains("NEW_SUIT"))
                    AddAdvice("NEW_SUIT");
            }
            for (int i = leader * cardsPP; i < (leader + 1) * cardsPP; i++)
            {
                if (Used(d.cards[i]))
                    continue;
                if (d.cards[i].suit != bidsuit && sLead[d.cards[i].suit] == 0)
                {
                    //If caller tossed into the lead, don't lead that suit blindly
                    if (whoDiscarded == caller && clrSuits.Contains(d.cards[i].suit))
                        continue;

                    //Go after a low king/9
                    if (d.cards[i] != high[d.cards[i].suit] && Equivalent(d.cards[i], high[d.cards[i].suit]))
                        ;
                    else if (skip1 && !IsVirtualAce(high[d.cards[i].suit]) && high[d.cards[i].suit].rank == lowTrumpRank - 2 &&
                        nSuit[d.cards[i].suit] > 1)
                    {
                        // A lower card that equals its suit's top is exempt from this skip (the
                        // empty branch above). Other cards of a multi-card, king-headed suit
                        // without a virtual ace are skipped on the first pass.
                        continue;
                    }
                    // NextPlayer(leader + 2) is the seat after the leader's partner.
                    if (leader == caller || players[NextPlayer(leader + 2)].outtaTrump)
                    {
                        //Keep the suit with the highest card.
                        if (choice == null || high[d.cards[i].suit].rank > high[choice.suit].rank)
                        {
                            alternateCards.Clear();
                            choice = high[d.cards[i].suit];
                            // A top card below the king with no equal: lead low instead, except
                            // for a lone caller. When the low card equals the top, the scan
                            // continues with that card kept.
                            if (choice.rank < lowTrumpRank - 2 && !EquivExists(choice))
                            {
                                if (alone && whoseTurn == caller)
                                {
                                    //Going alone: keep the high card
                                }
                                else
                                {
                                    choice = low[choice.suit];
                                    if (Equivalent(choice, high[choice.suit]))
                                        continue;
                                    else
                                        AddAdvice("LOWEST_WEAK");
                                }
                            }
                            if (choice.rank == lowTrumpRank - 2 && !Equivalent(high[choice.suit], low[choice.suit]))
                            {
                                AddAdvice("MAYBE_NOACE");
                            }
                            else if(alone && whoseTurn == caller && !Equivalent(high[choice.suit], low[choice.suit]) )
                            {
                                AddAdvice("ALONE_PLAYHI");
                            }
                        }
                        else if (d.cards[i].suit != choice.suit && high[d.cards[i].suit].rank == high[choice.suit].rank)
                        {
                            // Equal tops in two suits. cover1 and cover2 say whether each suit's
                            // top is backed by an equal card with cards under it. With tops below
                            // the king, a backed suit is preferred; otherwise the longer suit
                            // wins, and otherwise the other suit becomes an alternate.
                            bool cover1 = EquivExists(high[choice.suit]) && NumCardsUnder(choice) > 0;
                            bool cover2 = EquivExists(high[d.cards[i].suit]) && NumCardsUnder(d.cards[i]) > 0;
                            if (high[choice.suit].rank < lowTrumpRank - 2 && (cover1 || cover2))
                            {
                                if (cover1 && cover2)
                                {
                                    alternateCards.Add(high[d.cards[i].suit]);
                                }
                                else if (cover2)
                                {
                                    alternateCards.Clear();
                                    choice = high[d.cards[i].suit];
                                    AddAdvice("LEAD_EQUIVHI");
                                }
                                else
                                {
                                    AddAdvice("LEAD_EQUIVHI");
                                }
                            }
                            else if (nSuit[choice.suit] < nSuit[d.cards[i].suit])
                            {
                                AddAdvice("LEAD_LONGER");
                                choice = low[d.cards[i].suit];
                            }
                            else if (nSuit[choice.suit] > nSuit[d.cards[i].suit])
                            {
                                AddAdvice("LEAD_LONGER");
                            }
                            else if (choice == low[choice.suit])
                            {
                                alternateCards.Add(low[d.cards[i].suit]);
                            }
                            else
                            {
                                alternateCards.Add(high[d.cards[i].suit]);
                            }
                        }
                    }
                    else if (choice == null || nSuit[d.cards[i].suit] < nSuit[choice.suit])
                    {
                        //Lead a shorter suit?
                        alternateCards.Clear();
                        // A shorter suit replaces the choice. Its top is led if king or higher or
                        // backed by an equal card; otherwise its low card is led.
                        if (choice != null)
                        {
                            AddAdvice("ADV_SHORT2");
                        }
                        choice = high[d.cards[i].suit];
                        if (choice.rank < lowTrumpRank - 2 && !EquivExists(choice))
                        {
                            choice = low[choice.suit];
                            if (!Equivalent(choice, high[choice.suit]))
                            {
                                AddAdvice("LOWEST_WEAK");
                            }
                        }
                        else if (choice.rank == lowTrumpRank - 2)
                        {
                            AddAdvice("MAYBE_NOACE");
                        }
                    }
                    //Suits of equal length
                    else if (d.cards[i].suit != choice.suit && nSuit[d.cards[i].suit] == nSuit[choice.suit])
                    {
                        // Suits of equal length: the higher top card wins, and an equal top adds
                        // an alternate.
                        AddAdvice("MULTI_SHORT");
                        if (nSuit[choice.suit] > 1)
                        {
                            AddAdvice("MULTI_SHORT_2");
                        }
                        if (high[d.cards[i].suit].rank > high[choice.suit].rank)
                        {
                            alternateCards.Clear();
                            choice = low[d.cards[i].suit];
                        }
                        else if (high[d.cards[i].suit].rank == high[choice.suit].rank)
                        {
                            alternateCards.Add(low[d.cards[i].suit]);
                        }
                        else
                        {
                            alternateCards.Clear();
                        }
                    }
                    else if (d.cards[i].suit != choice.suit)
                    {
                        AddAdvice("ADV_SHORT2");
                    }
                }
            }
            if (skip1 && choice == null)
            {
                // Nothing found on the first pass, so the king rule is dropped.
                choice = TryNewSuit(false);
            }
            if (choice == null && nSuit[junkCard.suit] != cardsLeft - trump.Count)
            {
                // NO_UNLEAD is noted when non-trump cards outside the junk suit exist but none
                // could be led.
                AddAdvice("NO_UNLEAD");
            }

            return choice;
        }
        //Check to see if we would be better off playing the up card later on...
        private Card TestForUpCard(Card c, bool offense)
        {
            // Only the round-one dealer still holding the picked-up card is considered, and not
            // when that dealer is the lone caller.
            if (startRound2 || whoseTurn != dealer || (alone && whoseTurn == caller))
                return c;
            //The up card is no longer held
            if (!(trump.Contains(prevUpCard)))
                return c;

            //If the chosen card is not equivalent to the up card there is nothing to consider.
            if (c != prevUpCard && !Equivalent(c, prevUpCard, false, true))
                return c;
            //If only one of them would take the trick, defer to other lessons...
            if (c != prevUpCard && TakesTrick(c) != TakesTrick(prevUpCard))
                return c;

            // Look for another held trump equal to the up card. to_left is true when exactly one
            // of the two would take the trick.
            int ridx = trump.IndexOf(prevUpCard);
            //For offense we want to lead the same rank that isn't the upcard.
            for (int i = 0; i < trump.Count; i++)
            {
                if (i == ridx)
                    continue;
                bool to_left = !(TakesTrick(prevUpCard) == TakesTrick(trump[i]));
                if (Equivalent(prevUpCard, trump[i], to_left, true))
                {
                    // Without the lesson, the original choice stands.
                    if (StartLesson("CONSIDER_UPCARD"))
                    {
                        adviceIds.Clear();
                        AddAdvice("UPCARD_HINT");
                    }
                    else
                        return c;
                    // The making side plays the other equal trump, keeping the up card, and
                    // accepts the first choice as an alternate. Defenders play the up card itself
                    // with no alternates.
                    if (offense)
                    {
                        AddAdvice("UPCARD_OFFENSE");
                        if (trump[i] != c)
                            alternateCards.Add(c);
                        alternateCards.Remove(prevUpCard);
                        alternateCards.Remove(trump[i]);
                        return trump[i];
                    }
                    else
                    {
                        alternateCards.Clear();
                        AddAdvice("UPCARD_DEFENSE");
                        return prevUpCard;
                    }
                }
            }
            return c;
        }

        //Setting the card's value by its internal ID (according to this game)
        private void SetRank(Card c)
        {
            // Sets rank, value, suit and isTrump for one card against tempTrump and leftSuit.
            // Example with hearts trump: nine of hearts is rank 6 value 2, ace of hearts rank 10
            // value 3, jack of hearts rank 12 value 8, jack of diamonds rank 11 value 5 with suit
            // hearts, ace of clubs rank 5 value 1.
            c.value = 0;
            //Trump suit
            if (c.displaySuit == tempTrump)
            {
                c.suit = tempTrump;
                c.isTrump = true;
                c.value = 2;
                // Trump ranks: 9 → 6, 10 → 7. Ids above the jack drop one more, so Q → 8, K → 9, A
                // → 10, leaving 11 and 12 for the bowers.
                c.rank = c.id - 3;
                if (c.id > 11) c.rank--;
                // Trump king and ace are worth 3; other plain trump stay at 2.
                if (c.id == 14 || c.id == 13) c.value = 3;
                //Right bower
                if (c.id == 11)
                {
                    // The right bower outranks everything and is worth 8.
                    c.value = 8;
                    c.rank = 12;
                }

            }
            //Off-suit cards, except the left bower.
            else
            {
                // The left bower is moved into the trump suit with rank 11 and value 5. Only
                // displaySuit keeps its printed suit.
                if (c.id == 11 && c.displaySuit == leftSuit)
                {
                    c.suit = tempTrump;
                    c.isTrump = true;
                    c.rank = 11;
                    c.value = 5;
                    return;
                }
                c.suit = c.displaySuit;
                // Off-suit ranks run 9 → 0 up to A → 5. Only the ace is worth a point, apart from
                // the round-two king below.
                c.rank = c.id - 9;
                c.isTrump = false;
                if (c.rank == 5) c.value = 1;
                //A king under a turned-down ace counts like an ace
                if (startRound2 && c.rank == 4 && c.suit == d.cards[20].suit && d.cards[20].id == 14)
                    c.value = 1;
            }
        }



        //Set suit, rank and value of every card for trump suit t.
        public override void SetCardRanks(Suit t)
        {
            // tempTrump drives SetRank, and leftSuit becomes the other suit of the same colour.
            // Any value other than hearts, diamonds or clubs, spades included, gives clubs.
            tempTrump = t;
            if (t == Suit.Hearts)
                leftSuit = Suit.Diamonds;
            else if (t == Suit.Diamonds)
                leftSuit = Suit.Hearts;
            else if (t == Suit.Clubs)
                leftSuit = Suit.Spades;
            else
                leftSuit = Suit.Clubs;

            // Every card in the deck is re-ranked, including other seats' hands, slot 20 and the
            // undealt cards.
            d.cards.ForEach(SetRank);
        }

        //Does the current player hold another unused card equivalent to c?
        private bool EquivExists(Card c)
        {
            // Only the current seat's unused cards are checked, and c itself is excluded.
            for (int i = whoseTurn * cardsPP; i < (whoseTurn + 1) * cardsPP; i++)
            {
                if (!Used(d.cards[i]) && d.cards[i] != c)
                {
                    if (Equivalent(c, d.cards[i], true, true))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //Choose the dealer's discard.
        public override Card SelectDiscard(int who)
        {
            // Chooses the dealer's discard from the dealer's five cards plus the up card.
            Card c;
            int m = -1;
            // whoseTurn is set to the dealer for the whole choice and restored before either
            // return.
            int tw = whoseTurn;
            whoseTurn = dealer;
            lessonIds.Clear();
            detectedAdvanced = false;
            lessonIds.Insert(0, "DISCARD");
            adviceIds.Clear();
            // Suit counts and the high and low cards per suit are rebuilt here for the six
            // candidate cards.
            nSuit[Suit.Spades] = nSuit[Suit.Hearts] = nSuit[Suit.Diamonds] = nSuit[Suit.Clubs] = 0;
            InitDictionaries();

            // Walks the dealer's five slots, then jumps to slot 20. Example for dealer 1: slots
            // 5-9; at 9, i becomes 19, the increment gives 20, and the loop ends at 21.
            for (int i = dealer * cardsPP; i < 21; i++)
            {
                Card card = d.cards[i];
                nSuit[card.suit]++;
                if (high[card.suit] == null || card.rank > high[card.suit].rank)
                    high[card.suit] = card;
                if (low[card.suit] == null || card.rank < low[card.suit].rank)
                    low[card.suit] = card;
                if (i == dealer * cardsPP + cardsPP - 1)
                    i = 19;
            }

            alternateCards.Clear();

            //Caller to the dealer's right went alone: consider the next suit.
            if (alone && caller == (dealer + 3) % 4 && high[trumpSuit] != null && StartLesson("3RD_HAND_ALONE_DISCARD"))
            {
                // When the caller to the dealer's right goes alone, the dealer throws a single
                // card of the suit of trump's colour if it is not a virtual ace. No card, two or
                // more, or a virtual ace there only gives abort advice.
                adviceIds.Clear();
                if (nSuit[leftSuit] == 0)
                {
                    AddAdvice("3RD_ALONE_ABORT_0");
                }
                else
                {
                    if (nSuit[leftSuit] > 1)
                        AddAdvice("3RD_ALONE_ABORT_2");
                    else if (IsVirtualAce(high[leftSuit]))
                        AddAdvice("3RD_ALONE_ABORT_ACE");
                    else
                    {
                        AddAdvice("3RD_ALONE_NEXT");
                        whoseTurn = tw;
                        return high[leftSuit];
                    }
                }
            }

            for (int i = dealer * cardsPP; i < dealer * cardsPP + cardsPP; i++)
            {
                Card t = d.cards[i];
                //Get rid of any singleton that is not an Ace
                if (t.suit != bidsuit && !IsVirtualAce(t) && nSuit[t.suit] == 1)
                {
                    // Throw the lowest non-trump singleton that is not a virtual ace. On equal
                    // ranks, keep the card of trump's colour; otherwise pick one at random and
                    // keep the other as an alternate.
                    AddAdvice("SINGLE_NON_ACE");
                    if (m == -1)
                    {
                        m = i;
                    }
                    else if (d.cards[m].rank > t.rank)
                    {
                        AddAdvice("LOW_SINGLE_NON_ACE");
                        alternateCards.Clear();
                        m = i;
                    }
                    else if (d.cards[m].rank == t.rank)
                    {
                        //Prefer not to toss the card of the left suit
                        if(t.suit == leftSuit) //if the new one is left, ignore it.
                        {
                            AddAdvice("TOSS_NOT_LEFT");
                        }
                        else if (d.cards[m].suit == leftSuit) //if the current choice is left, take the new card
                        {
                            AddAdvice("TOSS_NOT_LEFT");
                            m = i;
                        }
                        else
                        {
                            AddAdvice("EQUAL_SINGLE_NON_ACE");
                            if (rnd.Next(2) == 0)
                            {
                                alternateCards.Add(d.cards[m]);
                                m = i;
                            }
                            else
                            {
                                alternateCards.Add(d.cards[i]);
                            }
                        }
                    }
                }
            }

            //Otherwise get rid of the lowest card, preferring a suit without an ace.
            if (m == -1)
            {
                // First find the lowest rank among the dealer's five cards and the up card. The
                // loop jumps from the end of the hand to slot 20.
                for (int i = dealer * cardsPP; i < dealer * cardsPP + cardsPP + 1; i++)
                {
                    if (i == dealer * cardsPP + cardsPP)
                        i = 20;
                    Card t = d.cards[i];
                    if (m == -1 || d.cards[m].rank > t.rank)
                    {
                        AddAdvice("LOWEST_RANK");
                        m = i;
                    }
                }
                c = d.cards[m];

                // Then compare against each other non-trump suit. A doubleton holding a virtual
                // ace is kept by throwing from a suit without one. Otherwise the suit with the
                // lower top, then the lower low card, gives up its low card, and ties are broken
                // at random.
                for (int i = dealer * cardsPP; i < dealer * cardsPP + cardsPP; i++)
                {
                    Card hic = d.cards[i];
                    if (hic.isTrump || hic.suit == c.suit)
                        continue;
                    if (!IsVirtualAce(high[hic.suit]) && IsVirtualAce(high[c.suit]) && nSuit[c.suit] == 2)
                    {
                        AddAdvice("LOW_NONACE");
                        alternateCards.Clear();
                        c = low[hic.suit];
                    }
                    //If we're not covering the Ace and it doesn't cover an Ace in our hand
                    else if (!IsVirtualAce(high[hic.suit]) || IsVirtualAce(high[c.suit]))
                    {
                        if (high[hic.suit].rank != high[c.suit].rank)
                        {
                            AddAdvice("JUNK_LOWESTHI");
                        }
                        if (high[hic.suit].rank < high[c.suit].rank)
                        {
                            alternateCards.Clear();
                            c = low[hic.suit];
                        }
                        //if the high cards are the same, compare the low cards
                        else if (high[hic.suit].rank == high[c.suit].rank)
                        {
                            AddAdvice("JUNK_EQUALHI");
                            if (low[hic.suit].rank < low[c.suit].rank)
                            {
                                alternateCards.Clear();
                                c = low[hic.suit];
                            }
                            else if (low[hic.suit].rank == low[c.suit].rank)
                            {
                                //save one of these as an alternate and throw the other
                                if (rnd.Next(2) == 0)
                                {
                                    alternateCards.Add(c);
                                    c = low[hic.suit];
                                }
                                else
                                {
                                    alternateCards.Add(low[hic.suit]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A singleton was found, so it is the discard.
                c = d.cards[m];
            }
            whoseTurn = tw;
            return c;
        }

        //Mark the downcard as discarded by the dealer.
        public override void SwapDiscards(Card dCard)
        {
            // The discard goes to slot 20 and the old up card takes the discard's place in the
            // dealer's hand. If the up card itself is discarded, the hand is unchanged.
            discarding = false;
            prevUpCard = d.cards[20];
            d.cards[20] = dCard;
            //Put the old up card into the dealer's hand where the discard was.
            for (int i = dealer * cardsPP; i < (dealer + 1) * cardsPP; i++)
            {
                if (d.cards[i] == dCard)
                {
                    d.cards[i] = prevUpCard;
                }
            }
            // The buried card records the dealer as the seat that buried it.
            d.cards[20].whoBuriedMe = dealer;
        }

        //Select a card to play from hand  - show card for computer.
        public override Card GetFollowCard(int who)
        {
            // Chooses a card to follow for seat who. It branches on caller or not, then on whether
            // the seat holds the lead suit, and leaves choice null for the junk fallback. Then it
            // picks among equal cards, checks the up card, and records a buried ace.
            Card choice = null;
            int oOpponent = (who + 2) % 4;

            EvaluateHand(who);

            // Returns null when the evaluation found no junk card.
            if (junkCard == null)
                return null;

            //
            //Last card
            //
            if (cardsLeft == 1)
            {
                choice = junkCard;
                lessonIds.Insert(0, "LAST_CARD");
                AddAdvice("LAST_CARD");
            }
            //
            // As easy as it comes!
            // Must follow suit so no decisions have to be made.
            else if (nSuit[leadSuit] == 1)
            {
                // A single card of the lead suit must be played.
                choice = high[leadSuit];
                lessonIds.Insert(0, "FOLLOW");
                if ((trump.Count >= 1 && trump[0].rank == 11) || (trump.Count >= 2 && trump[1].rank == 11))
                {
                    AddAdvice("FOLLOW");
                }
            }

            //
            //Otherwise we evaluate the reasonable card to play
            //
            else
            {
                // Read in the caller branch, where this is the seat's own trick count.
                int playerTricks = players[caller].tricks;

                //I call
                if (who == caller)
                {
                    //None of lead suit left
                    if (nSuit[leadSuit] == 0)
                    {
                        //Last trump with two cards left
                        if (trump.Count == 1 && trump[0].rank > hPR && cardsLeft == 2)
                        {
                            // Last trump, two cards left, one or three tricks. If partner played,
                            // trump unless partner is winning, or partner led a card that is
                            // neither trump nor a virtual ace. If partner has not played, trump
                            // when the table's card is a virtual ace or we hold another winner.
                            if (playerTricks == 1 || playerTricks == 3)
                            {
                                if (players[partner].played != null)
                                {
                                    if (!IsHighest(partner) || ((!players[partner].played.isTrump && !IsVirtualAce(players[partner].played)) && partner == leader))
                                    {
                                        AddAdvice("NEED2");
                                        AddAdvice("NORELY_PART");
                                        choice = trump[0];
                                    }
                                }
                                if (players[partner].played == null)
                                {
                                    if (IsVirtualAce(hPC) || highSuit != null)
                                    {
                                        AddAdvice("NEED2");
                                        if (highSuit != null)
                                        {
                                            AddAdvice("GOODCARD");
                                        }
                                        else
                                        {
                                            AddAdvice("BEAT_ACE");
                                        }
                                        choice = trump[0];
                                    }
                                }
                            }
                        }

                        if (trump.Count > 0)
                        {
                            StartLesson("FOLLOW_TRUMPORNOT");
                            if (trump.Count == cardsLeft)
                            {
                                AddAdvice("ALL_TRUMP");
                            }
                        }
                        else
                        {
                            StartLesson("FOLLOW_TOSS");
                        }

                        if (choice == null && trump.Count > 0)
                        {
                            // When we play last and partner is not winning, trump.
                            if (leader == NextPlayer(who) && !IsHighest(partner))
                            {
                                choice = TryTrump();
                            }
                            // Not last: a lone caller trumps. With partner still to play and trump
                            // over hPR: no losers trumps; a virtual ace just played trumps in a
                            // suit led once or after trump was led; a first lead of a suit with 3+
                            // trump and under two uncovered losers trumps; otherwise stay low.
                            if (choice == null && leader != NextPlayer(who))
                            {
                                if (alone)
                                    choice = TryTrump();
                                else if (players[partner].played == null)
                                {
                                    if (cardsLeft - trump.Count > 0 && trump[0].rank > hPR)
                                    {
                                        if (losers == 0 && trumpLeft - trump.Count > 0)
                                        {
                                        }
                                        else if (IsVirtualAce(hPC) && sLead[leadSuit] == 1)
                                        {
                                        }
                                        else
                                            StartLesson("FOLLOW_PARTNER_TRICK");
                                    }
                                    if (trump[0].rank > hPR)
                                    {
                                        if (losers == 0)
                                        {
                                            choice = TryTrump();
                                            AddAdvice("NO_JUNK");
                                        }
                                        else
                                        {
                                            if (IsVirtualAce(players[(who + 3) % 4].played) && (sLead[leadSuit] == 1 || sLead[trumpSuit] > 0))
                                            {
                                                AddAdvice("BEAT_ACE");
                                                choice = TryTrump();
                                            }
                                            else if (!IsVirtualAce(players[(who + 3) % 4].played) && sLead[leadSuit] == 1 &&
                                                sLead[trumpSuit] == 0 && trump.Count > 2 && uncoveredLosers < 2)
                                            {
                                                AddAdvice("NEED2LEAD");
                                                choice = TryTrump();
                                            }
                                            else
                                                AddAdvice("2ND_LOW");
                                        }
                                    }
                                }
                                //Partner's card cannot be relied on.
                                else if (players[partner].played.rank != hPR || (!players[partner].played.isTrump && !IsVirtualAce(players[partner].played)))
                                {
                                    AddAdvice("NORELY_PART");
                                    choice = TryTrump();
                                }
                                // Try a higher, unequal trump than the one chosen.
                                choice = MaybeTrumpHigher(choice);
                            }

                            // Partner winning with a virtual ace is normally not trumped. At skill
                            // 2, with no losers, the boss and another trump, it is trumped when
                            // the next seat is not the leader and may still hold trump.
                            if (choice == null && IsHighest(partner) && IsVirtualAce(players[partner].played))
                            {
                                AddAdvice("NEVER_TRUMP_P_ACE");
                                if (NextPlayer(whoseTurn) != leader && !players[NextPlayer(whoseTurn)].outtaTrump)
                                {
                                    if (losers <= 0 && trump[0] == highCard && trump.Count > 1 && (int)players[whoseTurn].GetIQLevel() >= 2)
                                    {
                                        AddAdvice("NEVER_TRUMP_P_ACE_EXCEPT");
                                        choice = TryTrump();
                                        choice = MaybeTrumpHigher(choice);
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // The caller holds the lead suit. With a trump lead, trump high to take
                        // the lead when partner is not winning and we play last or the next seat
                        // is out; lead the boss when holding it; otherwise play low while partner
                        // may still trump.
                        lessonIds.Insert(0, "FOLLOW_MULTI");
                        //Trump was led
                        if (leadSuit == bidsuit)
                        {
                            //Play highest card from hand and stake out the lead.
                            if (!IsHighest(partner) && (leader == NextPlayer(who) || (players[oOpponent].played != null && players[NextPlayer(who)].outtaTrump)))
                                choice = PlayTrump();
                            //Holding the boss
                            else if ((nOver != nYours || !IsHighest(partner)) && trump[0].rank == highRank)
                                choice = Advise(trump[0], "TOP_T");
                            //Partner hasn't played and may still have trump
                            else if (players[partner].played == null && !players[partner].outtaTrump)
                                choice = Advise(trump[trump.Count - 1], "2ND_LOW");
                            //Partner is not winning
                            else if (!IsHighest(partner))
                                choice = PlayTrump();
                            //Play high card
                            else if (nOver != nYours && trump[0].rank > hPR && !Equivalent(trump[0], hPC))
                            {
                                // Partner winning but nOver differs from nYours: play one step
                                // above partner with trump[1] or trump[2] when not equal to hPC,
                                // otherwise the lowest trump.
                                if (nYours >= 2 && !Equivalent(trump[1], hPC))
                                    choice = Advise(trump[1], "TRUMP_HIGHER");
                                else if (nOver >= 5 && nYours == 3 && trump.Count >= 4 && !Equivalent(trump[2], hPC))
                                    choice = Advise(trump[2], "TRUMP_HIGHER");
                                else if (nOver >= 5 && nYours == 3 && trump.Count >= 4 && trump[1].rank > hPR + 2)
                                    choice = Advise(trump[1], "TRUMP_HIGHER");
                                else
                                    choice = Advise(trump[trump.Count - 1], "PARTNER_HASIT");
                            }
                            else
                            {
                                choice = Advise(trump[trump.Count - 1], "PARTNER_HASIT");
                            }
                        }
                        //Non-trump
                        else
                        {
                            // A non-trump lead suit that the caller holds.
                            choice = FollowNonTrump();
                        }
                    }
                }
                // someone else called
                else
                {
                    // If I have no cards for lead, play a trump or junk
                    if (nSuit[leadSuit] == 0)
                    {
                        // Another seat called and we hold none of the lead suit.
                        if (trump.Count > 0)
                        {
                            StartLesson("FOLLOW_TRUMPORNOT");
                        }
                        else
                        {
                            StartLesson("FOLLOW_TOSS");
                        }

                        //Only one trump and it beats the card on the table
                        if (trump.Count == 1 && trump[0].rank > hPR)
                        {
                            // A single trump over the table: when we play last, trump unless
                            // partner is winning.
                            if (leader == NextPlayer(who))
                            {
                                if (!IsHighest(oOpponent))
                                {
                                    choice = TryTrump();
                                }
                                else
                                {
                                    AddAdvice("PARTNER_HASIT");
                                }
                            }
                            else if (players[oOpponent].played != null)  // partner has already played
                            {
                                // Partner has played: AloneDefense may decide first. Otherwise
                                // trump unless partner is winning with trump or a virtual ace.
                                choice = AloneDefense();
                                if (choice == null)
                                {
                                    if (!IsHighest(oOpponent) || ((!players[oOpponent].played.isTrump && !IsVirtualAce(players[oOpponent].played))))
                                    {
                                        AddAdvice("NORELY_PART");
                                        choice = trump[0];
                                    }
                                    else
                                    {
                                        AddAdvice("NEVER_TRUMP_P_ACE");
                                    }
                                }
                            }

                            //partner has not played yet
                            else
                            {
                                // Partner still to play and a virtual ace on the table. An
                                // opponent of the caller holding the boss keeps it when partner
                                // may still hold trump, with one trick or more than two cards
                                // left; otherwise it trumps.
                                if (IsVirtualAce(hPC))
                                {
                                    //Save the boss trump when partner may still take it
                                    if (whoseTurn != partner && (players[whoseTurn].tricks == 1 || cardsLeft > 2)
                                        && trump[0].rank == highRank && !players[oOpponent].outtaTrump)
                                    {
                                        if (players[whoseTurn].tricks == 1)
                                        {
                                            AddAdvice("NEED2");
                                        }
                                        AddAdvice("SAVE_T");
                                    }
                                    else
                                    {
                                        AddAdvice("NORELY_PART");
                                        choice = trump[0];
                                    }
                                }
                                else if (whoseTurn == partner)
                                {
                                    // As the caller's partner: the boss gets NOTTOP advice without
                                    // trumping. A lower trump helps unless the lead suit and trump
                                    // were both led before, at most one lead-suit card is unused,
                                    // and cards lie under our trump.
                                    if (trump[0].rank == highRank)
                                    {
                                        AddAdvice("NOTTOP");
                                    }
                                    else if (!(sLead[leadSuit] > 1 && sLead[trumpSuit] > 0 &&
                                        NumCardsUnused(leadSuit) <= 1 && NumCardsUnder(trump[0]) > 0))
                                    {
                                        AddAdvice("HELP");
                                        choice = trump[0];
                                    }
                                }
                                else
                                {
                                    // As an opponent, a lower trump is played unless we hold
                                    // exactly one trick.
                                    if (trump[0].rank != highRank && players[whoseTurn].tricks != 1)
                                    {
                                        AddAdvice("LOCKDOWN1");
                                        choice = trump[0];
                                    }
                                }
                                if (choice == null)
                                {
                                    AddAdvice("2ND_LOW");
                                }
                            }
                        }
                        else if (trump.Count > 1 && trump[0].rank > hPR)
                        {
                            if (leader == NextPlayer(who))
                            {
                                if (!IsHighest(oOpponent))
                                {
                                    choice = TryTrump();
                                }
                                else
                                {
                                    AddAdvice("PARTNER_HASIT");
                                }
                            }
                            else
                            {
                                //Hold off with two unequal trump just under the boss.
                                bool holdOffGuard =
                                    Equivalent(trump[0], highCard)  //Enough for me to worry on the sandbag case
                                    && trump[0] != highCard         //Not to be confused with the boss case
                                    && trump.Count == 2             //Only if there are two...
                                    && cardsLeft > 2                //And not when the boss is out
                                    && !(Equivalent(trump[0], trump[1], false, true))    //Make sure they aren't equal
                                    && players[whoseTurn].tricks == 0
                                    && (!alone || players[caller].played == null);
                                // NextPlayer returns the seat across only when it skips a lone
                                // caller's partner, and then the guard is dropped.
                                if (oOpponent == NextPlayer(whoseTurn))
                                    holdOffGuard = false;

                                //Partner has played and is not winning
                                bool outtaTrick = players[oOpponent].played != null &&
                                    (!IsHighest(oOpponent) || (!players[oOpponent].played.isTrump &&
                                    !IsVirtualAce(players[oOpponent].played)));

                                //Partner has not played and the trick is worth taking.
                                bool safedAway = players[oOpponent].played == null &&
                                    (IsVirtualAce(hPC) || losers == 0);

                                // As the caller's partner: trump when our partner is losing the
                                // trick, or when the caller has not played.
                                if (who == partner)
                                {
                                    if (outtaTrick || players[caller].played == null)
                                    {
                                        choice = TryTrump();
                                        if (players[oOpponent].played != null)
                                        {
                                            AddAdvice("NORELY_PART");
                                        }
                                    }
                                }
                                else
                                {
                                    // As an opponent, AloneDefense decides first.
                                    choice = AloneDefense();
                                    if (choice == null)
                                    {
                                        if (players[oOpponent].played == null && cardsLeft - trump.Count > 0 && trump[0].rank > hPR)
                                        {
                                            if (losers == 0 && trumpLeft - trump.Count > 0)
                                            {
                                            }
                                            else if (IsVirtualAce(hPC) && sLead[leadSuit] == 1)
                                            {
                                            }
                                            else
                                                StartLesson("FOLLOW_PARTNER_TRICK");

                                        }
                                        if (holdOffGuard)
                                            AddAdvice("NO_UNGUARD");
                                        // Trump when partner is out of the trick or the trick is
                                        // worth it, unless the hold-off guard applies. With the
                                        // guard, trumping still happens once the caller has played
                                        // and aggression is exactly 0.
                                        if ((outtaTrick || safedAway) && (!holdOffGuard || (players[caller].played != null && players[whoseTurn].GetAggAdjust() == 0)))
                                        {
                                            if (holdOffGuard)
                                                AddAdvice("UNGUARD_MAKERPLAYED");
                                            choice = TryTrump();
                                            if (players[oOpponent].played != null || hPC.isTrump || IsVirtualAce(hPC))
                                            {
                                                AddAdvice("NORELY_PART");
                                            }
                                            //Can we beat the up card with a trump?
                                            if (!startRound2 && dealer == NextPlayer(who) && choice.rank < prevUpCard.rank && !Used(prevUpCard))
                                            {

                                                // TryTrump is rerun with hPR raised to the unused up
                                                // card's rank, so the result would also beat that
                                                // card if the dealer (next seat) plays it. hPR is
                                                // restored, and the result is used only when it
                                                // exists and is not the high card.
                                                int temp = hPR;
                                                hPR = prevUpCard.rank;
                                                Card p = TryTrump();
                                                hPR = temp;
                                                if (p != null && p != highCard)
                                                {
                                                    AddAdvice("TRUMP_OVERUPCARD");
                                                    choice = p;
                                                }
                                            }
                                            GuardedTrumpAdvice();
                                        }
                                    }
                                }
                            }
                        }
                        //No trump: note when we are known to be out of trump
                        else if (trump.Count == 0)
                        {
                            // With no trump, the seat is marked out of trump when trump was led,
                            // when playing last while partner is not winning and the table's top
                            // is no higher than a trump nine, or when partner's played card is not
                            // winning or not at least a virtual ace.
                            if (leadSuit == bidsuit)
                            {
                                //Trump was led and we have none.
                                players[who].outtaTrump = true;
                            }
                            else if (NextPlayer(who) == leader && !IsHighest(oOpponent) && hPR <= lowTrumpRank)
                            {
                                players[who].outtaTrump = true;
                            }
                            else if (players[oOpponent].played != null && (!IsHighest(oOpponent) || !IsAtLeastVirtualAce(players[oOpponent].played))) //P played and couldn't take my card
                            {
                                players[who].outtaTrump = true;
                            }
                        }
                    }
                    else
                    {
                        lessonIds.Insert(0, "FOLLOW_MULTI");
                        //We have the lead suit 
                        if (leadSuit != bidsuit)
                        {
                            choice = FollowNonTrump();
                        }
                        else
                        {
                            // Trump led and we hold it: act only when partner has played or we
                            // hold the boss; otherwise fall through to the lowest trump.
                            if (players[oOpponent].played != null || trump[0].rank == highRank)
                            {
                                if (leader == NextPlayer(who))
                                {
                                    if (!IsHighest(oOpponent))
                                    {
                                        choice = TryTrump();
                                    }
                                }
                                //Partner is winning
                                else if (IsHighest(oOpponent))
                                {
                                    // Partner winning: play the top trump when nOver differs from
                                    // nYours and it is not equal to hPC.
                                    if (nOver != nYours && nYours > 0 && !Equivalent(hPC, trump[0]))
                                    {
                                        choice = trump[0];
                                        AddAdvice("3RD_HIGH");
                                    }
                                }
                                else
                                {
                                    if (nOver == nYours && nOver > 0)
                                    {
                                        AddAdvice("PLAYHI");
                                        choice = trump[0];
                                    }
                                    else
                                    {
                                        if (trump[0].rank == highRank && !Equivalent(trump[1], trump[0]))
                                        {
                                            StartLesson("USE_BOSSORNOT");
                                        }
                                        if (players[oOpponent].played != null)
                                        {
                                            //Play a card that takes the trick
                                            if (trump[0].rank > hPR)
                                            {
                                                AddAdvice("PLAYHI");
                                                choice = trump[0];
                                            }
                                            else
                                            {
                                                choice = PlayTrump();
                                            }
                                        }
                                        else
                                        {
                                            if (trump[0].rank == highRank)
                                            {
                                                // The boss is played now only when an equal trump
                                                // backs it, trump was led more than once, or the
                                                // table's card equals it.
                                                if (Equivalent(trump[1], trump[0], false, true) ||
                                                    sLead[bidsuit] > 1 ||
                                                    Equivalent(hPC, trump[0], true, true))
                                                {
                                                    choice = trump[0];
                                                    AddAdvice("TOP_T");
                                                }
                                            }


                                            if (choice == null && trump[0].rank == highRank)
                                            {
                                                choice = PlayTrump();
                                                // At skill 1+, a boss the PlayTrump step would spend
                                                // gives sandbag advice, and the card is left to the
                                                // fallback.
                                                if (choice == trump[0] && (int)players[whoseTurn].GetIQLevel() >= 1 && StartLesson("USE_BOSSORNOT"))
                                                {
                                                    AddAdvice("TOP_T_SANDBAG");
                                                    choice = null;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (choice == null)
                            {
                                AddAdvice("PLAYLO");
                                // Default is the lowest trump.
                                choice = trump[trump.Count - 1];
                            }
                        }
                    }
                }
            }

            //
            // Nothing chosen: play the junk card
            //

            bool usedJunk = false;
            // Nothing chosen, so the junk card is played with its advice.
            if (choice == null)
            {
                choice = junkCard;
                usedJunk = true;
                // Signal advice tied to the junk card is shown only with more than two cards left,
                // not for the lone caller, and only if the lesson starts.
                if (junkAdviceIds.Contains("JUNK_W_ACE_SIGNAL"))
                {
                    if (cardsLeft > 2 && !(alone && whoseTurn == caller) &&StartLesson("COMMUNICATE_SUIT"))
                        junkAdviceIds.ForEach(z => AddAdvice(z));
                }
                else if (junkAdviceIds.Count == 0)
                {
                    AddAdvice("PLAYLO");                    
                }
                else
                {
                    junkAdviceIds.ForEach(z => AddAdvice(z));
                }
            }


            //
            //  Choose among equivalent cards
            //
            choice = HiEquiv(choice);
            // l is the lowest card equal to the choice. The cases below decide which card of the
            // equal run is played.
            Card l = LoEquiv(choice);

            foundEquivalents = false;

            // A lone caller can play any of the equal cards.
            if (alone && caller == whoseTurn)
            {
                choice = LoEquiv(choice, true);
                if (foundEquivalents)
                    AddAdvice("PLAY_ANY_ALONE");
            }
            else if (l != choice && TakesTrick(choice) && !TakesTrick(l))
            {
                // The high card takes the trick and its low equal would not. When partner is
                // winning and PlayLowUnless would play under hPR, swap is cleared and the lower
                // run starting at l is used; otherwise the choice is lowered within its own run.
                bool swap = true;
                if (lessonIds.Count == 1)
                    StartLesson("EQUIV");
                if (IsHighest(oOpponent))
                {
                    if (PlayLowUnless(choice).rank < hPR)
                    {
                        AddAdvice("PART_SHOULD_LEAD");
                        swap = false;
                    }
                    else
                    {
                        AddAdvice("I_SHOULD_LEAD");
                    }
                }
                else
                {
                    AddAdvice("EQUIV_TAKES_TRICK");
                }
                if (swap)
                {
                    choice = LoEquiv(choice, true);
                }
                else
                {
                    choice = LoEquiv(l, true, true);
                }
            }
            else if (cardsLeft == 2)
            {
                // With two cards left, any equal card will do.
                choice = LoEquiv(choice, false, true);
                if (foundEquivalents)
                    AddAdvice("ANY_EQUIVALENT_2");
            }
            else if (l != choice && IsVirtualAce(choice) && NumCardsUnder(choice) > 0)
            {
                // A virtual ace with cards under it is lowered to its lowest equal. At skill 2, if
                // that card would not take the trick, the suit's top is played instead.
                if (lessonIds.Count == 1)
                    StartLesson("EQUIV");
                choice = LoEquiv(choice);
                if (foundEquivalents && (int)players[whoseTurn].GetIQLevel() == 2)
                {
                    alternateCards.Clear();
                    if (TakesTrick(choice))
                    {
                        AddAdvice("PLAY_NOT_TOP");
                    }
                    else
                    {
                        choice = high[choice.suit];
                        AddAdvice("TOSS_ACE");
                    }
                }
            }
            //Played trump when didn't have to....
            else if (l != choice && choice.isTrump && TakesTrick(choice))
            {
                // Trump played while the trick was not contested is lowered to its lowest equal.
                if (lessonIds.Count == 1)
                    StartLesson("EQUIV");
                choice = LoEquiv(choice, true);
                if (foundEquivalents)
                    AddAdvice("PLAY_NOT_TOP");
            }
            else
            {
                choice = LoEquiv(choice, false, true);
                if (foundEquivalents)
                {
                    if (IsVirtualAce(choice))
                    {
                        AddAdvice("ANY_EQUIVALENT_NO_CARDS");
                    }
                    else
                    {
                        AddAdvice("ANY_EQUIVALENT");
                    }
                }
            }



            if (usedJunk)
            {
                // The junk card's alternates are accepted too.
                junkAlts.ForEach(c => alternateCards.Add(c));
            }

            // The dealer may switch to or from the picked-up card. The making side counts as
            // offense.
            choice = TestForUpCard(choice, whoseTurn == caller || whoseTurn == partner);

            //Remember that this player showed no ace in the lead suit.
            if ((int)players[whoseTurn].GetIQLevel() >= 1 && NextPlayer(whoseTurn) == leader && leadSuit != trumpSuit && sLead[leadSuit] == 1 && hPR < lowTrumpRank - 1)
            {
                // At skill 1+, when the last player to a first lead of a non-trump suit sees the
                // table's top below an ace (hPR under lowTrumpRank - 1) and shows no virtual ace,
                // that seat is recorded as holding no ace in the suit.
                if ((nSuit[leadSuit] == 0 || !IsVirtualAce(high[leadSuit])))
                {
                    players[whoseTurn].aceBuried[leadSuit] = true;
                }
            }

            return choice;
        }

        //Try a higher, non-equivalent trump than the one chosen.
        private Card MaybeTrumpHigher(Card c)
        {
            // Walks from c's position toward trump[1] and takes the first higher trump that is not
            // equal to c. If c is not in the list, IndexOf gives -1 and c comes back unchanged.
            if (c != null)
            {
                int i = trump.IndexOf(c);

                for (; i >= 1; i--)
                {
                    if (!Equivalent(c, trump[i]))
                    {
                        // A bower (rank 11 or 12) is used only once the lead suit has been led
                        // before. trump[1] is skipped when trump[0] is not the high card.
                        if (sLead[leadSuit] > 1 || trump[i].rank <= 10)
                        {
                            if (!(i == 1 && trump[0] != highCard))
                            {
                                AddAdvice("TRUMP_HIGHER");
                                c = trump[i];
                                break;
                            }
                        }
                    }
                }
            }

            return c;
        }


        /*
         * Function for following non-trump suit.
         */
        private Card FollowNonTrump()
        {
            Card choice;
            // All lead-suit cards are equal, so play the top. PLAYHI is noted when the top beats
            // hPR and the low card would not.
            if (Equivalent(high[leadSuit], low[leadSuit], false, true))
            {
                if (high[leadSuit].rank > hPR && low[leadSuit].rank < hPR)
                {
                    AddAdvice("PLAYHI");
                }
                choice = high[leadSuit];
            }
            else
            {
                int oOpponent = (whoseTurn + 2) % 4;
                //Last to play
                if (leader == NextPlayer(whoseTurn))
                {
                    // Last to play: PlayEnough picks a card that wins. When partner is already
                    // winning, PlayLowUnless may keep it low, and if nothing wins the low card is
                    // played.
                    if (IsHighest(oOpponent))
                    {
                        choice = PlayLowUnless(PlayEnough());
                    }
                    else
                    {
                        choice = PlayEnough();
                    }
                    if (choice != null)
                    {
                        AddAdvice("PLAY_ENOUGH");
                    }
                    else
                    {
                        choice = Advise(low[leadSuit], "PLAYLO");
                    }
                }
                //Cannot beat the card on the table
                else if (high[leadSuit].rank < hPR)
                {
                    choice = Advise(low[leadSuit], "PLAYLO");
                }
                //Partner hasn't played yet
                else if (players[oOpponent].played == null)
                {
                    // Partner still to play: the top card is played if it is a virtual ace, if the
                    // low card cannot beat the table anyway, or with three or more cards;
                    // otherwise play low.
                    if (IsVirtualAce(high[leadSuit]))
                    {
                        choice = Advise(high[leadSuit], "PLAYHI");
                    }
                    else if (low[leadSuit].rank < hPR)
                    {
                        choice = Advise(high[leadSuit], "PLAYHI");
                    }
                    else if (nSuit[leadSuit] > 2)
                    {
                        choice = Advise(high[leadSuit], "PLAYHI");
                    }
                    else
                    {
                        choice = Advise(low[leadSuit], "2ND_LOW");
                    }
                }
                //Partner is not winning
                else if (!IsHighest(oOpponent))
                {
                    choice = Advise(high[leadSuit], "PLAYHI");
                }
                //Partner is winning but our high card is not equivalent to theirs
                else if (!Equivalent(high[leadSuit], players[oOpponent].played))
                {
                    choice = Advise(high[leadSuit], "PLAYHI");
                }
                //Partner is winning with an equivalent card
                else
                {
                    choice = PlayLowUnless(high[leadSuit]);
                }
            }

            return choice;
        }

        private Card PlayLowUnless(Card hi)
        {
            // A null card, or one that is neither trump nor of the lead suit, passes straight
            // through.
            if (hi == null || (!hi.isTrump && hi.suit != leadSuit))
            {
                return hi;
            }
            //Both our cards are equivalent to partner's card
            if (Equivalent(hi, players[(whoseTurn + 2) % 4].played, false, true) && Equivalent(low[hi.suit], players[(whoseTurn + 2) % 4].played, false, true))
            {
                //Calling side
                if (whoseTurn % 2 == caller % 2)
                {
                    // The calling side keeps the high card over partner's equal card when trump is
                    // led and we hold only trump or an ace. In a side suit it does so as the
                    // caller with unled trump held, with trump around and an ace, or with no
                    // losers.
                    if (leadSuit == trumpSuit)
                    {
                        if (cardsLeft == trump.Count || nAces >= 1)
                        {
                            return hi;
                        }
                    }
                    else if ((whoseTurn == caller && sLead[trumpSuit] == 0 && trump.Count > 0) ||
                        ((sLead[trumpSuit] > 0 || trump.Count > 0) && (IsVirtualAce(hi) || nAces >= 1)) || losers == 0)
                    {
                        return hi;
                    }
                }
                //The caller plays after us
                else if (NextPlayer(whoseTurn) == caller)
                {
                    // The caller plays next, so the high card is kept. THRU is noted when the low
                    // card would not beat hPR.
                    if (low[hi.suit].rank < hPR)
                    {
                        AddAdvice("THRU");
                    }
                    return hi;
                }
            }
            // Otherwise the low card of the suit is played.
            return Advise(low[hi.suit], "PARTNER_HASIT");

        }

        //Defending against a caller who went alone.
        private Card AloneDefense()
        {
            // Used against a lone caller who has not played yet: no tricks for this seat, no boss,
            // and more than one card under our top trump.
            if (alone && players[caller].played == null && players[whoseTurn].tricks == 0 && trump[0].rank != highRank
                && NumCardsUnder(trump[0]) > 1 && StartLesson("ALONE_DEFENSE"))
            {
                if (IsVirtualAce(players[(whoseTurn + 2) % 4].played))
                {
                    AddAdvice("TRUMP_PART_ACE");
                }
                else
                {
                    AddAdvice("TRUMP_HIGH");
                }
                //Hold off with two unequal trump just under the boss.
                bool holdOffGuard =
                    Equivalent(trump[0], highCard)  //Enough for me to worry on the sandbag case
                    && trump[0] != highCard         //Not to be confused with the boss case
                    && trump.Count == 2             //Only if there are two...
                    && cardsLeft > 2                //And not when the boss is out
                    && !(Equivalent(trump[0], trump[1], false, true))    //Make sure they aren't equal
                    && players[whoseTurn].tricks != 1; //Unless that's our only out....
                // Three unequal trump with more than three cards left, or the hold-off guard,
                // means holding off (null). Otherwise the top trump is returned.
                if ((trump.Count == 3 && cardsLeft > 3 && !Equivalent(trump[0], trump[1], false, true) &&
                        players[whoseTurn].tricks != 1) || holdOffGuard)
                {
                    AddAdvice("NO_UNGUARD");
                }
                else
                {
                    //trump as high as possible
                    GuardedTrumpAdvice();
                    return trump[0];
                }
            }
            // null means no decision, and the caller falls back to its own rules.
            return null;
        }

        protected override void EndTrick()
        {
            base.EndTrick();
            if (cardsLeft >= 0)
            {
                int playerTricks = players[caller].tricks;
                // The trigger is one card left with the caller on three or one tricks, or two
                // cards left with the caller on none.
                if (((cardsLeft == 1) && (playerTricks == 3 || playerTricks == 1)) || ((cardsLeft == 2) && (playerTricks == 0))
                    )
                {
                    EnableEarlyRelease(10);
                }

                int WIN_SCORE = SettingsGet("WinScore", 10);
                // Example with a target of 10: a caller at 9 with three tricks scores at least 1
                // point, which reaches 10.
                if (cardsLeft > 0 && playerTricks == 3 && players[caller].score == WIN_SCORE - 1)
                {
                    EnableEarlyRelease(10);
                }
            }
        }
        //After a hand, publish the results and scoring.
        public override void ScoreHand()
        {
            string ev;
            int s;
            // When the user's partner went alone, seat 0 sat out, so the user's five card images
            // are hidden.
            if (alone && caller == 2)
            {
                vm.Card1Vis = vm.Card2Vis = vm.Card3Vis = vm.Card4Vis = vm.Card5Vis = false;
            }
            EndHand();
            // Making side: three or four tricks score 1, five tricks 2, five tricks alone 4. Three
            // or four tricks alone still score 1 but count in nAloneMade.
            if (players[caller].tricks >= 3)
            {
                players[caller].nMade++;
                // Seats 0 and 2 are our side.
                if (caller % 2 == 0)
                    weWin = true;
                ev = " made it";
                if (alone)
                    ev += " alone";
                if (players[caller].tricks == 5)
                {
                    players[caller].nMadeAll++;
                    if (alone)
                    {
                        players[caller].nAloneMade++;
                        players[caller].nAloneAll++;
                        s = 4;
                    }
                    else
                        s = 2;
                }
                else
                {
                    if (alone)
                        players[caller].nAloneMade++;
                    s = 1;
                }
                // Points go to both partners, so players[0].score and players[1].score are the two
                // side totals.
                players[caller].score += s;
                players[partner].score += s;
                players[caller].totalScore += s;
                players[partner].totalScore += s;
            }
            else
            {
                // Euchre: each opponent of the maker gains 2, and the maker and partner each
                // record a defeat.
                if (caller % 2 != 0)
                    weWin = true;
                ev = " euchred" + ((weWin) ? " them" : " us");
                s = 2;
                players[(caller + 1) % 4].score += 2;
                players[(partner + 1) % 4].score += 2;
                players[(caller + 1) % 4].totalScore += 2;
                players[(partner + 1) % 4].totalScore += 2;
                players[caller].defeats++;
                players[partner].defeats++;
                if (alone)
                    players[caller].nAloneSet++;
                players[caller].nSet++;
            }
            theyWin = !weWin;

            string endHandMessage = ((weWin) ? "We" : "They") + ev + ", scored: " + s;
            ScoreEndGame(endHandMessage);
        }

        public override void ScoreEndGame(string hResult)
        {
            // A null result closes the game: the target drops to the higher side total, so the
            // game ends now. Example: 6 to 4 gives a target of 6.
            int WIN_SCORE = SettingsGet("WinScore", 10);
            if (hResult == null)
            {
                WIN_SCORE = Math.Max(players[0].score, players[1].score);
            }
            //Use the same scoring system as before for game over.
            string r = "";

            if (players[0].score >= WIN_SCORE || players[1].score >= WIN_SCORE)
            {
                for (int hi = 0; hi < players.Count; hi++)
                {
                    // Each seat's game score is capped at the target. For example, 12 with a
                    // target of 10 adds 10.
                    players[hi].totalGameScore += Math.Min(players[hi].score, WIN_SCORE);
                }
                // Equal side totals end as a draw.
                if (players[0].score == players[1].score)
                    r = "Game ended in a draw.";
                else
                {
                    if (players[0].score >= WIN_SCORE)
                    {
                        players[0].wins++;
                        players[2].wins++;

                        // The losing side's euchres are added to its scoredDefeats.
                        players[1].scoredDefeats += players[1].defeats;
                        players[3].scoredDefeats += players[3].defeats;

                        // Rewards are 2 plus the other side's euchres. For example, three euchres
                        // earn 5.
                        r = "You earned <b>" + (2 + players[1].defeats) +
                            "</b> Rewards &#128021;<br/>(2 for winning the game" +
                            ((players[1].defeats > 0) ? "<br/>  +" + players[1].defeats + " for " + players[1].defeats + " euchre" + (players[1].defeats > 1 ? "s" : "") + ")" : ")");
                    }
                    else
                    {
                        players[1].wins++;
                        players[3].wins++;

                        players[0].scoredDefeats += players[0].defeats;
                        players[2].scoredDefeats += players[2].defeats;
                        r = "They took the game" + (players[0].defeats > 0 ? ", and " + (players[0].defeats) + " euchre" + (players[0].defeats == 1 ? "" : "s") :
                            ", but at least you never got euchred.");
                    }
                }
                UpdateScore();
                EndGame();
            }
            else
            {
                UpdateScore();
            }

            if (hResult == null)
            {
                // A closed game reuses the title of the newest history entry.
                hResult = Game.handHistoryList[0].GameLessonTitle;
            }

            // The summary entry goes to the front of the history list.
            Game.handHistoryList.Insert(0, new HandHistory
            {
                GameLessonTitle = hResult,
                Sitch = r,
                SuccessColor = weWin ? "DarkGreen" : "DarkRed",
                DogLessonDisplay = "We:" + players[0].tricks + " tricks",
                AchieveTitle = "",
                Achieve = ""
            });
        }

        //Display the scores.
        public override void UpdateScore()
        {
            vm.ScoreVis = true;
            // Each side's score is followed by a star for every time the other side was euchred.
            vm.We = " " + players[0].score + "\n";
            for (int i = 0; i < players[1].defeats; i++)
            {
                vm.We += "*";
            }
            vm.They = " " + players[1].score + "\n";
            for (int i = 0; i < players[0].defeats; i++)
            {
                vm.They += "*";
            }
        }

        // Handle a card played by the user or another player.
        public override void HandlePlayCard(int who, List<Card> c)
        {
            // Seat 0 goes through the user path and other seats through PlayCard. A null list
            // passes null.
            if (who == 0)
            {
                UserPlayed(c?.ElementAt<Card>(0));
            }
            else
            {
                PlayCard(c?.ElementAt<Card>(0));
            }
        }
        //Handle case when discarding for choice to be known to computer players.
        public override void HandleDiscard(int who, List<Card> c)
        {
            // A discard from another seat is applied, then play starts after the dealer.
            SwapDiscards(c?.ElementAt<Card>(0));
            Lead(NextPlayer(dealer));
        }

        //Skip the partner of a caller going alone.
        protected override int NextPlayer(int p)
        {
            // Skips the lone caller's partner by stepping once more from that seat.
            int n = base.NextPlayer(p);
            if (n == partner && alone)
                n = base.NextPlayer(n);
            return n;
        }


        public override string MakeSubs(string s)
        {
            // Fills the [UPCARD], [UPSUIT], [LEFT] and [NEXTSUIT] placeholders. The up-card ones
            // are filled only once prevUpCard is set.
            s = base.MakeSubs(s);
            if (prevUpCard != null)
            {
                s = s?.Replace("[UPCARD]", "<b><span style='color:#111111'>" + prevUpCard.iStr + "</span></b>" + ToSuitString(prevUpCard.suit, true));
                s = s?.Replace("[UPSUIT]", ToSuitString(prevUpCard.suit, true));
            }
            s = s?.Replace("[LEFT]", "<span style='color:#111111'><b>Jack of </b></span>" + ToSuitString(leftSuit, true));
            s = s?.Replace("[NEXTSUIT]", ToSuitString(originalLeftSuit, true));
            return s;
        }

        public Card SelectPartner()
        {
            return null;
        }

        public void GetDiscards()
        {
        }

    }


}
