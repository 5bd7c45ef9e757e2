/*
 * Routes a notification to a page by its page name. A class task is fetched by id before its
 * detail page is pushed. The parent page gets the raw item id. Unknown page names do nothing.
 */
using SolsaVex.AppLogic;
using SolsaVex.View.UX;
using SolsaVex.View.VirtualClassRoom;
using Xamarin.Forms;

namespace SolsaVex.Services
{
    /// <summary>
    /// Opens the page that a notification names, with its item id.
    /// </summary>
    public class NotificationManager
    {
        private readonly INavigation m_Navigation;

        public NotificationManager(INavigation navigation)
        {
            m_Navigation = navigation;
        }

        public async void NotificationHandler(string page, string itemId)
        {
            switch (page)
            {
                case "ClassTask":
                    // The item id must be a whole number here, since int.Parse throws on any other
                    // text.
                    var classTask = await WebManager.GetClassTaskNotificationAsync(int.Parse(itemId));
                    await m_Navigation.PushAsync(new ClassTaskDetail(classTask) { Title = CBResource.ClassTaskDetailsPage });
                    break;
                case "AddParent":
                    await m_Navigation.PushAsync(new AddParent(itemId));
                    break;
            }
        }
    }
}
