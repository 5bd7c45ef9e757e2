// Stands in for Plugin.StoreReview: opens the app's store page through Xamarin.Essentials Launcher.
namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();
    }

    public class StoreReviewImplementation
    {
        public void OpenStoreReviewPage(string appId)
        {
            _ = Xamarin.Essentials.Launcher.OpenAsync("market://details?id=" + appId);
        }
    }
}
