// Stand-in for the SolsaVex back end: the REST API under /api that the app's WebManager calls, written from
// WebManager's calls and the app's models. Seeded from data.json; writes stay in memory while it runs.
// Start: dotnet run --project stubs/Server   (http://127.0.0.1:5080 unless --urls or ASPNETCORE_URLS says otherwise)
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.StaticFiles;
using SolsaVexServer;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
Db db = Db.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
var api = app.MapGroup("/api");

// Files under /Files/ are stored by relative URL and answered as absolute URLs on the host the app called.
IResult Json(HttpContext c, object o) =>
    Results.Text(JsonSerializer.Serialize(o, Db.Out).Replace("\"/Files/", $"\"{c.Request.Scheme}://{c.Request.Host}/Files/"),
        "application/json; charset=utf-8");
IResult One(HttpContext c, object o) => o == null ? Results.NotFound() : Json(c, o);
IResult Bare(int value) => Results.Text(value.ToString(), "application/json");
string Query(HttpContext c, string key) => c.Request.Query[key].ToString();
int QueryInt(HttpContext c, string key) => int.TryParse(Query(c, key), out int value) ? value : 0;

// The app sends Base64 of JSON escaped; in a path value an escaped '/' arrives still escaped.
T Decode<T>(string base64) where T : class
{
    try { return JsonSerializer.Deserialize<T>(Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(base64))), Db.In); }
    catch (Exception) { return null; }
}

// Empty filter = no constraint; otherwise a case-insensitive substring match.
bool Like(string field, string filter) =>
    string.IsNullOrWhiteSpace(filter) || (field ?? "").Contains(filter.Trim(), StringComparison.OrdinalIgnoreCase);
// A list filter ("C#, SQL", "Physics, Chemistry") matches when any of its parts does.
bool LikeAny(string field, string filter)
{
    var parts = (filter ?? "").Split(',', ';').Select(x => x.Trim()).Where(x => x != "").ToList();
    return parts.Count == 0 || parts.Any(x => Like(field, x));
}
// A job's place matches a typed place ("Pune", "Maharashtra") or an address that names its city ("12 FC Road, Pune, India").
bool NearJob(string jobLocation, string filter) =>
    Like(jobLocation, filter) || (filter ?? "").Split(',').Any(x => x.Trim().Equals((jobLocation ?? "").Split(',')[0].Trim(), StringComparison.OrdinalIgnoreCase));
int Next<T>(List<T> list, Func<T, int> id) => list.Count == 0 ? 1 : list.Max(id) + 1;

// ---- Messaging token, parent link --------------------------------------------------------------------------------
api.MapPost("/CBMessaging/UpdateToken", async (HttpContext c) =>
{
    var form = await c.Request.ReadFormAsync();
    var token = new TokenRecord { UserID = form["UserID"], MessagingToken = form["MessagingToken"], ApplicationType = form["ApplicationType"] };
    lock (db)
    {
        db.MessagingTokens.RemoveAll(x => x.UserID == token.UserID && x.ApplicationType == token.ApplicationType);
        db.MessagingTokens.Add(token);
    }
    return Json(c, token);
});
// Not called by the app: the tokens a push to the member (?p1 = UserID) would go to.
api.MapGet("/CBMessaging/Tokens", (HttpContext c) =>
{
    lock (db)
        return Json(c, db.MessagingTokens.Where(x => x.UserID == Query(c, "p1")).ToList());
});

api.MapPost("/ParentChildInfoes", async (HttpContext c) =>
{
    var form = await c.Request.ReadFormAsync();
    string parent = form["ParentB2CID"], child = form["ChildB2CID"];
    if (string.IsNullOrEmpty(parent) || string.IsNullOrEmpty(child))
        return Results.BadRequest();
    lock (db)
    {
        var link = db.ParentChildInfoes.FirstOrDefault(x => x.ParentB2CID == parent && x.ChildB2CID == child);
        if (link == null)
            db.ParentChildInfoes.Add(link = new ParentChildInfo { ParentChildInfoID = Next(db.ParentChildInfoes, x => x.ParentChildInfoID), ParentB2CID = parent, ChildB2CID = child });
        return Bare(link.ParentChildInfoID);
    }
});

