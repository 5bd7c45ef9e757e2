namespace SolsaVex.Model
{
    /// <summary>
    /// A file attached to a class task, opened from its URL.
    /// </summary>
    public class Attachment
    {
        public string FileName { get; set; }

        public string URL { get; set; }
    }
}
