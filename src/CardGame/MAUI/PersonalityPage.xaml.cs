/*
 * Builds the opponents page in code, binding seat names and suspicion-level labels.
 */
using CardsMaui.Game.GameTypes;
using CardsMaui.Maui;
using Euchre.Server;
using Microsoft.Maui.Controls.Shapes;
using System;

namespace CardGame.MAUI;

public partial class PersonalityPage : ContentPage
{
    private void InitializeComponent()
    {
        var fieldGreen = Color.FromRgb(120, 137, 110);

        Resources = new ResourceDictionary
        {
            { "intToRandTgl", new IntToRandTglConverter() },
            { "suspicion", new SuspicionConverter() }
        };
        Title = "Opponents";
        var suspicion = (IValueConverter)Resources["suspicion"];

        Label StyledLabel(string styleKey)
        {
            var label = new Label();
            label.SetDynamicResource(VisualElement.StyleProperty, styleKey);
            return label;
        }

        TapGestureRecognizer Tap(EventHandler<TappedEventArgs> handler)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += handler;
            return tap;
        }

        BoxView SeatLine() => new BoxView
        {
            MinimumHeightRequest = 2,
            HeightRequest = 2,
            Color = Colors.White,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };

        StackLayout Seat(int column, string namePath, EventHandler<TappedEventArgs> tapped, BoxView line)
        {
            var seat = new StackLayout { Margin = new Thickness(2), Spacing = 2 };
            Grid.SetColumn(seat, column);
            seat.GestureRecognizers.Add(Tap(tapped));

            var name = StyledLabel("LabelStyleM");
            name.TextColor = Colors.White;
            name.HorizontalOptions = LayoutOptions.Center;
            name.SetBinding(Label.TextProperty, namePath);
            name.GestureRecognizers.Add(Tap(tapped));

            seat.Children.Add(name);
            seat.Children.Add(line);
            return seat;
        }

        Label Legend(int row, string text, Color background, Color textColor)
        {
            var label = StyledLabel("LabelStyleMS");
            Grid.SetRow(label, row);
            label.Opacity = 0.4;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.BackgroundColor = background;
            label.TextColor = textColor;
            label.Text = text;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            return label;
        }

