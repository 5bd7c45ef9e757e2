namespace SolsaVex.Model
{
    /// <summary>
    /// Empty strings, 0 and false mean "no constraint".
    /// </summary>
    public class JobFilters
    {
        public string Skill { get; set; } = "";

        public string Location { get; set; } = "";

        public int Expirience { get; set; }

        public string Position { get; set; } = "";

        public string Company { get; set; } = "";

        public bool IsInternship { get; set; }
    }
}
