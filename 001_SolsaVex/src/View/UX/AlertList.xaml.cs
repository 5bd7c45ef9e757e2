/*
 * Shows a list of alerts bound to a view model; when an alert with a target page is picked, its
 * page and item id go to a NotificationManager built on this page's navigation.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using SolsaVex.Services;

namespace SolsaVex.View.UX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertList : ContentPage
	{
        VMAlertList m_ViewModel = new VMAlertList();

        public AlertList()
		{
			InitializeComponent ();
            this.BindingContext = m_ViewModel;
            AppEvents.Instance.LogScreenviews("AlertList");
		}

        private void AlertList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AlertRecord rec;
            // Only the first selected item is used, and one that is not an AlertRecord gives null.
            rec = e.CurrentSelection.FirstOrDefault() as AlertRecord;
            // Alerts with a null or empty Page are ignored, so selecting them does nothing.
            if (rec != null && !String.IsNullOrEmpty(rec.Page))
            {
                NotificationManager mgr = new NotificationManager(this.Navigation);
                mgr.NotificationHandler(rec.Page, rec.ItemID);
            }

        }
	}
}
