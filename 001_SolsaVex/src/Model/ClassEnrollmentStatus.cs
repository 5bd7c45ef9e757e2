/*
 * Class enrollment state, where Unknown is the zero default value.
 */
namespace SolsaVex.Model
{
    public enum ClassEnrollmentStatus
    {
        Unknown,
        NotEnrolled,
        EnrollmentPending,
        Enrolled
    }
}
