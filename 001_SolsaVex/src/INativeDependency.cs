/*
 * Declares the platform services that shared code calls without knowing the platform: short user
 * messages, storage paths, dynamic and referral links, server and config values, user points,
 * speech input, notification routing, messaging tokens and icon strings. A parameterless
 * HandleOption delegate is also declared in the ViewModel namespace.
 */
using System;
using System.Threading.Tasks;

namespace SolsaVex
{
    public interface INativeDependency
    {
        void SnackBar(string message, int duration, string action, Action<object> callback);

        string GetApplicationPath();

        string GetExternalFilesDir();

        Task<string> CreateDynamicLink(string PageType,string Parameter);

        Task<string> CreateReferralLink();

        bool SetReferral(string ReferrerUid);

        string GetDynamicLink();

        string GetServerURL();

        bool GetShowBenefitConfig();

        void ShowTostMessage(string Message);

        Task<int> GetUserPoints();

        Task<string> StartSpeechToText();

        void GetNotificationPage(out string Page, out string ItemID);

        Task<string> GetMessagingToken();

        string GetIconString(string Cell);
    }
}

namespace SolsaVex.ViewModel
{
    public delegate void HandleOption();
}
