namespace SolsaVex.Model
{
    /// <summary>
    /// The owner of a classroom, with course and member counts across the owner's rooms.
    /// </summary>
    public class CreaterInfo
    {
        public string CreaterName { get; set; }

        public int TotalCourses { get; set; }

        public int TotalMembers { get; set; }
    }
}
