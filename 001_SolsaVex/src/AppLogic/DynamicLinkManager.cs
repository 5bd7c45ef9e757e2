using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using Firebase.Dynamic.Links;
using Plugin.Connectivity;
using System;
using System.Threading.Tasks;
using static SolsaVex.Model.SchoolData;

namespace SolsaVex.AppLogic
{
    public class DynamicLinkManager
    {
        /// <summary>
        /// Runs only with a network connection; offline it returns before any link handler is
        /// created, so a link that opened the app is not acted on.
        /// </summary>
        public static async Task CheckIfResivedLink()
        {
            //IF USER HAVE AN INTERNET CONNECTION.
            if (!CrossConnectivity.Current.IsConnected) { return; }

            Action<GenericEntry, IDataPath> actionCallBack = async (generic, data) =>
            {
                // The "Type" entry is the same one the Share methods write, and it selects which
                // detail page to open. Unknown values fall to default and open nothing.
                AppLinkTypes type = (AppLinkTypes)generic.JsonObject["Type"];
                switch (type)
                {
                    case AppLinkTypes.School:
                        // The path's first element is taken as the record ID, matching the single
                        // ID passed to DataPath when the link was built.
                        int schoolID = (int)data[0];
                        School school = await PlatformD.Instance.GetSchoolDataAsync(schoolID);
                        PlatformD.Instance.OpenSchoolDataPage(school);
                        break;
                    case AppLinkTypes.Job:
                        int jobId = (int)data[0];
                        Job job = await PlatformD.Instance.GetJobDetailsAsync(jobId);
                        PlatformD.Instance.OpenJobDetailsPage(job);
                        break;
                    case AppLinkTypes.Scholarship:
                        int scholId = (int)data[0];
                        Scholarship scholarship = await PlatformD.Instance.GetScholarshipdDetailsAsync(scholId);
                        PlatformD.Instance.OpenScholarshipDetailsPage(scholarship);
                        break;
                    default:
                        break;
                }
            };

            // The callback must exist before the checks run, because both checks report through
            // it.
            DynamicLink dynamicLink = new DynamicLink(actionCallBack);
            dynamicLink.CheckIfAppWasOpened();
            dynamicLink.ProcessDynamicLinks();
        }

        /// <summary>
        /// The type entry and the ID path must stay in step with the switch above, or opened links
        /// will not route back to this record.
        /// </summary>
        public static async Task<string> ShareSchool(int schoolID)
        {
            var parameters = new GenericEntry();
            parameters.JsonObject["Type"] = AppLinkTypes.School;

            var path = new DataPath(schoolID);
            // Example: schoolID 42 gives url + "/ShareSchool?schoolID=42".
            string shareURL = url + "/ShareSchool?schoolID=" + schoolID;

            string shortLink = await DynamicLink.CreateShareDynamicLinkAsync(shareURL, generate: GenerateType.Short,
                dynamicLinkDomain: url + "/shareSchool", appStoreID: CBResource.AppStoreID, 
                minimumVersion: CBResource.AppMinimumVersionNumber, fallbackLink: "https://" + url,
                androidParameters: parameters, androidPathParameters: path, packageName: CBResource.PackageName);

            return shortLink;
        }
    
        /// <summary>
        /// Same shape as ShareSchool, but with AppLinkTypes.Job and the "/ShareJob" path.
        /// </summary>
        public static async Task<string> ShareJob(int jobID)
        {
            var parameters = new GenericEntry();
            parameters.JsonObject["Type"] = AppLinkTypes.Job;

            var path = new DataPath(jobID);
            string shareURL = url + "/ShareJob?jobID=" + jobID;

            string shortLink = await DynamicLink.CreateShareDynamicLinkAsync(shareURL, generate: GenerateType.Short,
                dynamicLinkDomain: url + "/shareJob", appStoreID: CBResource.AppStoreID, minimumVersion: CBResource.AppMinimumVersionNumber,
                fallbackLink: "https://" + url, androidParameters: parameters, packageName: CBResource.PackageName, androidPathParameters: path);

            return shortLink;
       }

        /// <summary>
        /// Same shape as ShareSchool, but with AppLinkTypes.Scholarship and a lowercase "scholid"
        /// query key.
        /// </summary>
        public static async Task<string> ShareScholarship(int ScholID)
        {
            var parameters = new GenericEntry();
            parameters.JsonObject["Type"] = AppLinkTypes.Scholarship;

            var path = new DataPath(ScholID);
            string shareURL = url + "/ShareScholarship?scholid=" + ScholID;

            string shortLink = await DynamicLink.CreateShareDynamicLinkAsync(shareURL, generate: GenerateType.Short,
                dynamicLinkDomain: url + "/shareScholarship", appStoreID: CBResource.AppStoreID, minimumVersion: CBResource.AppMinimumVersionNumber,
                fallbackLink: "https://" + url, androidParameters: parameters, packageName: CBResource.PackageName, androidPathParameters:path);

            return shortLink;
        }
    }
}
