/*
 * Exam result search filter by title, empty by default.
 */
namespace SolsaVex.Model
{
    public class ExamResultFilters
    {
        public string ExamTitle { get; set; } = "";
    }
}
