/*
 * Holds a tutor's previous and new rating values, keyed by TutorID.
 */
using Newtonsoft.Json;

namespace SolsaVex.Model
{
    public class TutorRatingInfo
    {
        public int TutorID { get; set; }

        public int PreviousRating { get; set; }

        public int NewRating { get; set; }
    }
}
