namespace CardsMaui.Game.GameTypes
{
    //A seat's skill: which lessons (strategies) it knows.
    public enum IQLevel
    {
        /// <summary>
        /// The order is the number StartLesson compares a lesson's Level with, from Beginner 0 to
        /// Expert 3.
        /// </summary>
        Beginner,
        Intermediate,
        Advanced,
        Expert
    }
}
