/*
 * Classroom category values, where Trending is the zero default value.
 */
namespace SolsaVex.Model
{
    public enum ClassRoomCategories
    {
        Trending,
        NewInMarcket,
        Free,
        RecentlyViewed,
        Result
    }
}
