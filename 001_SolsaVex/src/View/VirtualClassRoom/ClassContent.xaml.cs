/*
 * A tabbed class page that opens with a Details tab built on a VMClassDetails for the given class.
 * When it appears with an Unknown enrollment status, it fetches the status from the web, except
 * for guest logins. The view model's enrollment-change event drives the tabs: an Enrolled status
 * adds task-list and subject tabs. A share handler builds a link for the class and opens the
 * system share sheet.
 */
using System;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.Services.Authontication;
using SolsaVex.ViewModel.VirtualClass;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.VirtualClassRoom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassContent : TabbedPage
    {
        private ClassRoom m_ClassRoom;
        private VMClassDetails m_VMClassDetails;

        public ClassContent(ClassRoom InputClassRoom)
        {
            InitializeComponent();
            m_ClassRoom = InputClassRoom;
            m_VMClassDetails = new VMClassDetails(m_ClassRoom);
            // This handler is what adds the enrolled-only tabs, so status changes must reach the
            // page.
            m_VMClassDetails.OnEnrollmentStatusChangedEvent += OnEnrollmentStatusChanged;

            Children.Add(new ClassDetails(m_VMClassDetails) { Title = "Details" });
            AppEvents.Instance.LogScreenviews("ClassContent");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Once the status is known, later appearances skip the network lookup.
            if(m_VMClassDetails.EnrollmentStatus == ClassEnrollmentStatus.Unknown)
            {
                ProcessEnrollmentStatusAsync();
            }
        }

        public async void ProcessEnrollmentStatusAsync()
        {
            // Guests never query, so the status stays Unknown and every appearance re-checks this
            // flag.
            if(SettingsManager.IsGuestLogin)
            {
                return;
            }

            m_VMClassDetails.EnrollmentStatus = await WebManager
                .GetClassEnrollmentStatusAsync(m_ClassRoom.ClassRoomID, B2CAuthService.CurrentUser.UserIdentifier);
        }

        void OnEnrollmentStatusChanged()
        {
            if(m_VMClassDetails.EnrollmentStatus == ClassEnrollmentStatus.Enrolled)
            {
                // Inserting at 0 and 1 pushes Details to the last tab.
                Children.Insert(0, new ClassTaskList(m_ClassRoom) { Title = CBResource.TabMessage });
                Children.Insert(1, new CourseSelectionEx(m_ClassRoom.ClassRoomID) { Title = "Subject"  });
                // A Free class opens on index 1, the Subject tab; any other type opens on the task
                // list.
                CurrentPage = Children[m_ClassRoom.Type == ClassRoomType.Free ? 1 : 0];
            }
        }
        
        private async void OnShareClassRoomAsync(object sender, EventArgs e)
        {
            // The link is awaited first because the share request carries it as its Uri.
            var URI = await DynamicLinkManager.ShareClassRoom(m_ClassRoom.ClassRoomID);

            await Share.RequestAsync(new ShareTextRequest
            {
                Title = String.Format(CBResource.SharingClassRoomTitle, m_ClassRoom.Name),
                Subject = String.Format(CBResource.SharingClassRoomSubject, m_ClassRoom.Name),
                Text = String.Format(CBResource.SharingClassRoomMessage, m_ClassRoom.Name),
                Uri = URI
            });
            
            AppEvents.Instance.LogShareEvent("ClassRoom", m_ClassRoom.Name);
        }
    }
}
