namespace SolsaVex.Model
{
    /// <summary>
    /// An offer shown on the dashboard banner and in the benefit list.
    /// </summary>
    public class Benifit
    {
        public int BenifitID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string URL { get; set; }
    }
}
