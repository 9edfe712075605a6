using System.Net;
using System.Text.RegularExpressions;
using CardGame;
using CardGame.MAUI;
using CardGame.ViewModels;
using EuchreViewModels;
using Microsoft.Maui.Controls.Shapes;

namespace EuchreGame
{
    //The start: the phone host's part, in a console. It joins the game to its view models as the app does,
    //prints what the view model shows, and turns typed commands into the app's taps.
    static class Program
    {
        private static readonly EuchreMainViewModel vm = new EuchreMainViewModel();
        private static readonly EuchreSettingsViewModel settings = new EuchreSettingsViewModel();
        /// <summary>
        /// The game writes into vm as it plays, and Show reads only vm, so both must share this
        /// instance.
        /// </summary>
        private static readonly EuGame game = new EuGame { vm = vm };
        /// <summary>
        /// The order matches the game's seat numbers, 0 to 3, and these strings are the prefixes of
        /// the view model property names that Show reads.
        /// </summary>
        private static readonly string[] seats = { "South", "West", "North", "East" };

        private const string Help = "Commands: pass | order [alone] | name <spades|hearts|clubs|diamonds> [alone] | discard <1-5> | play <1-5>\n" +
            "          next (next hand) | end (end the game now) | settings [<name> <value>] | opponents | quit";
        private const string PageHelp = "Commands: tap <West|Partner|East> | swipe <left|right> | aggression <1-3> | skill <1-3>\n" +
            "          unpredictable <on|off> | random <on|off> | back";

        /// <summary>
        /// Do returns null when a command was carried out, so the table is redrawn only after a
        /// real move. A refused command prints its reason and leaves the screen as it was.
        /// </summary>
        static void Main()
        {
            game.Deal();
            Show();
            string[] w;
            // The loop ends on "quit" or at the end of input, where Read returns null.
            while ((w = Read("> ")) != null && w[0] != "quit")
            {
                string refused = Do(w);
                if (refused != null)
                    Console.WriteLine(refused);
                else
                    Show();
            }
        }

        //A typed line, split into words; null at the end of the input.
        private static string[] Read(string prompt)
        {
            Console.Write(prompt);
            string line = Console.ReadLine();
            if (line == null)
                return null;
            // Lowercasing here means command words, suit names and "left" or "on" match in any
            // case. Setting values also arrive lowercased, which "true" and "false" still parse
            // from.
            string[] w = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line becomes one empty word, so w[0] always exists. Do answers it with Help,
            // and the opponents loop only reprints.
            return w.Length == 0 ? new[] { "" } : w;
        }

        //A command as the app's tap; a button that the view model hides, or a move out of turn, is refused.
        private static string Do(string[] w)
        {
            // "alone" counts in any position, so "order alone" and "name hearts alone" both set
            // it.
            bool alone = w.Contains("alone");
            // n is the card number, 1 to cardsPP, taken from the second word. It is 0 when that
            // word is missing, not a number, or out of range. With five cards, "play 3" gives 3
            // and "play 7" gives 0, which falls through to Help.
            int n = w.Length > 1 && int.TryParse(w[1], out int i) && i >= 1 && i <= game.cardsPP ? i : 0;
            switch (w[0])
            {
                case "pass":
                    // These checks use the same visibility flags that Show lists as buttons, so a
                    // command is accepted exactly when the app would show its button.
                    if (!vm.BidVis)
                        return "No bid is asked of you now.";
                    game.HandlePlayerBid(0, null, false);
                    return null;
                case "order":
                    if (!vm.Bid1Vis || !vm.PlayVis)
                        return "You may not order up now.";
                    // Ordering up bids the card at deck slot 20, the up card.
                    game.HandlePlayerBid(0, game.d.cards[20], alone);
                    return null;
                case "name":
                    if (!vm.Bid2Vis || !vm.PlayVis)
                        return "You may not name trump now.";
                    // Enum.TryParse with ignoreCase accepts "spades" as well as a number. None and
                    // End are rejected because they are Suit values, not suits to name.
                    if (w.Length < 2 || !Enum.TryParse(w[1], true, out Suit s) || s == Suit.None || s == Suit.End)
                        return Help;
                    // The bid passes a card rather than a suit, so this takes the first card in
                    // the deck whose displaySuit is the suit named.
                    game.HandlePlayerBid(0, game.d.cards.First(c => c.displaySuit == s), alone);
                    return null;
                case "discard":
                    if (!game.enableUser || !game.discarding)
                        return "You have no card to discard now.";
                    if (n == 0)
                        return Help;
                    // Wait blocks until the async discard has finished, so the Show that follows
                    // sees the hand after the discard.
                    game.UserDiscarded(n - 1).Wait();
                    return null;
                case "play":
                    if (n == 0)
                        return Help;
                    // A played card's slot is hidden by the view model, so "play" with that number
                    // is refused rather than sent to the game.
                    if (!vm.Get<bool>("Card" + n + "Vis"))
                        return "You hold no card " + n + ".";
                    // Card n of the user's hand is deck slot n-1; slots 0 to 4 hold seat 0's
                    // cards.
                    game.HandlePlayCard(0, new List<Card> { game.d.cards[n - 1] });
                    return null;
                case "next":
                    // A new deal is allowed only after every card of the hand has been played.
                    if (game.cardsLeft > 0)
                        return "The hand is still on.";
                    game.d.Shuffle();
                    game.Deal();
                    return null;
                case "end":
                    // Scoring the game's end needs at least one hand in the history list.
                    if (Game.handHistoryList.Count == 0)
                        return "There is nothing to end yet.";
                    game.ScoreEndGame(null);
                    return null;
                case "settings":
                    return Settings(w);
                case "opponents":
                    Opponents();
                    return null;
                default:
                    return Help;
            }
        }

