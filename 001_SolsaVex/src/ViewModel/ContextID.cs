/*
 * Context identifiers in the view-model layer, where Unknown is the zero default.
 */
namespace SolsaVex.ViewModel
{
    public enum ContextID
    {
        Unknown,
        TopicContent,
        ExamResult
    }
}
