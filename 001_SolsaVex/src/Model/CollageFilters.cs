/*
 * College search filters; every field starts as an empty string.
 */
namespace SolsaVex.Model
{
    public class CollageFilters
    {
        public string Name { get; set; } = "";

        public string Location { get; set; } = "";

        public string Department { get; set; } = "";
    }
}
