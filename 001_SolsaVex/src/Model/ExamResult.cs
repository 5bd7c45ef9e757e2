namespace SolsaVex.Model
{
    /// <summary>
    /// A published exam result; URL is the web page that shows it.
    /// </summary>
    public class ExamResult
    {
        public int ExamResultID { get; set; }

        public string ExamTitle { get; set; }

        public string Description { get; set; }

        public string URL { get; set; }
    }
}
