/*
 * Classroom management kinds, where OrganizationManaged is the zero default value.
 */
namespace SolsaVex.Model
{
    public enum ClassRoomType
    {
        OrganizationManaged,
        PaidAndAutoManaged,
        Free
    }
}
