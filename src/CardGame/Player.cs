using CardsMaui.Game.GameTypes;
using Microsoft.Maui.Storage;

namespace CardGame
{
    public class Player
    {
        public int seat;
        public string name;
        public Card played;
        public Card tossed;
        public int tricks;
        public bool outtaTrump;
        public string response = "";
        //Team figures: both partners carry them.
        public int score, totalScore, totalGameScore, defeats, scoredDefeats, wins;
        public int nMade, nMadeAll, nSet, nAloneMade, nAloneAll, nAloneSet;
        public Dictionary<Suit, bool> aceBuried = new Dictionary<Suit, bool>();
        //Aggression 1 conservative .. 3 assertive and skill 1 beginner .. 4, as the opponents page keeps them;
        //0 is random, rolled each hand into handAgg / handIQ.
        public int agg, iq, handAgg, handIQ;

        public Player(int seat, int iq, string name)
        {
            this.seat = seat;
            this.name = name;
            agg = Preferences.Get("Agg" + seat, 2);
            this.iq = Preferences.Get("IQ" + seat, iq + 1);
        }

        //Added to the bid minimums: 0 assertive .. 2 conservative.
        public int GetAggAdjust()
        {
            return 3 - (agg == 0 ? handAgg : agg);
        }

        public IQLevel GetIQLevel()
        {
            return (IQLevel)((iq == 0 ? handIQ : iq) - 1);
        }
    }
}
