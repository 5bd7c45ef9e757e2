/*
 * Shows a class room's details from the view model it binds to, fetching the creator's details
 * once at construction and loading topics only when the topics section is first tapped. Enrolling
 * sends a join request carrying the current user's identifier, stores the returned status on the
 * view model and raises an activity flag around the call.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolsaVex.ViewModel.VirtualClass;
using SolsaVex.QuavoVo;
using SolsaVex.Model;
using System.Linq;
using SolsaVex.AppLogic;
using SolsaVex.Services.Authontication;

namespace SolsaVex.View.VirtualClassRoom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassDetails : ContentPage
    {
        VMClassDetails m_ViewModel;

        public ClassDetails(VMClassDetails ViewModel)
        {
            InitializeComponent();
            m_ViewModel = ViewModel;
            this.BindingContext = m_ViewModel;
            GetCreaterDetails();

            SolsaVex.QuavoVo.AppEvents.Instance.LogScreenviews("ClassDetails");
        }
        
        async void GetCreaterDetails()
        {
            // Clearing the flag first means CreatedBy_Tapped won't start another fetch unless the
            // view model sets it back to true.
            m_ViewModel.UpdateCreatedBy = false;
            await m_ViewModel.RefreshCreaterDetailsAsync();
        }

        async void OnEnrollClass(object sender, EventArgs e)
        {
            // Resets the status so the earlier result isn't shown while the request is pending.
            m_ViewModel.EnrollmentStatus = ClassEnrollmentStatus.Unknown;
            m_ViewModel.ShowActivity = true;
            ClassJoinRequst classJoinRequst = new ClassJoinRequst();
            classJoinRequst.ClassRoomId = m_ViewModel.ClassRoom.ClassRoomID;
            classJoinRequst.ClassRoomName = m_ViewModel.ClassRoom.Name;
            classJoinRequst.UserUniqueId = B2CAuthService.CurrentUser.UserIdentifier;
            m_ViewModel.EnrollmentStatus = await WebManager.PostClassRequestSendingAsync(classJoinRequst);
            m_ViewModel.ShowActivity = false;


            // Runs after the request whatever status came back.
            ResultManager.MarkClassRoomAccessed(m_ViewModel.ClassRoom);
        }

        async void TopicsExpander_Tapped(object sender, EventArgs e)
        {
            if (m_ViewModel.CourseTopicList.Count() == 0
                && m_ViewModel.UpdateCoveredTopics)
            {
                // Cleared before the await so repeated taps during the load don't start another
                // refresh.
                m_ViewModel.UpdateCoveredTopics = false;
                await m_ViewModel.RefreshListAsync();
            }
        }

        async void CreatedBy_Tapped(object sender, EventArgs e)
        {
            if (m_ViewModel.ClassRoomCreater.CreaterName == null
                && m_ViewModel.UpdateCreatedBy)
            {
                m_ViewModel.UpdateCreatedBy = false;
                await m_ViewModel.RefreshCreaterDetailsAsync();
            }
        }

    }
}
