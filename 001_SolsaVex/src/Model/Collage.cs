/*
 * A college as a learning place, identified by its CollageID.
 */
namespace SolsaVex.Model
{
    public class Collage : LearningPlace
    {
        public int CollageID { get; set; }
    }
}
