namespace SolsaVex.Model
{
    /// <summary>
    /// Sends both the old and the new rating; PreviousRating 0 means a first rating.
    /// </summary>
    public class CollageRatingInfo
    {
        public int CollageID { get; set; }

        public int PreviousRating { get; set; }

        public int NewRating { get; set; }
    }
}
