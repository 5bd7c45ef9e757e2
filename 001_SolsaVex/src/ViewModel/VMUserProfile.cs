/*
 * Edits the signed-in user's profile. Fields are copied from SettingsManager when the object is
 * built, changed through notifying properties, and written back only when Serialize is called.
 * Several read-only flags derive visibility from those fields, and each setter also raises the
 * notice of the flags that read it. Points is loaded from the platform after construction.
 */
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.IO;
using SolsaVex.AppLogic;

namespace SolsaVex.ViewModel
{
    public class VMUserProfile : INotifyPropertyChanged
    {
        /// <summary>
        /// These are snapshots taken at construction, so later changes to SettingsManager are not
        /// seen until a new instance is made. Address and type fall back to "India" and "Student"
        /// when the stored value is null or empty.
        /// </summary>
        string m_UserName = SettingsManager.UserName;
        string m_UserAddress = !String.IsNullOrEmpty(SettingsManager.UserAddress) ? SettingsManager.UserAddress : "India";
        int m_Points = 0;
        string m_ProfileImage = SettingsManager.ProfileImage;
        string m_UserSkillSet = SettingsManager.UserSkillSet;
        string m_UserType = !String.IsNullOrEmpty(SettingsManager.UserType) ? SettingsManager.UserType : "Student";
        string m_UserEducation = SettingsManager.UserEducation;
        int m_UserYearOfExperience = SettingsManager.UserYearOfExperience;
        string m_UserMobileNumber = SettingsManager.UserMobileNumber;

        public VMUserProfile()
        {
            InitializePoints();
        }
        /// <summary>
        /// Started from the constructor without being awaited. Points stays 0 until the call
        /// completes, then raises its own change notice and IsUserpointsVisible's.
        /// </summary>
        async void InitializePoints()
        {
            Points = await PlatformD.Instance.GetUserPoints();
        }

        public int Points
        {
            get
            {
                return m_Points;
            }
            set
            {
                if (m_Points != value)
                {
                    m_Points = value;
                    NotifyPropertyChanged("Points");
                    NotifyPropertyChanged("IsUserpointsVisible");
                }
            }
        }

        /// <summary>
        /// Any nonzero total, including a negative one, shows the points. Only exactly 0 hides
        /// them.
        /// </summary>
        public bool IsUserpointsVisible
        {
            get
            {
                if(Points==0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Copies the edited fields back to settings; ProfileImage and Points are not written. A
        /// defaulted address or type ("India", "Student") is saved as if the user had entered it.
        /// </summary>
        public void Serialize()
        {
            SettingsManager.UserAddress = UserAddress;
            SettingsManager.UserEducation = UserEducation;
            SettingsManager.UserMobileNumber = UserMobileNumber;
            SettingsManager.UserSkillSet = UserSkillSet;
            SettingsManager.UserYearOfExperience = UserYearOfExperience;
            SettingsManager.UserType = UserType;
            SettingsManager.UserName = UserName;
        }
        public string UserName
        {
            get
            {
                return m_UserName;
            }
            set
            {
                if (m_UserName != value)
                {
                    m_UserName = value;
                    NotifyPropertyChanged("UserName");
                }
            }
        }
        public string UserAddress
        {
            get
            {
                return m_UserAddress;
            }
            set
            {
                if (m_UserAddress != value)
                {
                    m_UserAddress = value;
                    NotifyPropertyChanged("UserAddress");
                }
            }
        }
        public string ProfileImage
        {
            get
            {
                return m_ProfileImage;
            }
            set
            {
                if (m_ProfileImage != value)
                {
                    m_ProfileImage = value;
                    NotifyPropertyChanged("ProfileImage");
                }
            }
        }
        public string UserSkillSet
        {
            get
            {
                return m_UserSkillSet;
            }
            set
            {
                if (m_UserSkillSet != value)
                {
                    m_UserSkillSet = value;
                    NotifyPropertyChanged("UserSkillSet");
                }
            }
        }
        public string UserType
        {
            get
            {
                return m_UserType;
            }
            set
            {
                if (m_UserType != value)
                {
                    m_UserType = value;
                    // Both experience flags read UserType, so both are re-announced.
                    // UserYearOfExperience re-announces only the visibility flag, since
                    // editability ignores the years.
                    NotifyPropertyChanged("UserType");
                    NotifyPropertyChanged("IsUserExpirienceVisible");
                    NotifyPropertyChanged("IsUserExpirienceEditable");
                }
            }
        }
        public string UserEducation
        {
            get
            {
                return m_UserEducation;
            }
            set
            {
                if (m_UserEducation != value)
                {
                    m_UserEducation = value;
                    NotifyPropertyChanged("UserEducation");
                    NotifyPropertyChanged("IsUserEducationVisible");
                }
            }
        }
        public int UserYearOfExperience
        {
            get
            {
                return m_UserYearOfExperience;
            }
            set
            {
                if (m_UserYearOfExperience != value)
                {
                    m_UserYearOfExperience = value;
                    NotifyPropertyChanged("UserYearOfExperience");
                    NotifyPropertyChanged("IsUserExpirienceVisible");
                }
            }

        }
        public string UserMobileNumber
        {
            get
            {
                return m_UserMobileNumber;
            }
            set
            {
                if (m_UserMobileNumber != value)
                {
                    m_UserMobileNumber = value;
                    NotifyPropertyChanged("UserMobileNumber");
                    NotifyPropertyChanged("IsUserMobileNumberVisible");
                }
            }
        }
        /// <summary>
        /// Only an empty string hides the education line; a null value reads as visible.
        /// </summary>
        public bool IsUserEducationVisible
        {
            get
            {
                if (UserEducation == "")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Follows the same rule as education: "" hides the number, and null shows it.
        /// </summary>
        public bool IsUserMobileNumberVisible
        {
            get
            {
                if (UserMobileNumber == "")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Hidden for students even when years are filled in, and for anyone with 0 years. For
        /// example, a non-student type with 5 years shows, while "Student" with 5 years does not.
        /// </summary>
        public bool IsUserExpirienceVisible
        {
            get
            {
                if ((UserYearOfExperience == 0) || ("Student" == UserType))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Students cannot edit experience. Any other type string, including an unrecognised one,
        /// can.
        /// </summary>
        public bool IsUserExpirienceEditable
        {
            get
            {
                if (("Student" == UserType))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Shows "Not Set" for an empty stored path; otherwise it shows just the file-name part,
        /// e.g. "/docs/cv.pdf" gives "cv.pdf". The value is read fresh from settings on each get,
        /// and nothing raises its change notice.
        /// </summary>
        public string ResumeFileName
        {
            get
            {
                if (SettingsManager.ResumeFileName == "")
                {
                    return "Not Set";
                }
                else
                {
                    return Path.GetFileName(SettingsManager.ResumeFileName);
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skips the event for an empty name. With no argument, CallerMemberName supplies the
        /// caller's name.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this,
                    new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
