/*
 * VMExamResult holds an exam's scores as display strings, plus a result or message, a prompt
 * colour and the question list, for a results view to read.
 */
using SolsaVex.Model;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    public class VMExamResult
    {
        public string Attempted { get; set; }
        public string Correct { get; set; }
        public string Wrong { get; set; }
        public string Accuracy { get; set; }

        public string Result { get; set; }
        public string Message { get; set; }
        public string ExamName { get; set; }
        public Color UserPromtColor { get; set; }
        public bool ShowResult { get; set; }
        /// <summary>
        /// Has no setter and is computed from ShowResult, so it is always the opposite of
        /// ShowResult.
        /// </summary>
        public bool ShowMassage { get { return !ShowResult; } }
        public List<Question> ResultQuetionList { get; set; }


    }
}
