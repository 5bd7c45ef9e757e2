/*
 * Drives the learning-places carousel of colleges, institutes and tutors through filtering, detail
 * pages, contact, directions, websites, ratings, sharing and the add forms. Helpers open the
 * carousel on the right page, find a card line, fetch a place as JSON from the test server, and
 * build the expected rating text. The rating tests compare three views of one vote: the page, the
 * device store read through ResultManager.GetRating, and the server's record. Some tests skip the
 * phone commands: one checks the arithmetic of UpdateRatings on bare models, and another pushes a
 * detail page built with chosen contact fields.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.View.Collages;
using SolsaVex.View.Institutes;
using SolsaVex.View.Tutors;
using Xamarin.Forms;
using Xunit;

namespace SolsaVex.Tests
{
    /// <summary>Learning places: colleges, institutes and tutors, pages 1-3 of the carousel.</summary>
    public class PlacesTests : PhoneTest
    {
        /// <summary>
        /// Maps a kind to its carousel index: Collage is 0, Institute is 1 and any other kind is 2.
        /// The index is used both as a swipe count and, plus one, as the page number shown.
        /// </summary>
        static int Page(string kind) => kind == "Collage" ? 0 : kind == "Institute" ? 1 : 2;

        /// <summary>
        /// Starts as guest, opens the carousel and swipes Page(kind) times. For example, Tutor
        /// needs 2 swipes.
        /// </summary>
        string OpenPlaces(string kind)
        {
            Start();
            Run("tap guest");
            Run("tap Learning places");
            for (int i = 0; i < Page(kind); i++)
                Run("swipe");
            return Screen;
        }

        /// <summary>
        /// Returns the first line beginning "- " plus the name, or "" when there is none, so
        /// assertions fail instead of throwing on null.
        /// </summary>
        static string Card(string screen, string name) => screen.Split('\n').FirstOrDefault(l => l.StartsWith("- " + name)) ?? "";

        /// <summary>
        /// Reads /api/{kind}?p2={id} and parses the reply. Each call creates its own HttpClient.
        /// </summary>
        static JsonElement FromServer(string kind, int id) =>
            JsonDocument.Parse(new HttpClient().GetStringAsync($"{Server.Url}/api/{kind}?p2={id}").Result).RootElement;

        [Theory]
        [InlineData("Collage", "2 Pune", "Deccan Institute of Technology", "Riverside Medical College")]
        [InlineData("Institute", "3 Python", "CodeCraft Training Institute", "Lingua Language School")]
        [InlineData("Tutor", "1 meera", "Meera Kapoor", "Anita Deshmukh")]
        public void FindFiltersTheListAndClearShowsAllAgain(string kind, string field, string match, string other)
        {
            // Both places are listed before filtering. The leading number in field picks the entry
            // that "type" fills, and the rest is the filter text.
            OpenPlaces(kind);
            Assert.Contains("- " + match, Screen);
            Assert.Contains("- " + other, Screen);
            Run("tap Filter");
            Run("type " + field);
            Run("tap Apply");
            // Applying the filter keeps the carousel on the same page.
            Assert.Contains($"page {Page(kind) + 1} of 3", Screen);
            Assert.Contains("- " + match, Screen);
            Assert.DoesNotContain("- " + other, Screen);
            Run("tap Clear Filter");
            Assert.Contains("- " + match, Screen);
            Assert.Contains("- " + other, Screen);
        }

        [Theory]
        [InlineData("Collage", "Deccan Institute of Technology", "Shivajinagar, Pune", "+91 20 5550 4100", "https://www.dit.example")]
        [InlineData("Institute", "BrightPath Coaching Centre", "Kothrud, Pune", "+91 20 5550 5100", "https://www.brightpath.example")]
        [InlineData("Tutor", "Anita Deshmukh", "Aundh, Pune", "+91 98 5550 6101", "https://tutors.example/anita-deshmukh")]
        public void DetailsGiveCallDirectionsAndWebsite(string kind, string name, string address, string phone, string url)
        {
            OpenPlaces(kind);
            Run("tap " + name);
            Assert.Contains("Details ===", Screen);
            Assert.Contains(address, Screen);
            Run("tap Contact");
            // A place with both an e-mail and a phone number offers the choice.
            Assert.Contains("choices: [Email] [Call] [Cancel]", Screen);
            Run("answer Call");
            Assert.Contains("call: " + phone, Screen);
            Run("tap Directions");
            // Directions open the map with the name and address in driving mode.
            Assert.Contains($"map: \"{name}\" at {address}", Screen);
            Assert.Contains("(Driving)", Screen);
            Run("tap " + url);
            Assert.Contains($"(web page: {url})", Screen);
        }

        /// <summary>How the detail page shows an average and a count.</summary>
        static string Shown(string kind, double average, int count)
        {
            // Colleges show the average with one decimal. The other kinds fill star i when i <=
            // average + 0.5: an average of 2 gives ★★☆☆☆ and 3.5 gives four filled stars.
            if (kind == "Collage")
                return $"{average:F1}  ({count} ratings)";
            var stars = Enumerable.Range(1, 5).Select(i => i <= average + 0.5 ? "★" : "☆");
            return string.Join("  ", stars) + "\nTotal ratings:  " + count;
        }

        void Rate(int stars)
        {
            // Taps an empty star the given number of times, then Submit.
            Run("tap Rate");
            for (int i = 0; i < stars; i++)
                Run("tap ☆");
            Run("tap Submit");
        }

        // The seed's fourth place of each kind has no ratings and is rated only here.
        [Theory]
        [InlineData("Collage", "Riverside Medical College")]
        [InlineData("Institute", "Aptitude Plus Academy")]
        [InlineData("Tutor", "Suresh Nair")]
        public void RatingAddsAVoteThenReplacesItOnThePageTheDeviceAndTheServer(string kind, string name)
        {
            OpenPlaces(kind);
            Run("tap " + name);
            // The fourth place starts with no average, no count and no rating stored on the
            // device.
            Assert.Contains(Shown(kind, 0, 0), Screen);
            Assert.Equal(0, ResultManager.GetRating(4, kind));

            // A first vote counts, so the average becomes 2 with 1 rating and Submit is no longer
            // offered.
            Rate(2);
            Assert.Contains(Shown(kind, 2, 1), Screen);
            Assert.DoesNotContain("[Submit]", Screen);
            Assert.Equal(2, ResultManager.GetRating(4, kind));
            Assert.Equal(1, FromServer(kind, 4).GetProperty("TotalRatings").GetInt32());

            // A second vote replaces the first: the count stays at 1 and the average becomes 5, on
            // the page, on the device and on the server.
            Rate(5);
            Assert.Contains(Shown(kind, 5, 1), Screen);
            Assert.Equal(5, ResultManager.GetRating(4, kind));
            var place = FromServer(kind, 4);
            Assert.Equal(1, place.GetProperty("TotalRatings").GetInt32());
            Assert.Equal(5, place.GetProperty("AvarageRating").GetDouble());

            // Clear Filter reloads the list. The card joins the star line and the count line with
            // " | ".
            Run("back");
            Run("tap Clear Filter");
            Assert.EndsWith("★  ★  ★  ★  ★ | Total ratings:  1", Card(Screen, name).TrimEnd());
        }

        [Theory]
        [InlineData("Collage", "Garden City College of Science", "college", 3)]
        [InlineData("Institute", "Lingua Language School", "institute", 3)]
        [InlineData("Tutor", "Meera Kapoor", "tutor", 3)]
        public void ShareSendsTheLinkAndTextsToTheShareSheet(string kind, string name, string noun, int id)
        {
            OpenPlaces(kind);
            Run("tap " + name);
            Run("tap Share");
            // The share title uses the lower-case noun, and the text starts with the place's name.
            Assert.Contains($"share sheet: title \"Share {noun}\", subject \"{name} on SolsaVex\", text \"{name} (", Screen);
            Assert.Contains($"link=https%3A%2F%2Fjobhelper.example%2F{kind}%3F{id}&", Screen);
        }

        [Theory]
        [InlineData("Collage", "Add College")]
        [InlineData("Institute", "Add Institute")]
        [InlineData("Tutor", "Add Tutor")]
        public void PlusOpensTheServersAddForm(string kind, string button)
        {
            OpenPlaces(kind);
            Run("tap " + button);
            // Each add button opens the server's /Home/Add{kind} page.
            Assert.Contains($"(web page: {Server.Url}/Home/Add{kind})", Screen);
        }

        [Theory]
        [InlineData("Collage")]
        [InlineData("Institute")]
        [InlineData("Tutor")]
        public void UpdateRatingsCountsAFirstRatingAndReplacesAChangedOne(string kind)
        {
            // dynamic lets the same calls run on three separate model types. The object cast gives
            // the conditional a common type.
            dynamic place = kind == "Collage" ? new Collage() : kind == "Institute" ? new Institute() : (object)new Tutor();
            place.AvarageRating = 4.0;
            place.TotalRatings = 3;
            // An old value of 0 counts as a new vote: (4.0 × 3 + 5) / 4 = 4.25, and the count
            // becomes 4.
            place.UpdateRatings(0, 5);
            Assert.Equal(4.25, (double)place.AvarageRating);
            Assert.Equal(4, (int)place.TotalRatings);
            // Replacing 5 with 3 keeps the count and shifts the sum: (4.25 × 4 − 5 + 3) / 4 = 15 /
            // 4 = 3.75.
            place.UpdateRatings(5, 3);
            Assert.Equal(3.75, (double)place.AvarageRating);
            Assert.Equal(4, (int)place.TotalRatings);
        }

        /// <summary>
        /// Builds a detail page for a made-up place with id 90 and the given contact fields. Any
        /// kind other than Collage or Institute gets a tutor page.
        /// </summary>
        static Page Detail(string kind, string email, string phone)
        {
            switch (kind)
            {
                case "Collage": return new CollageDetail(new Collage { CollageID = 90, Name = "Test place", Email = email, PhoneNumber = phone });
                case "Institute": return new InstituteDetail(new Institute { InstituteID = 90, Name = "Test place", Email = email, PhoneNumber = phone });
                default: return new TutorDetail(new Tutor { TutorID = 90, Name = "Test place", Email = email, PhoneNumber = phone });
            }
        }

        /// <summary>
        /// Null and the empty string both count as missing. Both present gives a choice, one
        /// present acts at once, and none gives a warning naming the kind.
        /// </summary>
        [Theory]
        [InlineData("Collage", "a@place.example", "+91 1", "choices: [Email] [Call] [Cancel]")]
        [InlineData("Collage", "a@place.example", "", "e-mail: to a@place.example")]
        [InlineData("Collage", "", "+91 1", "call: +91 1")]
        [InlineData("Collage", "", null, "No contact details are available for this college.")]
        [InlineData("Institute", "a@place.example", "+91 1", "choices: [Email] [Call] [Cancel]")]
        [InlineData("Institute", "a@place.example", "", "e-mail: to a@place.example")]
        [InlineData("Institute", null, "+91 1", "call: +91 1")]
        [InlineData("Institute", "", "", "No contact details are available for this institute.")]
        [InlineData("Tutor", "a@place.example", "+91 1", "choices: [Email] [Call] [Cancel]")]
        [InlineData("Tutor", "a@place.example", "", "e-mail: to a@place.example")]
        [InlineData("Tutor", "", "+91 1", "call: +91 1")]
        [InlineData("Tutor", null, "", "No contact details are available for this tutor.")]
        public void ContactOffersBothAsksNothingForOneAndWarnsForNone(string kind, string email, string phone, string expected)
        {
            // The carousel is opened first so the flyout main page exists, and then the built page
            // is pushed onto its Detail navigation outside the command loop.
            OpenPlaces(kind);
            ((FlyoutPage)Phone.App.MainPage).Detail.Navigation.PushAsync(Detail(kind, email, phone));
            // "show" prints the screen again after the push.
            Run("show");
            Run("tap Contact");
            Assert.Contains(expected, Screen);
            // Only the direct e-mail and call actions happen without a dialog block. The choice
            // and the warning both print one.
            Assert.Equal(expected.StartsWith("e-mail") || expected.StartsWith("call"), !Screen.Contains("--- dialog ---"));
        }

        [Theory]
        [InlineData("Collage", "Coastal College of Commerce and Arts", "8 ratings")]
        [InlineData("Institute", "CodeCraft Training Institute", "Total ratings:  5")]
        [InlineData("Tutor", "Rahul Iyer", "Total ratings:  4")]
        public void SubmittingNoStarsIsRefusedAndNothingIsRecorded(string kind, string name, string count)
        {
            OpenPlaces(kind);
            Run("tap " + name);
            // The raw JSON is captured first so the server record can be compared byte for byte
            // afterwards.
            string before = FromServer(kind, 2).GetRawText();
            Run("tap Rate");
            // Submit is pressed without any star tapped.
            Run("tap Submit");
            Assert.Contains("Ratings\nPlease select valid ratings", Screen);
            Run("answer OK");
            // After the alert, the page still offers Submit and shows the old count.
            Assert.Contains("[Submit]", Screen);
            Assert.Contains(count, Screen);
            // Neither the device nor the server records anything.
            Assert.Equal(0, ResultManager.GetRating(2, kind));
            Assert.Equal(before, FromServer(kind, 2).GetRawText());
        }
    }
}
