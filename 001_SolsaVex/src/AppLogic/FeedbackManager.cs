/*
 * Decides when to ask the user for feedback, using persisted settings: logins are counted up to
 * five, and the prompt is due only at exactly that count once the next-allowed date has passed.
 */
using System;

namespace SolsaVex.AppLogic
{
    public class FeedbackManager
    {
        private const int MaxLoginsBeforeFeedback = 5;
        private const int MaxMonthsBeforeFeedback = 2;

        public static bool IsFeedBackNeeded()
        {
            if (!SettingsManager.AskForFeedBack)
            {
                return false;
            }

            if (MaxLoginsBeforeFeedback != SettingsManager.LoginCount)
            {
                return false;
            }

            if (DateTime.Now < SettingsManager.NextFeebackDate)
            {
                return false;
            }

            return true;
        }

        public static void NotifyLogin()
        {
            // A count that reaches five stays there until FeedbackCancled resets it to zero.
            if (MaxLoginsBeforeFeedback != SettingsManager.LoginCount)
            {
                SettingsManager.LoginCount++;
            }
        }

        public static void NotifySubmitFeedBack()
        {
            // The login count is left at five, so the prompt is due again on the first check after
            // this date.
            SettingsManager.NextFeebackDate = DateTime.Now.AddMonths(MaxMonthsBeforeFeedback);
        }

        public static void FeedbackCancled()
        {
            SettingsManager.LoginCount = 0;
        }

        public static void NeverAskMeFeedBack()
        {
            SettingsManager.AskForFeedBack = false;
        }
    }
}
