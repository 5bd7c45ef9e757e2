/*
 * An institute as a learning place, identified by its InstituteID.
 */
namespace SolsaVex.Model
{
    public class Institute : LearningPlace
    {
        public int InstituteID { get; set; }
    }
}
