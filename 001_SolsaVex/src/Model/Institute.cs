using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Command = Xamarin.Forms.Command;

namespace SolsaVex.Model
{
    public class Institute : INotifyPropertyChanged
    {
        private double m_AvarageRating;
        private int m_TotalRatings;

        public int InstituteID { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string URL { get; set; }
        public string Description { get; set; }

        public double AvarageRating
        {
            get
            {
                return m_AvarageRating;
            }
            set
            {
                if(m_AvarageRating != value)
                {
                    m_AvarageRating = value;
                    this.OnPropertyChanged("AvarageRating");
                }
            }
        }

        public int TotalRatings
        {
            get
            {
                return m_TotalRatings;
            }
            set
            {
                if(m_TotalRatings != value)
                {
                    m_TotalRatings = value;
                    this.OnPropertyChanged("TotalRatings");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// PreviousRating 0 means this user had not rated before, so the count grows by one;
        /// otherwise the old rating is replaced and the count stays the same.
        /// </summary>
        public void UpdateRatings(int PreviousRating, int NewRating)
        {
            int iTotalRatingsTemp = TotalRatings;
            if(PreviousRating == 0)
            {
                iTotalRatingsTemp++;
            }

            AvarageRating = ((AvarageRating * TotalRatings) - PreviousRating + NewRating) / (iTotalRatingsTemp);
            TotalRatings = iTotalRatingsTemp;
        }

        public ICommand NavigateCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await NavigateToInstitute();
                });
            }
        }

        //Nav to Institute location on map
        public async Task NavigateToInstitute()
        {
            var location = new Placemark
            {
                CountryName =  "India",
                AdminArea = Name,
                Locality = Address
            };
            var options = new MapLaunchOptions {Name= Name,NavigationMode= NavigationMode.Driving };

            await Xamarin.Essentials.Map.OpenAsync(location ,options);
        }

        /// <summary>
        /// Email comes before Call; the array is empty when neither contact is set.
        /// </summary>
        public string[] ApplyOptions
        {
            get
            {
                List<string> ApplyOptionsTemp = new List<string>();

                if (Email != null && Email != "")
                {
                    ApplyOptionsTemp.Add(CBResource.JobOptionEmail);
                }

                if (PhoneNumber != null && PhoneNumber != "")
                {
                    ApplyOptionsTemp.Add(CBResource.JobOptionCall);
                }

                return ApplyOptionsTemp.ToArray();
            }
        }
    }
}