// ---- Jobs ----------------------------------------------------------------------------------------------------------
api.MapGet("/Job/{id:int}", (HttpContext c, int id) => One(c, db.Jobs.FirstOrDefault(x => x.JobID == id)));
api.MapGet("/Job/{filter}", (HttpContext c, string filter) =>
{
    var f = Decode<JobFilters>(filter) ?? new JobFilters();
    return Json(c, db.Jobs.Where(x => LikeAny(x.SkillSetRequired, f.Skill) && NearJob(x.Location, f.Location)
            && (f.Expirience <= 0 || x.ExpirienceNeeded <= f.Expirience)
            && Like(x.Position, f.Position) && Like(x.CompanyName, f.Company) && (!f.IsInternship || x.IsInternship))
        .OrderByDescending(x => x.Time));
});

// ---- Colleges, institutes, tutors (?p1 = Base64 filter, ?p2 = id) and their ratings --------------------------------
IResult Places<T>(HttpContext c, List<T> list, Func<T, int> id, Func<T, PlaceFilters, bool> match) where T : Rated
{
    lock (db)
    {
        if (c.Request.Query.ContainsKey("p2"))
            return One(c, list.FirstOrDefault(x => id(x) == QueryInt(c, "p2")));
        var f = Decode<PlaceFilters>(Query(c, "p1")) ?? new PlaceFilters();
        return Json(c, list.Where(x => Like(x.Name, f.Name) && Like(x.Address, f.Location) && match(x, f)).OrderBy(x => x.Name).ToList());
    }
}
api.MapGet("/Collage", (HttpContext c) => Places(c, db.Collages, x => x.CollageID, (x, f) => LikeAny(x.Description, f.Department)));
api.MapGet("/Institute", (HttpContext c) => Places(c, db.Institutes, x => x.InstituteID, (x, f) => LikeAny(x.Description, f.Course)));
api.MapGet("/Tutor", (HttpContext c) => Places(c, db.Tutors, x => x.TutorID, (x, f) => LikeAny(x.Description, f.Subject)));

IResult Rate<T>(HttpContext c, List<T> list, Func<T, int> id, Func<RatingInfo, int> ratedId) where T : Rated
{
    var info = Decode<RatingInfo>(Query(c, "p1"));
    lock (db)
    {
        var place = info == null ? null : list.FirstOrDefault(x => id(x) == ratedId(info));
        if (place == null || info.NewRating <= 0)
            return Results.BadRequest();
        place.UpdateRatings(info.PreviousRating, info.NewRating);
        return Json(c, place);
    }
}
api.MapGet("/CollageRating", (HttpContext c) => Rate(c, db.Collages, x => x.CollageID, x => x.CollageID));
api.MapGet("/InstituteRating", (HttpContext c) => Rate(c, db.Institutes, x => x.InstituteID, x => x.InstituteID));
api.MapGet("/TutorRating", (HttpContext c) => Rate(c, db.Tutors, x => x.TutorID, x => x.TutorID));

// ---- Exams, results, questions ------------------------------------------------------------------------------------
api.MapGet("/Exams", (HttpContext c) => Json(c, db.Exams));
api.MapGet("/Exams/{id:int}", (HttpContext c, int id) => One(c, db.Exams.FirstOrDefault(x => x.TestID == id)));
api.MapGet("/TestMCQ", (HttpContext c) =>
{
    var exam = db.Exams.FirstOrDefault(x => x.TestID == QueryInt(c, "p1"));
    return Json(c, exam == null ? new List<Question>() : exam.QuestionIDs.Select(id => db.Questions.First(x => x.MCQuestionID == id)).ToList());
});
api.MapGet("/TestMCQ/{courseId:int}/TotalQuestion", (int courseId) => Bare(db.Questions.Count(x => x.CourseID == courseId)));
IResult Pick(HttpContext c, List<Question> bank) => Json(c, bank.Count == 0 ? new Question() : bank[Random.Shared.Next(bank.Count)]);
api.MapGet("/RandomMCQ/{courseId:int}", (HttpContext c, int courseId) =>
    Pick(c, db.Questions.Where(x => x.CourseID == courseId).ToList()));
