/*
 * Stores user and app settings as strings in the Xamarin.Forms Application.Current.Properties
 * dictionary under the key constants below. Each property reads through GetSettingValue, which
 * supplies a per-property default when the key is missing, and writes through SetSettingValue;
 * int, bool and DateTime values become strings on write and are parsed back on read.
 * Application.Current has to exist before any member is used.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Globalization;

namespace SolsaVex.AppLogic
{
    class SettingsManager
    {
        /// <summary>
        /// These strings are the stored keys; changing one makes the getter no longer see what was
        /// saved under the old key, so it falls back to its default.
        /// </summary>
        const string Prop_UserName = "PropUserName";
        const string Prop_ResumeFileName = "PropResumeFileName";
        const string Prop_LoginCount = "PropLoginCount";
        const string Prop_NextFeebackDate = "PropNextFeebackDate";
        const string Prop_AskForFeedBack = "PropAskForFeedBack";
        const string Prop_PrefferedLoginMethod = "PropPrefferedLoginMethod";
        const string Prop_RefererID = "PropRefererID";
        const string Prop_ProfileImage = "PropProfileImage";
        const string Prop_UserAddress = "PropUserAddress";
        const string Prop_UserSkillSet = "PropUserSkillSet";
        const string Prop_UserType = "PropUserType";
        const string Prop_UserYearOfExperience = "PropUserYearOfExperience";
        const string Prop_UserEducation= "PropUserUserEducation";
        const string Prop_UserMobileNumber = "PropUserMobileNumber";
        const string Prop_DissmissedBenifit = "PropDissmissedBenifit";
        const string Prop_IsGuestLogin = "Prop_IsGuestLogin";
        const string Prop_MessagingToken = "Prop_MessagingToken";
        const string Prop_CurrentTheam = "Prop_CurrentTheam";

        private static IDictionary<string, object> Settings
        {
            get
            {
                // Xamarin.Forms keeps this dictionary in memory and writes it to storage when it
                // saves Properties, so a new value is visible to getters at once.
                return Application.Current.Properties;
            }
        }

        public static string CurrentTheam
        {
            get
            {
                return GetSettingValue(Prop_CurrentTheam, "Light");
            }
            set
            {
                SetSettingValue(Prop_CurrentTheam, value);
            }
        }

        public static string MessagingToken
        {
            get
            {
                return GetSettingValue(Prop_MessagingToken,"");
            }
            set
            {
                SetSettingValue(Prop_MessagingToken, value);
            }
        }

        public static int DissmissedBenifitID
        {
            get
            {
                // int.Parse throws if the stored text is not an integer; text written by the
                // setter below parses back.
                return int.Parse(GetSettingValue(Prop_DissmissedBenifit, "0"));
            }
            set
            {
                SetSettingValue(Prop_DissmissedBenifit, value.ToString());
            }
        }

        public static string RefererID
        {
            get
            {
                return GetSettingValue(Prop_RefererID, "");
            }
            set
            {
                SetSettingValue(Prop_RefererID, value);
            }
        }

        /// <summary>
        /// The default is returned only when reading the key throws, as the indexer does for a
        /// missing key. A key holding a non-string value gives null through the as cast instead of
        /// the default, and the int, bool and DateTime getters then throw when parsing null.
        /// </summary>
        static string GetSettingValue(string Setting, string DefaultValue)
        {
            string retVal = DefaultValue;
            try
            {
                retVal = Settings[Setting] as string;
            }
            catch (Exception ex)
            {

            }
            return retVal;
        }

        static void SetSettingValue(string Setting, string Value)
        {
            // The indexer adds or overwrites the key; storing null is accepted and later reads
            // back as null, not as the default.
            Settings[Setting] = Value;
        }

        public static bool AskForFeedBack
        {
            get
            {
                // bool.ToString writes "True" or "False" and bool.Parse ignores case, so the
                // stored text parses back to the same value.
                return bool.Parse(GetSettingValue(Prop_AskForFeedBack, "true"));
            }
            set
            {
                SetSettingValue(Prop_AskForFeedBack, value.ToString());
            }
        }

        public static bool IsGuestLogin
        {
            get
            {
                return bool.Parse(GetSettingValue(Prop_IsGuestLogin, "false"));
            }
            set
            {
                SetSettingValue(Prop_IsGuestLogin, value.ToString());
            }
        }

        public static int LoginCount
        {
            get
            {
                return int.Parse(GetSettingValue(Prop_LoginCount, "0"));
            }
            set
            {
                SetSettingValue(Prop_LoginCount, value.ToString());
            }
        }

        public static int UserYearOfExperience
        {
            get
            {
                return int.Parse(GetSettingValue(Prop_UserYearOfExperience, "0"));
            }
            set
            {
                SetSettingValue(Prop_UserYearOfExperience, value.ToString());
            }
        }
        public static string UserMobileNumber
        {
            get
            {
                return GetSettingValue(Prop_UserMobileNumber, "");
            }
            set
            {
                SetSettingValue(Prop_UserMobileNumber, value);
            }
        }
        public static DateTime NextFeebackDate
        {
            get
            {
                // With nothing stored the getter returns the current local time. Write and read
                // both use the current culture's date format, so the value parses back to the same
                // date only while that culture stays the same.
                return DateTime.Parse(GetSettingValue(Prop_NextFeebackDate, DateTime.Now.ToString()));
            }
            set
            {
                SetSettingValue(Prop_NextFeebackDate, value.ToString());
            }
        }

        public static string UserName
        {
            get
            {
                return GetSettingValue(Prop_UserName, "UNKNOWN");
            }
            set
            {
                // The text is lowercased first because ToTitleCase leaves all-caps words as they
                // are: "hELLO WORLD" becomes "Hello World" here, whereas without ToLower "WORLD"
                // would stay in capitals. A null value throws on ToLower.
                TextInfo myTI = new CultureInfo("en-US", false).TextInfo;
                SetSettingValue(Prop_UserName, myTI.ToTitleCase(value.ToLower()));
            }
        }
        public static string UserEducation
        {
            get
            {
                return GetSettingValue(Prop_UserEducation, "");
            }
            set
            {
                SetSettingValue(Prop_UserEducation, value);
            }
        }
        public static string UserSkillSet
        {
            get
            {
                return GetSettingValue(Prop_UserSkillSet, "");
            }
            set
            {
                SetSettingValue(Prop_UserSkillSet, value);
            }
        }
        public static string UserType
        {
            get
            {
                return GetSettingValue(Prop_UserType, "");
            }
            set
            {
                SetSettingValue(Prop_UserType, value);
            }
        }
        public static string UserAddress
        {
            get
            {
                return GetSettingValue(Prop_UserAddress, "");
            }
            set
            {
                SetSettingValue(Prop_UserAddress, value);
            }
        }
        public static string ResumeFileName
        {
            get
            {
                return GetSettingValue(Prop_ResumeFileName, "");
            }
            set
            {
                SetSettingValue(Prop_ResumeFileName, value);
            }
        }
        public static string ProfileImage
        {
            get
            {
                return GetSettingValue(Prop_ProfileImage, "Splash.png");
            }
            set
            {
                SetSettingValue(Prop_ProfileImage, value);
            }
        }

        public static int PrefferedLoginMethod
        {
            get
            {
                return int.Parse(GetSettingValue(Prop_PrefferedLoginMethod, "1"));
            }
            set
            {
                SetSettingValue(Prop_PrefferedLoginMethod, value.ToString());
            }
        }
    }
}
