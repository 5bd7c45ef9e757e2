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
		public ClassTaskList(ClassRoom Param)
		{
			InitializeComponent();
			m_ViewModel = new VMClassTaskList(Param.ClassRoomID);
			BindingContext = m_ViewModel;
			GetClassTaskList();
			AppEvents.Instance.LogScreenviews("ClassTaskList");
		}

		/// <summary>
		/// Uses async void so the constructor can start loading without awaiting; the page appears
		/// before the list arrives.
		/// </summary>
		async void GetClassTaskList()
		{
			await m_ViewModel.RefreshListAsync();
		}

		void ClassTaskTapped(object sender, SelectionChangedEventArgs e)
		{
			ClassTask m_DataModelClassTask = e.CurrentSelection.FirstOrDefault() as ClassTask;
			if (m_DataModelClassTask != null)
			{
				this.Navigation.PushAsync(new ClassTaskDetail(m_DataModelClassTask) { Title = CBResource.ClassTaskDetailsPage });

				// Only the first open of an unread task adds a ClassTaskRecord, so later taps add
				// no duplicates; setting the flag drives the check-mark icon.
				if (!m_DataModelClassTask.IsAlreadyRead)
				{
					ResultManager.AddClassTask(new ClassTaskRecord
					{
						ClassTaskID = m_DataModelClassTask.ClassTaskID
					});
					m_DataModelClassTask.IsAlreadyRead = true;
				}
			}
		}
	}
}
