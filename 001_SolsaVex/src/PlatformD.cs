/*
 * Forwards each platform-specific call to the native implementation that Xamarin.Forms'
 * DependencyService resolves, so shared code can reach platform features through one static
 * instance.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolsaVex
{
    public class PlatformD : INativeDependency
    {
        #region Platform Dependent Impl
        /// <summary>
        /// Created during type initialization, so the native implementation is looked up the first
        /// time anything touches this class.
        /// </summary>
        public static PlatformD Instance = new PlatformD();
        /// <summary>
        /// Resolved only once, when the instance is built, so the platform implementation must
        /// already be registered by then; if DependencyService finds none, this stays null and
        /// every forwarding member below throws.
        /// </summary>
        private INativeDependency m_NativeDependency = DependencyService.Get<INativeDependency>();
        #endregion
        public Task<string> CreateDynamicLink(string PageType, string Parameter)
        {
            return m_NativeDependency.CreateDynamicLink(PageType, Parameter);
        }

        public Task<string> CreateReferralLink()
        {
            return m_NativeDependency.CreateReferralLink();
        }

        public bool SetReferral(string ReferrerUid)
        {
            return m_NativeDependency.SetReferral(ReferrerUid);
        }

        public string GetApplicationPath()
        {
            return m_NativeDependency.GetApplicationPath();
        }

        public string GetDynamicLink()
        {
            return m_NativeDependency.GetDynamicLink();
        }

        public string GetServerURL()
        {
            return m_NativeDependency.GetServerURL();
        }

        public bool GetShowBenefitConfig()
        {
            return m_NativeDependency.GetShowBenefitConfig();
        }

        public void ShowTostMessage(string Message)
        {
            m_NativeDependency.ShowTostMessage(Message);
        }

        public Task<int> GetUserPoints()
        {
            return m_NativeDependency.GetUserPoints();
        }

        public Task<string> StartSpeechToText()
        {
            return m_NativeDependency.StartSpeechToText();
        }

        /// <summary>
        /// Both out values are set solely by the native implementation; this wrapper adds no
        /// defaults.
        /// </summary>
        public void GetNotificationPage(out string Page, out string ItemID)
        {
            m_NativeDependency.GetNotificationPage(out Page, out ItemID);
        }

        public string GetExternalFilesDir()
        {
            return m_NativeDependency.GetExternalFilesDir();
        }

        public Task<string> GetMessagingToken()
        {
            return m_NativeDependency.GetMessagingToken();
        }

        /// <summary>
        /// The callback is handed through unchanged, so the native side decides when it runs and
        /// with what argument.
        /// </summary>
        public void SnackBar(string message, int duration, string action, Action<object> callback)
        {
            m_NativeDependency.SnackBar(message, duration, action, callback);
        }

        public string GetIconString(string Cell)
        {
            return m_NativeDependency.GetIconString(Cell);
        }
    }
}
