/*
 * Turns an incoming dynamic link into the app page it points to, and asks the platform layer for
 * outgoing links that share records. GetSharedContext strips the fixed prefix from the link that
 * PlatformD reports. IsDynamicLinkAvailable and GetSharedPageAsync both call it, so a link without
 * that prefix counts as absent. GetSharedPageAsync splits the rest into a record type and an ID,
 * fetches the record through WebManager and wraps it in the matching page. The Share methods pass
 * the same type names that the switch in GetSharedPageAsync tests for.
 */
using System;
using System.Threading.Tasks;
using SolsaVex.Model;
using SolsaVex.View;
using SolsaVex.View.Collages;
using SolsaVex.View.Institutes;
using SolsaVex.View.Tutors;
using SolsaVex.View.VirtualClassRoom;
using SolsaVex.ViewModel;
using Xamarin.Forms;

namespace SolsaVex.AppLogic
{
    public class DynamicLinkManager
    {
        /// <summary>
        /// Incoming links must start with this prefix; only its Length is used to cut it off, so
        /// the record part starts right after it.
        /// </summary>
        private const string FixedDynamicLink = "https://jobhelper.example/";
        private static string GetSharedContext()
        {
            // Stays empty when the link lacks the prefix, which every caller reads as no link at
            // all.
            string _SharedContext = string.Empty;

            string _DynamicLink = PlatformD.Instance.GetDynamicLink();

            // The prefix test ignores case, and the prefix is cut off by its length, whatever its case.
            if (_DynamicLink.ToUpper().StartsWith(FixedDynamicLink.ToUpper()))
            {
                // Trim removes surrounding whitespace, so a remainder made only of spaces also
                // yields empty.
                _SharedContext = _DynamicLink.Substring(FixedDynamicLink.Length).Trim();
            }

            return _SharedContext;
        }
        /// <summary>
        /// True only when the current link has the prefix and something follows it;
        /// GetSharedPageAsync repeats the same parse and throws in exactly the case where this
        /// returns false.
        /// </summary>
        public static bool IsDynamicLinkAvailable()
        {
            if (!string.IsNullOrEmpty(GetSharedContext()))
            {
                return true;
            }
            return false;
        }

