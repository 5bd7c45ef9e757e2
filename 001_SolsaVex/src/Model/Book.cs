namespace SolsaVex.Model
{
    /// <summary>
    /// A course book, opened from its URL.
    /// </summary>
    public class Book
    {
        public string Name { get; set; }

        public string URL { get; set; }
    }
}
