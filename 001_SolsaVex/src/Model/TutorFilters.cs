/*
 * Tutor search filters; name, location and subject start empty.
 */
namespace SolsaVex.Model
{
    public class TutorFilters
    {
        public string Name { get; set; } = "";

        public string Location { get; set; } = "";

        public string Subject { get; set; } = "";
    }
}
