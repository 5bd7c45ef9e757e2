/*
 * Base for rated places with contact details. It keeps the average and count of ratings and
 * recomputes them when a user rates. It also opens the device's map app toward the place and lists
 * the contact options that are present. The rating properties raise PropertyChanged only when
 * their value changes, so bound views refresh after UpdateRatings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Command = Xamarin.Forms.Command;

namespace SolsaVex.Model
{
    /// <summary>
    /// What colleges, institutes and tutors share: contacts, ratings, the map and the contact
    /// options.
    /// </summary>
    public abstract class LearningPlace : INotifyPropertyChanged
    {
        private double m_AvarageRating;
        private int m_TotalRatings;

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
        /// Swaps the user's old rating out of the running total instead of adding to it. The sum is
        /// rebuilt as average times count, the previous rating comes out, the new one goes in, and
        /// the count grows only for a first rating. Example: average 4 over 3 ratings, previous 0,
        /// new 2 gives (12 - 0 + 2) / 4 = 3.5 with count 4; changing that 2 to 5 then gives (14 - 2
        /// + 5) / 4 = 4.25.
        /// </summary>
        public void UpdateRatings(int PreviousRating, int NewRating)
        {
            int iTotalRatingsTemp = TotalRatings;
            if(PreviousRating == 0)
            {
                iTotalRatingsTemp++;
            }

            AvarageRating = ((AvarageRating * TotalRatings) - PreviousRating + NewRating) / (iTotalRatingsTemp);
            // The count is written after the average because the line above reads the old
            // TotalRatings to rebuild the sum; swapping the two lines would multiply by the new
            // count.
            TotalRatings = iTotalRatingsTemp;
        }

        public ICommand NavigateCommand
        {
            get
            {

                // Returns a new Command on every read; each run awaits NavigateToPlace.
                return new Command(async () =>
                {
                    await NavigateToPlace();
                });

            }

        }

        //Nav to the place's location on map
        public async Task NavigateToPlace()
        {
            // The map app resolves the place from text alone: the place's Name as admin area and
            // Address as locality, within a fixed country.
            var location = new Placemark
            {
                CountryName =  "India",
                AdminArea = Name,
                Locality = Address
            };
            // Asks the map app for driving directions, labelled with the place's Name.
            var options = new MapLaunchOptions {Name= Name,NavigationMode= NavigationMode.Driving };

            await Xamarin.Essentials.Map.OpenAsync(location ,options);
        }


        public string[] ApplyOptions
        {
            get
            {
                List<string> ApplyOptionsTemp = new List<string>();

                // Only email and call are offered here, email first. A null or empty field drops
                // its option, and with neither set the array is empty.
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