api.MapGet("/RandomMCQ/{topicId:int}/{courseId:int}", (HttpContext c, int topicId, int courseId) =>
    Pick(c, db.Questions.Where(x => x.CourseTopicID == topicId && x.CourseID == courseId).ToList()));

// Kept once per (TestID, StudentID), so repeated posts of the same exam don't count twice; mock exams (TestID 0) all kept.
api.MapGet("/TestResult", (HttpContext c) =>
{
    var result = Decode<TestResult>(Query(c, "p1"));
    if (result == null)
        return Results.BadRequest();
    lock (db)
    {
        var earlier = result.TestID == 0 ? null : db.TestResults.FirstOrDefault(x => x.TestID == result.TestID && x.StudentID == result.StudentID);
        if (earlier != null)
            return Json(c, earlier);
        result.ResultID = Next(db.TestResults, x => x.ResultID);
        db.TestResults.Add(result);
        return Json(c, result);
    }
});

api.MapGet("/ExamResults", (HttpContext c) =>
{
    if (c.Request.Query.ContainsKey("p2"))
        return One(c, db.ExamResults.FirstOrDefault(x => x.ExamResultID == QueryInt(c, "p2")));
    var f = Decode<PlaceFilters>(Query(c, "p1")) ?? new PlaceFilters();
    return Json(c, db.ExamResults.Where(x => Like(x.ExamTitle, f.ExamTitle)).OrderByDescending(x => x.ExamResultID));
});

// ---- Courses, topics, contents, books -----------------------------------------------------------------------------
api.MapGet("/Course/WekUpServer", () => Results.Text("SolsaVex_Server", "text/plain"));
api.MapGet("/Course/AllCourses", (HttpContext c) => Json(c, db.Courses));
api.MapGet("/Course/{id:int}", (HttpContext c, int id) => One(c, db.Courses.FirstOrDefault(x => x.CourseID == id)));
api.MapGet("/Course/{classRoomId:int}/GetClassCourses", (HttpContext c, int classRoomId) =>
{
    var room = db.ClassRooms.FirstOrDefault(x => x.ClassRoomID == classRoomId);
    return Json(c, room == null ? new List<Course>() : room.CourseIDs.Select(id => db.Courses.FirstOrDefault(x => x.CourseID == id)).Where(x => x != null).ToList());
});
List<CourseTopic> Topics(int courseId) => db.CourseTopics.Where(x => x.CourseID == courseId).OrderBy(x => x.CourseTopicID).ToList();
api.MapGet("/CourseTopics", (HttpContext c) => Json(c, Topics(QueryInt(c, "p1"))));
api.MapGet("/TopicContents/{courseId:int}/CourseTopicContents", (HttpContext c, int courseId) => Json(c, Topics(courseId)));
api.MapGet("/CourseTopic", (HttpContext c) => One(c, db.CourseTopics.FirstOrDefault(x => x.CourseTopicID == QueryInt(c, "p2"))));
api.MapGet("/TopicContents/{id:int}/{type}/SharedTopicContent", (HttpContext c, int id, string type) =>
    One(c, db.TopicContents.FirstOrDefault(x => x.TopicContentID == id
        && (x.Type.ToString().Equals(type, StringComparison.OrdinalIgnoreCase) || ((int)x.Type).ToString() == type))));
api.MapGet("/CourseBooks", (HttpContext c) => Json(c, db.Books.Where(x => x.CourseID == QueryInt(c, "p1"))));
api.MapGet("/CourseBooks/{courseId:int}/TotalBook", (int courseId) => Bare(db.Books.Count(x => x.CourseID == courseId)));

// Newest first: the dashboard banner shows element 0.
api.MapGet("/Benifit", (HttpContext c) => Json(c, db.Benifits.OrderByDescending(x => x.Date)));

