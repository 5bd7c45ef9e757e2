/*
 * Content kind, Article or Video, where Article is the zero default.
 */
namespace SolsaVex.Model
{
    public enum ContentType
    {
        Article,
        Video
    }
}
