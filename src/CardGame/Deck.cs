namespace CardGame
{
    public class Deck
    {
        public List<Card> cards = new List<Card>();

        //A new deck holds ids low..high of every suit, shuffled.
        public Deck(int low, int high)
        {
            // NextSuit(End) is Spades and NextSuit(Diamonds) is End, so this walks the four suits
            // once: with low 9 and high 14, that is 6 × 4 = 24 cards.
            for (Suit s = Game.NextSuit(Suit.End); s != Suit.End; s = Game.NextSuit(s))
            {
                for (int id = low; id <= high; id++)
                    cards.Add(new Card(id, s));
            }
            Shuffle();
        }

        public void Shuffle()
        {
            for (int i = cards.Count - 1; i > 0; i--)
            {
                // j runs 0..i inclusive, so a card may stay in place and every order is equally
                // likely.
                int j = Random.Shared.Next(i + 1);
                (cards[i], cards[j]) = (cards[j], cards[i]);
            }
        }

        //Sort one hand for display: trump first, then by suit, high to low.
        public void SortCards(int start, int count)
        {
            // Trump sorts first, suits follow in enum order, and the higher rank comes first
            // within a suit; only cards start..start+count-1 move.
            cards.Sort(start, count, Comparer<Card>.Create((a, b) =>
                a.isTrump != b.isTrump ? (a.isTrump ? -1 : 1) : a.suit != b.suit ? a.suit - b.suit : b.rank - a.rank));
        }
    }
}