        Label Level(int row, string parameter, string? stringFormat)
        {
            var label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Colors.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, new Binding("Suspicion", converter: suspicion, converterParameter: parameter, stringFormat: stringFormat));
            return label;
        }

        // page root
        var root = new Grid { RowSpacing = 0 };
        root.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        root.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        var main = new Grid { BackgroundColor = fieldGreen, RowSpacing = 0 };
        Grid.SetRow(main, 0);
        main.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        main.RowDefinitions.Add(new RowDefinition(new GridLength(2, GridUnitType.Star)));
        main.RowDefinitions.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));

        var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
        swipeRight.Swiped += OnSwiped;
        main.GestureRecognizers.Add(swipeRight);
        var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
        swipeLeft.Swiped += OnSwiped;
        main.GestureRecognizers.Add(swipeLeft);

        // opponent seats
        var seats = new Grid { RowSpacing = 0 };
        Grid.SetRow(seats, 0);
        FourthColumn = new ColumnDefinition(GridLength.Star);
        seats.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        seats.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        seats.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        seats.ColumnDefinitions.Add(FourthColumn);

        WestLine = SeatLine();
        NorthLine = SeatLine();
        EastLine = SeatLine();
        FourthLine = SeatLine();

        seats.Children.Add(Seat(0, "Name1", West_Tapped, WestLine));
        seats.Children.Add(Seat(1, "Name2", Second_Tapped, NorthLine));
        seats.Children.Add(Seat(2, "Name3", Third_Tapped, EastLine));
        var fourthSeat = Seat(3, "Name4", Fourth_Tapped, FourthLine);
        fourthSeat.SetBinding(VisualElement.IsVisibleProperty, "Is4");
        seats.Children.Add(fourthSeat);
        main.Children.Add(seats);

        // suspicion legend and picture
        var body = new Grid { ColumnSpacing = 0 };
        Grid.SetRow(body, 1);
        body.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        body.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        var detector = new Grid { BackgroundColor = fieldGreen, RowSpacing = 1 };
        detector.SetBinding(VisualElement.IsVisibleProperty, "Sheeps");
        detector.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        detector.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        foreach (var stars in new double[] { 2, 2, 2, 2, 1, 2, 1, 2, 2, 1 })
            detector.RowDefinitions.Add(new RowDefinition(new GridLength(stars, GridUnitType.Star)));

        var header = StyledLabel("LabelStyleMS");
        header.FontAttributes = FontAttributes.Bold;
        header.Text = "Partner\nDetector";
        header.VerticalTextAlignment = TextAlignment.Center;
        header.HorizontalOptions = LayoutOptions.Center;
        detector.Children.Add(header);

        detector.Children.Add(Legend(1, "Picker's\nTeam", Colors.Red, Colors.White));
        detector.Children.Add(Legend(2, "Almost\nCertain", Colors.Orange, Colors.Black));
        detector.Children.Add(Legend(3, "Very\nSuspicious", Colors.Yellow, Colors.Black));
        detector.Children.Add(Legend(4, "⬆\uFE0F", Color.FromRgb(170, 255, 0), Colors.White));
        detector.Children.Add(Legend(5, "Neutral/\nUnknown", Colors.Green, Colors.White));
        detector.Children.Add(Legend(6, "⬇\uFE0F", Color.FromRgb(16, 80, 16), Colors.White));
        detector.Children.Add(Legend(7, "Probably\nDefense", Color.FromRgb(0, 48, 112), Colors.White));
        detector.Children.Add(Legend(8, "Likely\nDefense", Colors.Black, Colors.White));

        var defense = StyledLabel("LabelStyleMS");
        Grid.SetRow(defense, 9);
        defense.TextColor = Colors.White;
        defense.VerticalTextAlignment = TextAlignment.Center;
        defense.Text = "Defense";
        defense.HorizontalOptions = LayoutOptions.Center;
        detector.Children.Add(defense);

        var levels = new (int Row, string Parameter, string? Format)[]
        {
            (1, "10", " {0}"),
            (2, "9", " {0}"),
            (3, "7", " {0}"),
            (4, "6", null),
            (5, "5", " {0}"),
            (6, "4", null),
            (7, "3", " {0}"),
            (8, "1", " {0}")
        };
        foreach (var level in levels)
        {
            var label = Level(level.Row, level.Parameter, level.Format);
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            detector.Children.Add(label);
        }

        var lastLevel = Level(9, "0", null);
        lastLevel.HorizontalOptions = LayoutOptions.Center;
        detector.Children.Add(lastLevel);
        body.Children.Add(detector);

        var field = new Image { Source = ImageSource.FromFile("grassfieldshort.jpg") };
        Grid.SetColumn(field, 1);
        body.Children.Add(field);

        DogImg = new Image();
        Grid.SetColumn(DogImg, 1);
        body.Children.Add(DogImg);
        main.Children.Add(body);

        // personality settings
        var settings = new StackLayout { Padding = new Thickness(1), Spacing = 0 };
        Grid.SetRow(settings, 2);

        Flavor = StyledLabel("LabelStyleM");
        Flavor.TextType = TextType.Html;
        Flavor.TextColor = Colors.Yellow;
        Flavor.HorizontalOptions = LayoutOptions.Center;
        settings.Children.Add(Flavor);

        var riskHeader = new StackLayout { Padding = new Thickness(1), BackgroundColor = Colors.Beige, HorizontalOptions = LayoutOptions.FillAndExpand };
        var riskTitle = StyledLabel("LabelStyleM");
        riskTitle.TextColor = Colors.Goldenrod;
        riskTitle.Text = "Risk Tolerance / Aggression";
        riskTitle.HorizontalOptions = LayoutOptions.Start;
        riskHeader.Children.Add(riskTitle);
        settings.Children.Add(riskHeader);

        var riskGrid = new Grid();
        riskGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(3, GridUnitType.Star)));
        riskGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(3, GridUnitType.Star)));
        riskGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(3, GridUnitType.Star)));

        var conservative = StyledLabel("LabelStyleMS");
        conservative.VerticalOptions = LayoutOptions.Center;
        conservative.Text = "Conservative";
        conservative.HorizontalOptions = LayoutOptions.End;
        Grid.SetColumn(conservative, 0);
        riskGrid.Children.Add(conservative);

        agg = new Slider();
        Grid.SetColumn(agg, 1);
        agg.ValueChanged += Agg_ValueChanged;
        agg.HorizontalOptions = LayoutOptions.FillAndExpand;
        agg.Maximum = 3;
        agg.Minimum = 1;
        agg.MaximumTrackColor = Colors.Green;
        agg.MinimumTrackColor = Colors.DarkRed;
        riskGrid.Children.Add(agg);

        var assertive = StyledLabel("LabelStyleMS");
        assertive.VerticalOptions = LayoutOptions.Center;
        assertive.Text = "Assertive";
        assertive.HorizontalOptions = LayoutOptions.Start;
        Grid.SetColumn(assertive, 2);
        riskGrid.Children.Add(assertive);
        settings.Children.Add(riskGrid);

        var randomRiskRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };
        var randomRiskLabel = StyledLabel("LabelStyleM");
        randomRiskLabel.VerticalOptions = LayoutOptions.Center;
        randomRiskLabel.Text = "Unpredictable Behavior:";
        randomRiskRow.Children.Add(randomRiskLabel);
        randRisk = new Switch { IsToggled = false };
        randRisk.Toggled += RandRisk_Toggled;
        randomRiskRow.Children.Add(randRisk);
        settings.Children.Add(randomRiskRow);

        var iqHeader = new StackLayout { Padding = new Thickness(1), BackgroundColor = Colors.Beige, HorizontalOptions = LayoutOptions.FillAndExpand };
        var iqTitle = StyledLabel("LabelStyleM");
        iqTitle.TextColor = Colors.Goldenrod;
        iqTitle.Text = "Intelligence / Maturity";
        iqTitle.HorizontalOptions = LayoutOptions.Start;
        iqHeader.Children.Add(iqTitle);
        settings.Children.Add(iqHeader);

        var iqGrid = new Grid();
        iqGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(3, GridUnitType.Star)));
        iqGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(3, GridUnitType.Star)));
        iqGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(3, GridUnitType.Star)));

        var beginner = StyledLabel("LabelStyleM");
        beginner.VerticalOptions = LayoutOptions.Center;
        beginner.Text = "Beginner";
        beginner.HorizontalOptions = LayoutOptions.End;
        Grid.SetColumn(beginner, 0);
        iqGrid.Children.Add(beginner);

        iq = new Slider();
        Grid.SetColumn(iq, 1);
        iq.ValueChanged += Iq_ValueChanged;
        iq.HorizontalOptions = LayoutOptions.FillAndExpand;
        iq.Maximum = 3;
        iq.Minimum = 1;
        iq.MaximumTrackColor = Colors.Green;
        iq.MinimumTrackColor = Colors.DarkRed;
        iqGrid.Children.Add(iq);

        var advanced = StyledLabel("LabelStyleM");
        advanced.VerticalOptions = LayoutOptions.Center;
        advanced.Text = "Advanced";
        advanced.HorizontalOptions = LayoutOptions.Start;
        Grid.SetColumn(advanced, 2);
        iqGrid.Children.Add(advanced);
        settings.Children.Add(iqGrid);

        var randomIqRow = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand };
        var randomIqLabel = StyledLabel("LabelStyleM");
        randomIqLabel.VerticalOptions = LayoutOptions.Center;
        randomIqLabel.Text = "Random Skill Level:";
        randomIqRow.Children.Add(randomIqLabel);
        randIQ = new Switch { IsToggled = false };
        randIQ.Toggled += RandIQ_Toggled;
        randomIqRow.Children.Add(randIQ);
        settings.Children.Add(randomIqRow);

        main.Children.Add(settings);
        root.Children.Add(main);
        Content = root;
    }
}
