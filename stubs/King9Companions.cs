// Stand-in for the King9 companions service: the online game server that joins people's phones into one
// game is not rebuilt here. It holds the session's data (which seats the host's computer plays) and records
// what the game sends it (WaitFor, Bid) in order, where a test or the start can read it; other people's
// moves are given to the game's own handlers (HandlePlayerBid, HandleDiscard, HandlePlayCard).
using CardGame;
using Euchre.Server;

namespace Euchre.Server
{
    //The session: a line per seat.
    public class GameData
    {
        public List<PlayerData> Players = new List<PlayerData>();
    }

    public class PlayerData
    {
        //A seat the host's computer plays.
        public bool dogbot;
    }
}

namespace King9CompanionsNS
{
    public class King9Companions
    {
        //The session's data (null: solo play) and this phone's seat in it (0: the host).
        public static GameData myGameData;
        public static int playerNumber;
        public List<string> sent = new List<string>();

        public static bool IsSolo()
        {
            return myGameData == null;
        }

        public static bool IsHost()
        {
            return !IsSolo() && playerNumber == 0;
        }

        public void WaitFor(int seat, string move)
        {
            lock (sent)
                sent.Add("WaitFor " + seat + " " + move);
        }

        public Task Bid(int seat, Card card, bool alone)
        {
            lock (sent)
                sent.Add("Bid " + seat + " " + (card == null ? "pass" : Game.ToSuitString(card.displaySuit, false)) + (alone ? " alone" : ""));
            return Task.CompletedTask;
        }
    }
}
