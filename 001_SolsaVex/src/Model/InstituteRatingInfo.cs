namespace SolsaVex.Model
{
    /// <summary>
    /// Sends both the old and the new rating; PreviousRating 0 means a first rating.
    /// </summary>
    public class InstituteRatingInfo
    {
        public int InstituteID { get; set; }

        public int PreviousRating { get; set; }

        public int NewRating { get; set; }
    }
}