// ---- Classrooms ---------------------------------------------------------------------------------------------------
ClassRoom Room(string id) => db.ClassRooms.FirstOrDefault(x => x.ClassRoomID.ToString() == id);
int Members(ClassRoom room) => db.Enrollments.Count(x => x.ClassRoomID == room.ClassRoomID && x.Status == ClassEnrollmentStatus.Enrolled);
List<ClassRoom> Category(ClassRoomCategories category) => category switch
{
    ClassRoomCategories.Trending => db.ClassRooms.Where(x => Members(x) > 0).OrderByDescending(Members).ToList(),
    ClassRoomCategories.NewInMarcket => db.ClassRooms.OrderByDescending(x => x.ModifiedDate).ToList(),
    ClassRoomCategories.Free => db.ClassRooms.Where(x => x.Type == ClassRoomType.Free).ToList(),
    _ => new List<ClassRoom>()   // RecentlyViewed and Result are known only to the phone
};
IResult Search(HttpContext c, string text) =>
    Json(c, db.ClassRooms.Where(x => Like(x.Name, Uri.UnescapeDataString(text))).OrderBy(x => x.Name));
// Enrolled for Free and PaidAndAutoManaged rooms, EnrollmentPending for OrganizationManaged ones (awaiting approval).
IResult Join(string request)
{
    var join = Decode<ClassJoinRequst>(request);
    var room = join == null ? null : db.ClassRooms.FirstOrDefault(x => x.ClassRoomID == join.ClassRoomId);
    if (room == null || string.IsNullOrEmpty(join.UserUniqueId))
        return Bare((int)ClassEnrollmentStatus.NotEnrolled);
    lock (db)
    {
        var member = db.Enrollments.FirstOrDefault(x => x.ClassRoomID == room.ClassRoomID && x.UserID == join.UserUniqueId);
        if (member == null)
            db.Enrollments.Add(member = new Enrollment
            {
                ClassRoomID = room.ClassRoomID, UserID = join.UserUniqueId,
                Status = room.Type == ClassRoomType.OrganizationManaged ? ClassEnrollmentStatus.EnrollmentPending : ClassEnrollmentStatus.Enrolled
            });
        return Bare((int)member.Status);
    }
}

api.MapGet("/ClassRooms/GetCatagoryWiseClassRooms", (HttpContext c) =>
{
    lock (db)
        return Json(c, new[] { ClassRoomCategories.Trending, ClassRoomCategories.NewInMarcket, ClassRoomCategories.Free }
            .Select(x => new { CatagoryHeader = x, ClassRoomList = Category(x).Take(3).ToList() })
            .Where(x => x.ClassRoomList.Count > 0).ToList());
});
api.MapGet("/ClassRooms/{category}/GetTypeRelatedClassRoomS", (HttpContext c, string category) =>
{
    lock (db)
        return Json(c, Enum.TryParse(category, true, out ClassRoomCategories value) ? Category(value) : new List<ClassRoom>());
});
// The member's rooms, enrolled or pending (the phone drops any room missing here from its own list).
api.MapGet("/ClassRooms/{userId}", (HttpContext c, string userId) =>
{
    lock (db)
        return Json(c, db.ClassRooms.Where(r => db.Enrollments.Any(x => x.ClassRoomID == r.ClassRoomID && x.UserID == userId
            && x.Status != ClassEnrollmentStatus.NotEnrolled)).ToList());
});
api.MapGet("/ClassRooms/{id}/GetVClassRoom", (HttpContext c, string id) => One(c, Room(id)));
api.MapGet("/ClassRooms/{search}/VClasses", (HttpContext c, string search) => Search(c, search));
api.MapGet("/ClassRooms/{request}/PostClassJoinRequst", (string request) => Join(request));
api.MapGet("/ClassRooms/{id}/GetCreater", (HttpContext c, string id) =>
{
    var room = Room(id);
    if (room == null)
        return Results.NotFound();
    lock (db)
    {
        var rooms = db.ClassRooms.Where(x => x.CreaterName == room.CreaterName).ToList();
        return Json(c, new
        {
            room.CreaterName,
            TotalCourses = rooms.SelectMany(x => x.CourseIDs).Distinct().Count(),
            TotalMembers = db.Enrollments.Where(x => x.Status == ClassEnrollmentStatus.Enrolled && rooms.Any(r => r.ClassRoomID == x.ClassRoomID))
                .Select(x => x.UserID).Distinct().Count()
        });
    }
});
api.MapGet("/ClassRooms/{id}/{userId}", (string id, string userId) =>
{
    if (Room(id) == null)
        return Bare((int)ClassEnrollmentStatus.Unknown);
    lock (db)
        return Bare((int)(db.Enrollments.FirstOrDefault(x => x.ClassRoomID.ToString() == id && x.UserID == userId)?.Status ?? ClassEnrollmentStatus.NotEnrolled));
});