        public static async Task<Page> GetSharedPageAsync()
        {
            Page _Page = new Page();

            string _SharedContext = GetSharedContext();

            // An empty remainder names no record to open, so the method throws instead of
            // returning a page.
            if (string.Empty == _SharedContext)
            {
                throw new InvalidOperationException();
            }

            string _RecordID = "";
            // The remainder has the form type?id; for example "Job?42" splits into "Job" and "42".
            // Any text after a second '?' lands in later elements and is ignored.
            string[] _SplittedSharedContext = _SharedContext.Split('?');
            string _RecordType = _SplittedSharedContext[0];
            try
            {
                // With no '?' the array has one element, so the index throws and the empty catch
                // leaves the ID as "". Every case below except Referral passes the ID to
                // int.Parse, which then throws FormatException.
                _RecordID = _SplittedSharedContext[1];
            }
            catch { }


            // Type names are compared case-sensitively here, unlike the prefix test.
            switch (_RecordType)
            {
                case "Referral":
                    // A referral only records the referrer ID in settings and has no page to show,
                    // so the method still throws after saving it.
                    SettingsManager.RefererID = _RecordID;
                    throw new InvalidOperationException();
                case "Job":
                    Job _Job = await WebManager.GetJobAsync(int.Parse(_RecordID));
                    _Page = new JobDetails(_Job)
                    {
                        Title = "Job Details"
                    };
                    break;
                case "Exam":
                    Test _Test = await WebManager.GetExamAsync(int.Parse(_RecordID));
                    _Page = new View.MCQAndExam.ExamStart(new VMExamStart(_Test))
                    {
                        Title = CBResource.LabelTextExamId + _Test.TestTitle
                    };
                    break;
                case "Course":
                    Course _Course = await WebManager.GetCourseAsync(int.Parse(_RecordID));
                    _Page = new CourseContents(_Course)
                    {
                        Title = _Course.Name + " Contents"
                    };
                    break;
                case "Article":
                case "Video":
                    // Article and Video share one branch; the content type starts as Video and
                    // switches only for the exact name Article.
                    ContentType _ContentType = ContentType.Video;
                    if (_RecordType == "Article")
                    {
                        _ContentType = ContentType.Article;
                    }
                    TopicContent _TopicContent = await WebManager.GetTopicContentAsync(_ContentType, int.Parse(_RecordID));
                    // The web page gets a one-item content list holding just the fetched item,
                    // with the current index set to 0.
                    System.Collections.Generic.List<TopicContent> _TopicContentList = new System.Collections.Generic.List<TopicContent>();
                    _TopicContentList.Add(_TopicContent);
                    _Page = new WebPage(new VMWebPage()
                    {
                        WebPageURL = _TopicContent.URL,
                        Context = ContextID.TopicContent,
                        ContentList = _TopicContentList,
                        CurrentIndex = 0
                    });
                    break;
                case "ExamResult":
                    var _ExamResult = await WebManager.GetExamResultAsync(int.Parse(_RecordID));
                    // Exam results open as a web page that carries the result ID and has ads
                    // enabled.
                    _Page = new WebPage(new VMWebPage()
                    {
                        ExamResultID = _ExamResult.ExamResultID,
                        WebPageURL = _ExamResult.URL,
                        ShowAds = true,
                        Context = ContextID.ExamResult
                    });
                    break;
                case "Collage":
                    var _Collage = await WebManager.GetCollageAsync(int.Parse(_RecordID));
                    _Page = new CollageDetail(_Collage)
                    {
                        Title = "Collage Details"
                    };
                    break;
                case "Tutor":
                    var _Tutor = await WebManager.GetTutorAsync(int.Parse(_RecordID));
                    _Page = new TutorDetail(_Tutor)
                    {
                        Title = "Tutor Details"
                    };
                    break;
                case "Institute":
                    var _Institute = await WebManager.GetInstituteAsync(int.Parse(_RecordID));
                    _Page = new InstituteDetail(_Institute)
                    {
                        Title = "Institute Details"
                    };
                    break;
                case "ClassRoom":
                    var _ClassRoom = await WebManager.GetClassRoomAsync(int.Parse(_RecordID));
                    _Page = new ClassContent(_ClassRoom)
                    {
                        Title = _ClassRoom.Name
                    };
                    break;
                default:
                    // An unknown type name throws the same exception as an empty link.
                    throw new InvalidOperationException();
            }

            return _Page;
        }

        /// <summary>
        /// Each Share method pairs a type name with the record ID as text. The names match the case
        /// labels in GetSharedPageAsync, so a rename on one side needs the same change on the
        /// other.
        /// </summary>
        public static Task<string> ShareCourse(int CourseID)
        {
            return PlatformD.Instance.CreateDynamicLink("Course", CourseID.ToString());
        }
        public static Task<string> ShareClassRoom(int ClassRoomID)
        {
            return PlatformD.Instance.CreateDynamicLink("ClassRoom", ClassRoomID.ToString());
        }

        public static Task<string> ShareJob(int JobID)
        {
            return PlatformD.Instance.CreateDynamicLink("Job", JobID.ToString());
        }

        public static Task<string> ShareExam(int ExamID)
        {
            return PlatformD.Instance.CreateDynamicLink("Exam", ExamID.ToString());
        }

        public static Task<string> ShareCollage(int CollageID)
        {
            return PlatformD.Instance.CreateDynamicLink("Collage", CollageID.ToString());
        }

        public static Task<string> ShareTutor(int TutorID)
        {
            return PlatformD.Instance.CreateDynamicLink("Tutor", TutorID.ToString());
        }

        public static Task<string> ShareArticle(int ArticleID)
        {
            return PlatformD.Instance.CreateDynamicLink("Article", ArticleID.ToString());
        }

        public static Task<string> ShareVideo(int VideoID)
        {
            return PlatformD.Instance.CreateDynamicLink("Video", VideoID.ToString());
        }

        public static Task<string> ShareExamResult(int ExamResultID)
        {
            return PlatformD.Instance.CreateDynamicLink("ExamResult", ExamResultID.ToString());
        }

        public static Task<string> ShareInstitute(int InstituteID)
        {
            return PlatformD.Instance.CreateDynamicLink("Institute", InstituteID.ToString());
        }

        /// <summary>
        /// Takes no record ID and hands the whole job to the platform's CreateReferralLink.
        /// </summary>
        public static Task<string> ShareRefferalLink()
        {
            return PlatformD.Instance.CreateReferralLink();
        }
    }
}
