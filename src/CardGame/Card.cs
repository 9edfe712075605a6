namespace CardGame
{
    //The four suits in a row between None and End, so that a Suit can walk them.
    public enum Suit
    {
        None,
        Spades,
        Hearts,
        Clubs,
        Diamonds,
        End
    }

    public class Card
    {
        //id 9..14 is 9, 10, J, Q, K, A; suit, rank, value and isTrump are set per trump suit by the game.
        public int id;
        public Suit displaySuit;
        public Suit suit;
        public int rank;
        public int value;
        public bool isTrump;
        public bool used;
        /// <summary>
        /// -1 means no seat has buried this card.
        /// </summary>
        public int whoBuriedMe = -1;
        public string iStr;
        public string name;
        public Color color;

        public Card(int id, Suit s)
        {
            this.id = id;
            // displaySuit keeps the suit the card was made with; suit starts equal and is the one
            // the game's ranking works on.
            displaySuit = suit = s;
            // rank starts at id until the game ranks the cards for trump.
            rank = id;
            iStr = id switch { 11 => "J", 12 => "Q", 13 => "K", 14 => "A", _ => id.ToString() };
            name = iStr + Game.ToSuitString(s, true);
            color = (s == Suit.Hearts || s == Suit.Diamonds) ? Colors.Red : Colors.Black;
        }
    }
}