        //Show the settings, or change one through the view model.
        private static string Settings(string[] w)
        {
            // The setting names and types come from SettingsViewModel's public properties, so a
            // new property shows up here with no change to this code.
            var props = typeof(SettingsViewModel).GetProperties();
            // Exactly three words sets a value; any other count just lists the settings.
            if (w.Length == 3)
            {
                var p = props.FirstOrDefault(p => p.Name.Equals(w[1], StringComparison.OrdinalIgnoreCase));
                if (p == null)
                    return "Settings: " + string.Join(", ", props.Select(p => p.Name));
                try
                {
                    // The typed word is converted to the property's own type. Only format and
                    // overflow failures are answered with a hint below.
                    p.SetValue(settings, Convert.ChangeType(w[2], p.PropertyType));
                }
                catch (Exception e) when (e is FormatException || e is OverflowException)
                {
                    return p.Name + " takes a " + (p.PropertyType == typeof(bool) ? "true or false" : "number") + ".";
                }
            }
            // This runs after a successful change too, so the new value is printed in the list.
            return string.Join("\n", props.Select(p => p.Name + ": " + p.GetValue(settings)));
        }

        //What the table shows.
        private static void Show()
        {
            Console.WriteLine();
            for (int i = 0; i < seats.Length; i++)
            {
                string s = seats[i];
                // The dealer marker comes from the view model's "<Seat>DealVis" flag, so it
                // follows the game's dealer.
                string line = game.players[i].name.PadRight(8) + (vm.Get<bool>(s + "DealVis") ? "(dealer) " : "");
                // South's message is printed later as "You:", so it is left off the seat line.
                if (i > 0)
                    line += Text(vm.Get<string>(s));
                if (vm.Get<bool>(s + "cardVis"))
                    line += "  table: " + vm.Get<string>(s + "card");
                // "<Seat>LastVis" is an int here, and any value above 0 counts as shown.
                if (vm.Get<int>(s + "LastVis") > 0)
                    line += "  last: " + vm.Get<string>(s + "Last") + " " + vm.Get<string>(s + "LastText");
                if (!string.IsNullOrEmpty(vm.Get<string>(s + "Tricks")))
                    line += "  tricks: " + vm.Get<string>(s + "Tricks");
                Console.WriteLine(line);
            }
            // Card slots run 1 to cardsPP. Only slots still visible are listed, each with the
            // number that "play" and "discard" take.
            var hand = Enumerable.Range(1, game.cardsPP).Where(n => vm.Get<bool>("Card" + n + "Vis")).Select(n => n + ":" + vm.Get<string>("Card" + n));
            Console.WriteLine("Your hand: " + string.Join("  ", hand));
            Console.WriteLine("You: " + Text(vm.South));
            // These pairs repeat the conditions that Do checks for pass, order and name.
            var buttons = new[] { (vm.BidVis, "pass"), (vm.Bid1Vis && vm.PlayVis, "order"), (vm.Bid2Vis && vm.PlayVis, "name <suit>") };
            if (buttons.Any(b => b.Item1))
                Console.WriteLine("Buttons: " + string.Join(", ", buttons.Where(b => b.Item1).Select(b => b.Item2)));
            if (vm.ScoreVis)
                Console.WriteLine("We: " + Text(vm.We) + "   They: " + Text(vm.They));
            if (!string.IsNullOrEmpty(vm.DogTitle))
                Console.WriteLine("Lesson: " + vm.DogTitle + " (" + vm.DogProgress + ")");
            if (!string.IsNullOrEmpty(vm.Spoiler))
                Console.WriteLine("Suggested: " + Text(vm.Spoiler));
            if (!string.IsNullOrEmpty(vm.Suggest))
                Console.WriteLine("Trainer: " + Text(vm.Suggest));
            if (!string.IsNullOrEmpty(vm.SouthImg))
                Console.WriteLine("Trainer: missed (" + vm.SouthImg + ")");
            // The result shown is the first history entry that is not a DogTrainingItem.
            HandHistory result = Game.handHistoryList.FirstOrDefault(h => h is not DogTrainingItem);
            if (result != null)
                Console.WriteLine("Last hand: " + Text(result.GameLessonTitle) + " " + Text(result.Sitch));
        }

