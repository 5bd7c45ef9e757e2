/*
 * Draws a horizontal row of star labels from three bindable properties and rebuilds the whole row
 * whenever any of them changes. Each redraw clears every label, so tap handlers from an earlier
 * draw go away with their labels.
 */
using Xamarin.Forms;

namespace SolsaVex.Controls
{
    /// <summary>
    /// A row of stars showing Rating out of MaxStars; unless IsReadonly, tapping a star sets
    /// Rating to its number.
    /// </summary>
    public class CustomRatingBar : ContentView
    {
        /// <summary>
        /// Rating binds two-way by default, so a tap that sets it flows back to the bound source,
        /// and setting it redraws the row through this callback.
        /// </summary>
        public static readonly BindableProperty RatingProperty = BindableProperty.Create(nameof(Rating), typeof(double), typeof(CustomRatingBar), 0d,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CustomRatingBar)b).DrawStars());
        public static readonly BindableProperty MaxStarsProperty = BindableProperty.Create(nameof(MaxStars), typeof(int), typeof(CustomRatingBar), 5,
            propertyChanged: (b, o, n) => ((CustomRatingBar)b).DrawStars());
        public static readonly BindableProperty IsReadonlyProperty = BindableProperty.Create(nameof(IsReadonly), typeof(bool), typeof(CustomRatingBar), false,
            propertyChanged: (b, o, n) => ((CustomRatingBar)b).DrawStars());

        public double Rating
        {
            get => (double)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public int MaxStars
        {
            get => (int)GetValue(MaxStarsProperty);
            set => SetValue(MaxStarsProperty, value);
        }

        public bool IsReadonly
        {
            get => (bool)GetValue(IsReadonlyProperty);
            set => SetValue(IsReadonlyProperty, value);
        }

        private readonly StackLayout m_Stars = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };

        public CustomRatingBar()
        {
            Content = m_Stars;
            DrawStars();
        }

        private void DrawStars()
        {
            m_Stars.Children.Clear();
            // Star numbers run from 1 to MaxStars, so MaxStars 0 or less draws nothing. Example:
            // Rating 2.5 with MaxStars 5 fills stars 1 to 3, since 3 <= 3.0, and leaves stars 4
            // and 5 empty; Rating 2.4 fills only 1 and 2.
            for (int i = 1; i <= MaxStars; i++)
            {
                // A star is full when the rating reaches it, rounded to the nearest whole star.
                var star = new Label { Text = i <= Rating + 0.5 ? "★" : "☆", FontSize = 24, TextColor = Color.Goldenrod };
                if (!IsReadonly)
                {
                    // The loop counter is a single variable shared by all closures, so each
                    // handler needs this copy to set its own star's number.
                    int value = i;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) => Rating = value;
                    star.GestureRecognizers.Add(tap);
                }
                m_Stars.Children.Add(star);
            }
        }
    }
}
