/*
 * A course with its id, name and description.
 */
namespace SolsaVex.Model
{
    public class Course
    {
        public int CourseID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