        //HTML as plain text.
        private static string Text(string html)
        {
            // Line breaks become spaces before tags are stripped, so "<b>We</b><br/>3" gives "We
            // 3". Entities are decoded after stripping, so an encoded "&lt;" survives as "<" and
            // is not taken for a tag.
            string t = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html ?? "", "<br/>|\n", " "), "<[^>]*>", ""));
            // Runs of spaces left by removed tags are collapsed to one, and the ends are trimmed.
            return Regex.Replace(t, " +", " ").Trim();
        }

        //The Opponents page as text; its commands tap, swipe, move a slider or flip a switch on the page's own controls.
        private static void Opponents()
        {
            // A real page is built over this game, so its own handlers and bindings do the work;
            // the loop below only fires its controls.
            var page = new PersonalityPage(game);
            var all = page.GetVisualTreeDescendants().ToList();
            // Seat entries are found as the StackLayouts that carry a gesture recognizer.
            var seatViews = all.OfType<StackLayout>().Where(v => v.GestureRecognizers.Count > 0).ToList();
            var swiped = all.OfType<View>().First(v => v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any());
            // The sliders and switches are addressed by position: slider 0 is aggression and
            // slider 1 is skill, switch 0 is "unpredictable" and switch 1 is "random".
            var sliders = all.OfType<Slider>().ToList();
            var switches = all.OfType<Switch>().ToList();
            var flavor = all.OfType<Label>().First(l => l.TextType == TextType.Html);
            // Starting with an empty word makes the first pass skip the switch and just print the
            // page.
            string[] w = { "" };
            while (w[0] != "back")
            {
                switch (w[0])
                {
                    case "":
                        break;
                    case "tap":
                        // A seat matches when it is visible and its first child's label text,
                        // lowercased, equals the second word.
                        var seat = seatViews.FirstOrDefault(v => v.IsVisible && w.Length > 1 && ((Label)v.Children[0]).Text.ToLowerInvariant() == w[1]);
                        if (seat == null)
                            Console.WriteLine(PageHelp);
                        else
                            seat.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(seat);
                        break;
                    case "swipe":
                        foreach (var g in swiped.GestureRecognizers.OfType<SwipeGestureRecognizer>())
                            g.SendSwiped(swiped, w.Length > 1 && w[1] == "left" ? SwipeDirection.Left : SwipeDirection.Right);
                        break;
                    case "aggression":
                    case "skill":
                        // A value that does not parse leaves the slider unchanged.
                        if (w.Length > 1 && double.TryParse(w[1], out double v))
                            sliders[w[0] == "skill" ? 1 : 0].Value = v;
                        break;
                    case "unpredictable":
                    case "random":
                        // Any word but "on", or none, turns the switch off.
                        switches[w[0] == "random" ? 1 : 0].IsToggled = w.Length > 1 && w[1] == "on";
                        break;
                    default:
                        Console.WriteLine(PageHelp);
                        break;
                }
                Console.WriteLine();
                foreach (var v in seatViews.Where(v => v.IsVisible))
                    Console.WriteLine(((Label)v.Children[0]).Text + (((BoxView)v.Children[1]).Color == Colors.White ? "" : "   <- selected"));
                Console.WriteLine(Text(flavor.Text));
                Console.WriteLine("Aggression: " + sliders[0].Value + " (1 Conservative .. 3 Assertive)   unpredictable: " + (switches[0].IsToggled ? "on" : "off"));
                Console.WriteLine("Skill: " + sliders[1].Value + " (1 Beginner .. 3 Advanced)   random: " + (switches[1].IsToggled ? "on" : "off"));
                // At the end of input the page is left at once.
                if ((w = Read("opponents> ")) == null)
                    return;
            }
        }
    }
}
