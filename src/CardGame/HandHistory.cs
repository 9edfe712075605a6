namespace CardGame
{
    //One line of the hand history: a hand's result, or a decision of the user's.
    public class HandHistory
    {
        /// <summary>
        /// The user's card, or null for a bid.
        /// </summary>
        public Card Played { get; set; }
        //1 right, 0 wrong, -1 not yet decided.
        public int Success { get; set; }
        /// <summary>
        /// DarkGreen for right and DarkRed for wrong, set together with Success.
        /// </summary>
        public string SuccessColor { get; set; }
        public string GameLessonTitle { get; set; }
        public string Sitch { get; set; }
        public string DogLessonDisplay { get; set; }
        public string AchieveTitle { get; set; }
        public string Achieve { get; set; }
    }

    //The user's decision, under the lesson it belongs to.
    public class DogTrainingItem : HandHistory
    {
        /// <summary>
        /// The lesson's id, empty when no lesson applied.
        /// </summary>
        public string Id { get; set; }
    }
}
