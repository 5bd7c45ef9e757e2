/*
 * Chooses between the list of all jobs and the list of recommended jobs.
 */
namespace SolsaVex.ViewModel
{
    public enum JobListType
    {
        AllJobs,
        RecommendedJobs
    }
}
