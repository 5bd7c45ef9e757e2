/*
 * One student's outcome for a test: marks, a result string and an audit string, keyed by ResultID.
 */
namespace SolsaVex.Model
{
    public class TestResult
    {
        public int ResultID { get; set; }

        public int TestID { get; set; }

        public string StudentID { get; set; }

        public int Marks { get; set; }

        public string Result { get; set; }

        public string Audit { get; set; }
    }
}
