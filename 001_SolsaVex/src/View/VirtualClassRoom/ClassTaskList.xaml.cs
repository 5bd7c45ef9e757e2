/*
 * Shows a classroom's task list: the constructor binds a view model keyed by the classroom ID and
 * starts loading it, and selecting a task opens its detail page and records it as read the first
 * time.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolsaVex.Model;
using SolsaVex.ViewModel;
using SolsaVex.QuavoVo;
using SolsaVex.AppLogic;

namespace SolsaVex.View.VirtualClassRoom
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClassTaskList : ContentPage
	{
		VMClassTaskList m_ViewModel { get; set; }
		public ClassTaskList(ClassRoom InputClassRoom)
		{
			InitializeComponent();
			m_ViewModel = new VMClassTaskList(InputClassRoom.ClassRoomID);
			BindingContext = m_ViewModel;
			// Runs without being awaited, so the page appears before the list finishes loading.
			GetClassTaskList();
			AppEvents.Instance.LogScreenviews("ClassTaskList");
		}

		async void GetClassTaskList()
		{
			await m_ViewModel.RefreshListAsync();
		}

		void ClassTaskTapped(object sender, SelectionChangedEventArgs e)
		{
			ClassTask classTask = e.CurrentSelection.FirstOrDefault() as ClassTask;
			if (classTask != null)
			{
				this.Navigation.PushAsync(new ClassTaskDetail(classTask) { Title = CBResource.ClassTaskDetailsPage });

				// Setting the flag after recording means later taps on the same task add no
				// further record.
				if (!classTask.IsAlreadyRead)
				{
					ResultManager.AddClassTask(new ClassTaskRecord
					{
						ClassTaskID = classTask.ClassTaskID
					});
					classTask.IsAlreadyRead = true;
				}
			}
		}
	}
}