// ---- Class tasks and submissions ----------------------------------------------------------------------------------
api.MapGet("/ClassTasks/{classRoomId:int}", (HttpContext c, int classRoomId) =>
    Json(c, db.ClassTasks.Where(x => x.ClassRoomID == classRoomId).OrderByDescending(x => x.Date).ToList()));
api.MapGet("/ClassTasks/{id:int}/Notification", (HttpContext c, int id) => One(c, db.ClassTasks.FirstOrDefault(x => x.ClassTaskID == id)));

api.MapPost("/Submissions/PostClassTaskSubmission", async (HttpContext c) =>
{
    var form = await c.Request.ReadFormAsync();
    var file = form.Files["File"];
    string member = form["MemberID"];
    int taskId = int.TryParse(form["classTaskID"], out int value) ? value : 0;
    if (file == null || string.IsNullOrEmpty(member) || !db.ClassTasks.Any(x => x.ClassTaskID == taskId))
        return Results.BadRequest();
    using var bytes = new MemoryStream();
    await file.CopyToAsync(bytes);
    string name = Path.GetFileName(file.FileName);
    lock (db)
    {
        // One submission per member and task: a new upload (SubmissionID != 0 or not) replaces the earlier one.
        var submission = db.Submissions.FirstOrDefault(x => x.MemberID == member && x.ClassTaskID == taskId);
        if (submission == null)
            db.Submissions.Add(submission = new Submission { SubmissionID = Next(db.Submissions, x => x.SubmissionID), ClassTaskID = taskId, MemberID = member });
        else
            db.Blobs.Remove($"submissions/{submission.SubmissionID}/{submission.FileName}");
        submission.FileName = name;
        submission.URL = $"/Files/submissions/{submission.SubmissionID}/{Uri.EscapeDataString(name)}";
        submission.Date = DateTime.Now;
        submission.Mark = 0;
        submission.Comment = form["Comment"];
        db.Blobs[$"submissions/{submission.SubmissionID}/{name}"] = bytes.ToArray();
        return Json(c, submission);
    }
});
// Never null: without a submission the answer is an empty one.
api.MapGet("/Submissions/{userId}/{classTaskId:int}/{classRoomId:int}/GetSubmissions", (HttpContext c, string userId, int classTaskId, int classRoomId) =>
{
    lock (db)
        return Json(c, db.Submissions.FirstOrDefault(x => x.MemberID == userId && x.ClassTaskID == classTaskId)
            ?? new Submission { ClassTaskID = classTaskId, MemberID = userId });
});
// Not called by the app: the teacher marks a submission on the website (?p1 = mark, ?p2 = comment).
api.MapPost("/Submissions/{id:int}/Mark", (HttpContext c, int id) =>
{
    lock (db)
    {
        var submission = db.Submissions.FirstOrDefault(x => x.SubmissionID == id);
        if (submission == null)
            return Results.NotFound();
        submission.Mark = QueryInt(c, "p1");
        submission.Comment = Query(c, "p2");
        return Json(c, submission);
    }
});

app.MapGet("/Files/{**path}", (string path) =>
{
    lock (db)
    {
        if (!db.Blobs.TryGetValue(path, out byte[] content))
            return Results.NotFound();
        return Results.File(content, new FileExtensionContentTypeProvider().TryGetContentType(path, out string type) ? type : "application/octet-stream");
    }
});

app.Run();
