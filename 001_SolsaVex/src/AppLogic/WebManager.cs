/*
 * Connects the app to its web API through static methods. Each endpoint method builds a URL from
 * BaseURL plus ids, route segments or an encoded filter. It gets the reply text from CallRestAsync
 * (GET) or CallPostAsync (multipart POST) and turns it into model objects with Json.NET. Both
 * transport helpers return an empty string on any failure. Callers test for "" and hand back a
 * freshly constructed object, an empty collection, zero, a default enum value or, in one case,
 * null, instead of throwing. Filter, result and request objects travel as JSON that EncodeForURL
 * turns into escaped Base64, placed either in the path or in the p1 query value.
 */
using SolsaVex.Model;
using SolsaVex.Services.Authontication;
using SolsaVex.ViewModel;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SolsaVex.AppLogic
{
    class WebManager
    {
        #region Web Service Reqeust
        #region All Request private Method
        /// <summary>
        /// Evaluated once by the static initializer from the server URL that PlatformD.Instance
        /// reports, with "/api" appended. Every endpoint method except GetWeatherForecastsAsync
        /// builds on it, so a server URL that changes afterwards is not picked up by this class.
        /// </summary>
        static string BaseURL = PlatformD.Instance.GetServerURL() + "/api";
        public async static Task<ObservableCollection<WeatherForecast>> GetWeatherForecastsAsync()
        {
            // Uses a fixed absolute address instead of BaseURL. Its second argument of true makes
            // it the only request in this class sent with a bearer token.
            string URL = string.Format("{0}/WeatherForecast", "https://service.example/api");
            string data = await CallRestAsync(URL, true);

            // The empty string stands for being offline, a thrown request and a non-2xx reply
            // alike, so the caller gets an empty collection in each of those cases.
            if (data == "")
            {
                return new ObservableCollection<WeatherForecast>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<WeatherForecast>>(data);
            }
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it or learn whether the token reached
        /// the server. The try/catch stops an exception from form building or posting from
        /// escaping, and CallPostAsync's reply text is discarded.
        /// </summary>
        public async static void SendMessagingTokenToServer(string UserID, string MessagingToken, ApplicationType applicationType)
        {
            try
            {
                MultipartFormDataContent form = new MultipartFormDataContent();

                form.Add(new StringContent(UserID), "UserID");
                form.Add(new StringContent(MessagingToken), "MessagingToken");
                // The enum is sent as its ToString text, which for a defined member is its name
                // rather than its number.
                form.Add(new StringContent(applicationType.ToString()), "ApplicationType");

                string URLString = string.Format("{0}/CBMessaging/UpdateToken", BaseURL);
                await CallPostAsync(form, URLString);
            }
            catch (Exception)
            {
            }
        }
        public async static Task<TopicContent> GetTopicContentAsync(ContentType Type, int TopicContentID)
        {
            // Route order is content id first, then the content type formatted by its enum name.
            // For example, id 12 gives .../TopicContents/12/{type name}/SharedTopicContent.
            string URL = string.Format("{0}/TopicContents/{1}/{2}/SharedTopicContent", BaseURL, TopicContentID, Type);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new TopicContent();
            }
            else
            {
                return JsonConvert.DeserializeObject<TopicContent>(data);
            }
        }

        public async static Task<ObservableCollection<Book>> GetBooksAsync(int CourseID)
        {
            // The course id travels as the p1 query value on the CourseBooks route;
            // GetCountCourseBooksAsync reaches the same controller through a path route instead.
            string URL = string.Format("{0}/CourseBooks?p1={1}", BaseURL, CourseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Book>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Book>>(data);
            }
        }

        public async static Task<ObservableCollection<CatagoryClassRooms>> GetCatagorywiseClassRooms()
        {
            string URL = string.Format("{0}/ClassRooms/GetCatagoryWiseClassRooms", BaseURL);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<CatagoryClassRooms>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<CatagoryClassRooms>>(data);
            }
        }

        /// <summary>
        /// A value sent in a URL: its JSON, encoded as standard Base64 and then escaped, since
        /// standard Base64 can contain '/', '+' and '='. For example, the UTF-8 bytes of {"a":1}
        /// encode to eyJhIjoxfQ==, which is sent as eyJhIjoxfQ%3D%3D.
        /// </summary>
        static string EncodeForURL(object Value)
        {
            // Json.NET default settings are used, so null properties are included and names follow
            // the model's own attributes. Any change to the model's shape changes the Base64 text
            // the server must decode.
            return Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Value))));
        }

        /// <summary>
        /// The filter is placed in the URL path, encoded by EncodeForURL.
        /// </summary>
        public async static Task<ObservableCollection<Job>> GetJobsAsync(JobFilters Filter)
        {
            string encodedFilter = EncodeForURL(Filter);
            // Shares the Job/{segment} route with GetJobAsync; the only difference is whether the
            // segment holds Base64 filter text or a numeric id.
            string URL = string.Format("{0}/Job/{1}", BaseURL, encodedFilter);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Job>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Job>>(data);
            }
        }

        public async static Task<Job> GetJobAsync(int JobID)
        {
            // A single job by id on the same route as the filtered list. An empty reply gives a
            // new Job with default property values, not null.
            string URL = string.Format("{0}/Job/{1}", BaseURL, JobID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Job();
            }
            else
            {
                return JsonConvert.DeserializeObject<Job>(data);
            }
        }

        /// <summary>
        /// The Base64 text is sent as an escaped query value, so a '+' in it is not read as a space.
        /// </summary>
        public async static Task<ObservableCollection<Collage>> GetCollegesAsync(CollageFilters Filter)
        {
            string encodedFilter = EncodeForURL(Filter);
            // Here p1 carries an encoded filter, while GetCollageAsync uses p2 on the same route
            // for a single id. ExamResults, Tutor and Institute follow the same p1-for-filter,
            // p2-for-id pattern.
            string URL = string.Format("{0}/Collage?p1={1}", BaseURL, encodedFilter);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Collage>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Collage>>(data);
            }
        }

        public async static Task<Collage> GetCollageAsync(int CollageID)
        {
            // Selects one college by id through p2; an empty reply yields a new Collage with
            // default values rather than null.
            string URL = string.Format("{0}/Collage?p2={1}", BaseURL, CollageID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Collage();
            }
            else
            {
                return JsonConvert.DeserializeObject<Collage>(data);
            }
        }

        public async static Task<ObservableCollection<ExamResult>> GetExamResultsAsync(ExamResultFilters Filter)
        {
            string encodedFilter = EncodeForURL(Filter);
            // Filtered list of exam results, with the filter encoded into p1 as for colleges.
            string URL = string.Format("{0}/ExamResults?p1={1}", BaseURL, encodedFilter);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<ExamResult>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<ExamResult>>(data);
            }
        }

        public async static Task<ExamResult> GetExamResultAsync(int ExamResultID)
        {
            // A single exam result by id through p2; failures produce a default ExamResult.
            string URL = string.Format("{0}/ExamResults?p2={1}", BaseURL, ExamResultID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ExamResult();
            }
            else
            {
                return JsonConvert.DeserializeObject<ExamResult>(data);
            }
        }

        public async static Task<ObservableCollection<Tutor>> GetTutoresAsync(TutorFilters Filter)
        {
            string encodedFilter = EncodeForURL(Filter);
            // Filtered tutor list with the encoded filter in p1.
            string URL = string.Format("{0}/Tutor?p1={1}", BaseURL, encodedFilter);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Tutor>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Tutor>>(data);
            }
        }

        public async static Task<ClassRoom> GetClassRoomAsync(int ClassRoomId)
        {
            // The class room id is a path segment followed by the GetVClassRoom action. For
            // example, id 4 gives .../ClassRooms/4/GetVClassRoom.
            string URL = string.Format("{0}/ClassRooms/{1}/GetVClassRoom", BaseURL, ClassRoomId);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ClassRoom();
            }
            else
            {
                return JsonConvert.DeserializeObject<ClassRoom>(data);
            }
        }

        public async static Task<Tutor> GetTutorAsync(int TutorID)
        {
            // A single tutor by id through p2 on the Tutor route.
            string URL = string.Format("{0}/Tutor?p2={1}", BaseURL, TutorID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Tutor();
            }
            else
            {
                return JsonConvert.DeserializeObject<Tutor>(data);
            }
        }

        public async static Task<ObservableCollection<Institute>> GetInstitutesAsync(InstituteFilters Filter)
        {
            string encodedFilter = EncodeForURL(Filter);
            // Filtered institute list with the encoded filter in p1.
            string URL = string.Format("{0}/Institute?p1={1}", BaseURL, encodedFilter);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Institute>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Institute>>(data);
            }
        }

        public async static Task<Institute> GetInstituteAsync(int InstituteID)
        {
            // A single institute by id through p2.
            string URL = string.Format("{0}/Institute?p2={1}", BaseURL, InstituteID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Institute();
            }
            else
            {
                return JsonConvert.DeserializeObject<Institute>(data);
            }
        }
        /// <summary>
        /// The test result is delivered as a GET whose p1 holds the encoded object. The reply body
        /// is ignored, and as an async void method nothing is reported back to the caller.
        /// </summary>
        public async static void PostTestResult(TestResult Result)
        {
            string encodedResult = EncodeForURL(Result);
            string URL = string.Format("{0}/TestResult?p1={1}", BaseURL, encodedResult);
            await CallRestAsync(URL);
        }

        /// <summary>
        /// The three UploadRatings overloads are chosen at compile time by the rating type, and
        /// each targets its own route. Like PostTestResult, they send the encoded object as p1 of a
        /// GET and discard the reply.
        /// </summary>
        public async static void UploadRatings(CollageRatingInfo Rating)
        {
            string encodedRating = EncodeForURL(Rating);
            string URL = string.Format("{0}/CollageRating?p1={1}", BaseURL, encodedRating);
            await CallRestAsync(URL);
        }

        public async static void UploadRatings(InstituteRatingInfo Rating)
        {
            string encodedRating = EncodeForURL(Rating);
            string URL = string.Format("{0}/InstituteRating?p1={1}", BaseURL, encodedRating);
            await CallRestAsync(URL);
        }

        public async static void UploadRatings(TutorRatingInfo Rating)
        {
            string encodedRating = EncodeForURL(Rating);
            string URL = string.Format("{0}/TutorRating?p1={1}", BaseURL, encodedRating);
            await CallRestAsync(URL);

        }

        public async static Task<Course> GetCourseAsync(int CourseID)
        {
            // A course by id as a path segment; an empty reply yields a default Course.
            string URL = string.Format("{0}/Course/{1}", BaseURL, CourseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Course();
            }
            else
            {
                return JsonConvert.DeserializeObject<Course>(data);
            }
        }
        public async static Task<CourseTopic> GetCourseTopicAsync(int CourseTopicID)
        {
            // A single topic by id uses p2 on CourseTopic, whereas GetCourseTopicsAsync lists
            // topics through p1 on the plural CourseTopics route.
            string URL = string.Format("{0}/CourseTopic?p2={1}", BaseURL, CourseTopicID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new CourseTopic();
            }
            else
            {
                return JsonConvert.DeserializeObject<CourseTopic>(data);
            }
        }

        public async static Task<ObservableCollection<Test>> GetExamsAsync()
        {
            // Built by concatenation, with no parameters; lists all exams.
            string URL = BaseURL + "/Exams";
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Test>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Test>>(data);
            }
        }

        public async static Task<Test> GetExamAsync(int TestID)
        {
            // One exam by id, returned as a Test model.
            string URL = string.Format("{0}/Exams/{1}", BaseURL, TestID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Test();
            }
            else
            {
                return JsonConvert.DeserializeObject<Test>(data);
            }
        }

        public async static Task<ObservableCollection<Course>> GetCoursesAsync()
        {
            // Lists every course through the AllCourses action on the Course route.
            string URL = BaseURL + "/Course/AllCourses";
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Course>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Course>>(data);
            }
        }

        public async static Task<ObservableCollection<Course>> GetClassCoursesAsync(int ClassRoomID)
        {
            // Courses limited to one class room. For example, id 9 gives
            // .../Course/9/GetClassCourses.
            string URL = string.Format("{0}/Course/{1}/GetClassCourses", BaseURL, ClassRoomID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Course>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Course>>(data);
            }
        }

        public async static Task<List<Question>> GetExamQuestionsAsync(int ExamID)
        {
            // Unlike most list methods here, this returns a List rather than an
            // ObservableCollection, and the exam id is appended as p1 by string concatenation.
            string URL = BaseURL + "/TestMCQ?p1=" + ExamID.ToString();
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new List<Question>();
            }
            else
            {
                return JsonConvert.DeserializeObject<List<Question>>(data);
            }
        }

        public async static Task<Question> GetRandomQuestionAsync(int CourseID)
        {
            // One random question for a course. An empty reply gives a new Question with default
            // values, which callers receive instead of an error.
            string URL = string.Format("{0}/RandomMCQ/{1}", BaseURL, CourseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Question();
            }
            else
            {
                return JsonConvert.DeserializeObject<Question>(data);
            }
        }

        public async static Task<Question> GetRandomTopicQuestionAsync(int TopicID, int CourseID)
        {
            // The topic comes first and the course second. For example, topic 3 and course 7 give
            // .../RandomMCQ/3/7, while the one-segment form in GetRandomQuestionAsync takes only
            // the course.
            string URL = string.Format("{0}/RandomMCQ/{1}/{2}", BaseURL, TopicID, CourseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Question();
            }
            else
            {
                return JsonConvert.DeserializeObject<Question>(data);
            }
        }
        public async static Task<ObservableCollection<CourseTopic>> GetCourseTopicsAsync(int CourseID)
        {
            // All topics of a course, passed as p1 on the plural route.
            string URL = string.Format("{0}/CourseTopics?p1={1}", BaseURL, CourseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<CourseTopic>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<CourseTopic>>(data);
            }
        }

        /// <summary>
        /// Every failure path returns "", never null: no network, a thrown request, an error status
        /// or an unreadable body. Callers treat "" as "nothing came back" and substitute an empty
        /// default object.
        /// </summary>
        public async static Task<string> CallRestAsync(string URLString, bool bUseAuthorization = false)
        {
            string JSONResponse = "";
            // Checked before any client is created; when it reports no network, "" is returned at
            // once and no request is attempted.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    // A new HttpClient is created on each call and disposed with its response.
                    using HttpClient Client = new HttpClient();

                    // The token is read from B2CAuthService.CurrentUser at call time, so it is
                    // whatever access token that user holds at that moment.
                    if (bUseAuthorization)
                        Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", B2CAuthService.CurrentUser.AccessToken);

                    using HttpResponseMessage Response = await Client.GetAsync(URLString);

                    // A non-2xx status leaves JSONResponse as "", so the body of an error reply is
                    // not passed on.
                    if (Response.IsSuccessStatusCode)
                        JSONResponse = await Response.Content.ReadAsStringAsync();
                }
                catch { }
            }
            // Exceptions from creating the client, sending, or reading the body are all swallowed
            // by the empty catch above, so this line is reached on every path.
            return JSONResponse;
        }
        /// <summary>
        /// Returns "" when the device is offline, when the request throws, or when the status is
        /// not a success code. The response body is returned only for 2xx responses, as in
        /// CallRestAsync.
        /// </summary>
        public async static Task<string> CallPostAsync(MultipartFormDataContent content, string URLString)
        {
            string JSONResponse = "";
            // Connectivity here comes from Plugin.Connectivity, whereas CallRestAsync asks
            // NetworkInterface, so the two helpers use different checks.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    using var client = new HttpClient();

                    // No authorization header is set on posts; the multipart content is supplied
                    // by the caller.
                    using var response = await client.PostAsync(URLString, content);
                    if (response.IsSuccessStatusCode)
                    {
                        // The body is read by blocking on .Result instead of being awaited. An
                        // exception from it is caught by the same empty catch and leaves "".
                        JSONResponse = response.Content.ReadAsStringAsync().Result;

                    }
                }
                catch { }
            }
            return JSONResponse;
        }

        public async static Task<Benifit> GetLatestBenifit()
        {
            // Uses the same endpoint as GetBenifitsAsync but keeps only one element.
            string URL = BaseURL + "/Benifit";
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new Benifit();
            }

            // The first element of the returned list is treated as the latest, so which one counts
            // as latest depends on the order the server sends. For example, a reply of [A, B]
            // yields A, and [] yields a new Benifit.
            List<Benifit> Benifits = JsonConvert.DeserializeObject<List<Benifit>>(data);
            if (Benifits.Count == 0)
            {
                return new Benifit();
            }

            return Benifits[0];
        }

        public async static Task<ObservableCollection<Benifit>> GetBenifitsAsync()
        {
            string URL = BaseURL + "/Benifit";
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<Benifit>();
            }

            // An empty JSON array is replaced by a new empty collection, so the caller sees the
            // same result as when the request fails.
            ObservableCollection<Benifit> Benifits = JsonConvert.DeserializeObject<ObservableCollection<Benifit>>(data);
            if (Benifits.Count == 0)
            {
                return new ObservableCollection<Benifit>();
            }

            return Benifits;
        }

        /// <summary>
        /// Search is put into the path escaped, so characters such as '/', '?' or '#' in it stay
        /// part of the search text.
        /// </summary>
        public async static Task<ObservableCollection<ClassRoom>> SearchClassRoomsAsync(string Search)
        {
            // An empty Search gives the segment-less path .../ClassRooms//VClasses, and a null
            // Search makes EscapeDataString throw before any request is made.
            string URL = string.Format("{0}/ClassRooms/{1}/VClasses", BaseURL, Uri.EscapeDataString(Search));


            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<ClassRoom>();
            }

            // A successful reply with no items is turned into a new empty collection, matching the
            // failure case.
            ObservableCollection<ClassRoom> obsClassRooms = JsonConvert.DeserializeObject<ObservableCollection<ClassRoom>>(data);
            if (obsClassRooms.Count == 0)
            {
                return new ObservableCollection<ClassRoom>();
            }

            return obsClassRooms;

        }

        public async static Task<ObservableCollection<ClassRoom>> GetClassRoomsAsync(string userid)
        {
            // The user id is placed in the path as given, without escaping.
            string URL = string.Format("{0}/ClassRooms/{1}", BaseURL, userid);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                // Unlike the other list methods, a failed request returns null rather than an
                // empty collection, so callers must check for null. A successful empty reply still
                // gives an empty collection.
                return null;
            }

            ObservableCollection<ClassRoom> ClassRooms = JsonConvert.DeserializeObject<ObservableCollection<ClassRoom>>(data);
            if (ClassRooms.Count == 0)
            {
                return new ObservableCollection<ClassRoom>();
            }

            return ClassRooms;

        }


        /// <summary>
        /// This is a GET, even though the name reads as a post. The request is Base64 in the path,
        /// encoded by EncodeForURL. An empty reply maps to NotEnrolled here,
        /// whereas GetClassEnrollmentStatusAsync maps it to Unknown.
        /// </summary>
        public async static Task<ClassEnrollmentStatus> PostClassRequestSendingAsync(ClassJoinRequst joinRequest)
        {
            string encodedData = EncodeForURL(joinRequest);
            string URL = string.Format("{0}/ClassRooms/{1}/PostClassJoinRequst", BaseURL, encodedData);
            string data = await CallRestAsync(URL);

            // Uses string.IsNullOrEmpty where other methods compare with "". Both behave alike for
            // the "" that CallRestAsync returns on failure.
            return string.IsNullOrEmpty(data) ? ClassEnrollmentStatus.NotEnrolled : JsonConvert.DeserializeObject<ClassEnrollmentStatus>(data);
        }
        //Indivisual ClassRoom
        public async static Task<ObservableCollection<ClassTask>> GetClassTaskAsync(int ClassRoomID)
        {
            // Tasks of one class room; an empty reply and an empty array both give a new empty
            // collection.
            string URL = string.Format("{0}/ClassTasks/{1}", BaseURL, ClassRoomID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<ClassTask>();
            }

            ObservableCollection<ClassTask> ClassTasks = JsonConvert.DeserializeObject<ObservableCollection<ClassTask>>(data);
            if (ClassTasks.Count == 0)
            {
                return new ObservableCollection<ClassTask>();
            }

            return ClassTasks;
        }

        public async static Task<ClassTask> GetClassTaskNotificationAsync(int ClassTaskID)
        {
            // The task id is followed by the Notification action. An empty reply gives a default
            // ClassTask.
            string URL = string.Format("{0}/ClassTasks/{1}/Notification", BaseURL, ClassTaskID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ClassTask();
            }

            return JsonConvert.DeserializeObject<ClassTask>(data);
        }
        public async static Task<ClassEnrollmentStatus> GetClassEnrollmentStatusAsync(int ClassRoomID, string userid)
        {
            // A null or empty user id returns Unknown without any network call.
            if (string.IsNullOrEmpty(userid)) return ClassEnrollmentStatus.Unknown;
            // Route is class room id then user id. For example, class room 5 and user "u1" give
            // .../ClassRooms/5/u1.
            string URL = string.Format("{0}/ClassRooms/{1}/{2}", BaseURL, ClassRoomID, userid);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return ClassEnrollmentStatus.Unknown;
            }

            // Json.NET reads the enum from either its number or its name in the reply.
            return JsonConvert.DeserializeObject<ClassEnrollmentStatus>(data);
        }

        public async static Task<int> GetCountCourseBooksAsync(int courseID)
        {
            // Zero is returned both on failure and for a real count of zero, so a caller cannot
            // tell the two apart.
            string URL = string.Format("{0}/CourseBooks/{1}/TotalBook", BaseURL, courseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return 0;
            }

            return JsonConvert.DeserializeObject<int>(data);
        }

        public async static Task<int> GetCountCourseQuestionsAsync(int courseID)
        {
            // Same convention as the book count: a failed request and a course with no questions
            // both give 0.
            string URL = string.Format("{0}/TestMCQ/{1}/TotalQuestion", BaseURL, courseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return 0;
            }

            return JsonConvert.DeserializeObject<int>(data);
        }

        /// <summary>
        /// The caller builds the multipart content, and this method only chooses the route. A
        /// failed post, an empty reply or JSON that throws during parsing all fall through to a new
        /// Submission.
        /// </summary>
        public async static Task<Submission> PostSubmissionAsync(MultipartFormDataContent content)
        {
            try
            {
                string URLString = string.Format("{0}/Submissions/PostClassTaskSubmission", BaseURL);
                string data = await CallPostAsync(content, URLString);
                if (data != "")
                {
                    return JsonConvert.DeserializeObject<Submission>(data);
                }
            }
            catch (Exception)
            {
            }
            return new Submission();
        }

        internal async static Task<Submission> GetSubmissionAsync(string userIdentifier, int classTaskID, int classRoomID)
        {
            // Path order is user, class task, then class room. For example, "u1", 8 and 5 give
            // .../Submissions/u1/8/5/GetSubmissions.
            string URLString = string.Format("{0}/Submissions/{1}/{2}/{3}/GetSubmissions", BaseURL, userIdentifier, classTaskID, classRoomID);
            string data = await CallRestAsync(URLString);
            if (data == "")
            {
                return new Submission();

            }
            return JsonConvert.DeserializeObject<Submission>(data);
        }

        internal async static Task<ObservableCollection<CourseTopic>> GetCourseContentAsync(int CourseID)
        {
            // Asks the TopicContents route for a course's content but parses the reply as
            // CourseTopic objects.
            string URL = string.Format("{0}/TopicContents/{1}/CourseTopicContents", BaseURL, CourseID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<CourseTopic>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<CourseTopic>>(data);
            }
        }

        internal async static Task<string> GetServerStatusAsync()
        {
            // The reply text is returned unparsed; "" means no successful reply arrived.
            string URL = string.Format("{0}/Course/WekUpServer", BaseURL);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return "";
            }
            return data;
        }

        public async static Task<CreaterInfo> GetOrganizationAboutAsync(int classRoomID)
        {
            // Information about the creator of a class room; failures give a default CreaterInfo.
            string URL = string.Format("{0}/ClassRooms/{1}/GetCreater", BaseURL, classRoomID);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new CreaterInfo();
            }
            return JsonConvert.DeserializeObject<CreaterInfo>(data);
        }

        public async static Task<ObservableCollection<ClassRoom>> GetTypeRelatedClassRoomS(ClassRoomCategories Type)
        {
            // The category enum is formatted into the path by its name.
            string URL = string.Format("{0}/ClassRooms/{1}/GetTypeRelatedClassRoomS", BaseURL, Type);
            string data = await CallRestAsync(URL);

            if (data == "")
            {
                return new ObservableCollection<ClassRoom>();
            }
            else
            {
                return JsonConvert.DeserializeObject<ObservableCollection<ClassRoom>>(data);
            }
        }

        /// <summary>
        /// The parent and child ids are sent as two multipart fields. A failed post returns 0, and
        /// otherwise the reply is read as an int.
        /// </summary>
        public async static Task<int> PostParentRequest(string ParentB2CID, string ChildB2CID)
        {
            string URLString = string.Format("{0}/ParentChildInfoes", BaseURL);
            MultipartFormDataContent Form = new MultipartFormDataContent();
            Form.Add(new StringContent(ParentB2CID), "ParentB2CID");
            Form.Add(new StringContent(ChildB2CID), "ChildB2CID");
            string data = await CallPostAsync(Form, URLString);
            if (data == "")
            {
                return 0;
            }
            else
            {
                return JsonConvert.DeserializeObject<int>(data);
            }
        }



        #endregion
        #endregion
    }
}
