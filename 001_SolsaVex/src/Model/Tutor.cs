/*
 * Extends LearningPlace with a tutor's integer identifier.
 */
namespace SolsaVex.Model
{
    public class Tutor : LearningPlace
    {
        public int TutorID { get; set; }
    }
}
