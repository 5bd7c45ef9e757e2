/*
 * Tells the two application variants apart: SolsaVex and SolsaVexParent.
 */
namespace SolsaVex.Model
{
    public enum ApplicationType
    {
        SolsaVex,
        SolsaVexParent
    }
}
