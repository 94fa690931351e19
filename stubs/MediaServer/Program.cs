/*
 * Stand-in for the media service (/MediaService.asmx) and the controller (/Controller.asmx), with
 * the static Skins, Images and Medias folders. Data comes from data.json beside it; progress,
 * answers and completions are kept in memory; each logged action is printed as one line.
 * Usage: dotnet MediaServer.dll --urls http://127.0.0.1:PORT
 */
using System.ServiceModel;
using System.Text.Json;
using com.fenrevio.android.objects.MediaAPI;
using SoapCore;

// Both SOAP services are built once as singletons and share the one Data object read from
// data.json at start. MediaService keys its in-memory series progress, answers and completions by
// the user name, a bar and an ID, all under one lock. Authenticate answers a user it cannot match
// with an empty AccountID and UserGID rather than a fault.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.Services.AddSoapCore();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton(JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), new JsonSerializerOptions { PropertyNameCaseInsensitive = true }));
builder.Services.AddSingleton<MediaService>();
builder.Services.AddSingleton<ControllerService>();
var app = builder.Build();
app.UseStaticFiles();
((IApplicationBuilder)app).UseSoapEndpoint<MediaService>("/MediaService.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
((IApplicationBuilder)app).UseSoapEndpoint<ControllerService>("/Controller.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Run();

public class Data
{
    public List<DeviceData> Devices { get; set; } = new();
    public List<UserData> Users { get; set; } = new();
    public List<CategoryData> Categories { get; set; } = new();
    public List<MediaData> Media { get; set; } = new();
    public List<ExamData> Exams { get; set; } = new();
    public Dictionary<string, string> AudioImages { get; set; } = new();
}

public class DeviceData { public string Email { get; set; } public string Key { get; set; } public string UserName { get; set; } public string UserPass { get; set; } public bool RequireLogin { get; set; } }
public class UserData { public string UserName { get; set; } public string Password { get; set; } public string AccountID { get; set; } public string UserGID { get; set; } }
public class CategoryData { public string GID { get; set; } public string Name { get; set; } public string Icon { get; set; } public string Parent { get; set; } = ""; }

public class MediaData
{
    public string GID { get; set; }
    public string Title { get; set; }
    public string Icon { get; set; }
    public int Type { get; set; }
    public string Storage { get; set; }
    public string FileName { get; set; }
    public bool RequiredAccept { get; set; }
    public bool Required { get; set; }
    public string[] ClosedCaptions { get; set; } = new string[0];
    public string Category { get; set; } = "";
    // Series: its items' GIDs, and whether a user may open items past the furthest reached.
    public string[] Items { get; set; } = new string[0];
    public bool CanContinuePast { get; set; }
}

public class ExamData
{
    public string GID { get; set; }
    public bool ShowScore { get; set; }
    // The share of right answers, in percent, that lets the user go on after the exam.
    public int PassPercent { get; set; }
    public List<QuestionData> Questions { get; set; } = new();
}

public class QuestionData { public string ID { get; set; } public string Text { get; set; } public string Right { get; set; } public List<CAnswer> Answers { get; set; } = new(); }

[ServiceContract(Namespace = "http://tempuri.org/")]
public class ControllerService(Data data, IHttpContextAccessor http)
{
    // The media server is this one, at the address the tablet reached it on.
    [OperationContract]
    public CDeviceInfo GetDeviceInfo2(string name, string pass, string device, string version)
    {
        DeviceData found = data.Devices.FirstOrDefault(d => d.Email == name && d.Key == pass);
        if (found == null) return new CDeviceInfo { Device = "", Port = "", Server = "", UserName = "", UserPass = "" };
        var connection = http.HttpContext.Connection;
        return new CDeviceInfo { Device = device, Server = connection.LocalIpAddress.ToString(), Port = connection.LocalPort.ToString(), UserName = found.UserName, UserPass = found.UserPass, RequireLogin = found.RequireLogin };
    }
}

[ServiceContract(Namespace = "http://tempuri.org/")]
public class MediaService(Data data)
{
    readonly object gate = new();
    readonly Dictionary<string, int> seriesProgress = new();
    readonly Dictionary<string, string> answers = new();
    readonly HashSet<string> completed = new();

    UserData Match(CUser user) => data.Users.FirstOrDefault(u => u.UserName == user?.UserName && u.Password == user?.Password);
    UserData Known(CUser user) => Match(user) ?? throw new FaultException("Unknown user");

    CMedia Media(MediaData m) => new CMedia
    {
        MediaGID = m.GID, MediaTitle = m.Title, MediaIcon = m.Icon, MediaType = m.Type, MediaStorage = m.Storage,
        MediaFileName = m.FileName, IsRequiredAccept = m.RequiredAccept, ClosedCaptions = m.ClosedCaptions,
        ParentID = data.Media.FirstOrDefault(s => s.Items.Contains(m.GID))?.GID ?? ""
    };

    MediaData Find(string mediaID) => data.Media.FirstOrDefault(m => m.GID == mediaID) ?? throw new FaultException("Unknown media " + mediaID);
    ExamData Exam(string mediaID) => data.Exams.FirstOrDefault(e => e.GID == mediaID) ?? throw new FaultException("Unknown exam " + mediaID);
    string Key(CUser user, string id) => Known(user).UserName + "|" + id;

    [OperationContract]
    public CUser Authenticate(CUser user)
    {
        UserData found = Match(user);
        if (found == null) return new CUser { UserName = user?.UserName, Password = user?.Password, Device = user?.Device, AccountID = "", UserGID = "" };
        return new CUser { UserName = found.UserName, Password = found.Password, Device = user.Device, AccountID = found.AccountID, UserGID = found.UserGID };
    }

    [OperationContract]
    public CCategory[] GetCategories(CUser user, string categoryID)
    {
        Known(user);
        return data.Categories.Where(c => c.Parent == (categoryID ?? "")).Select(c => new CCategory { CategoryGID = c.GID, CategoryName = c.Name, CategoryIcon = c.Icon }).ToArray();
    }

    [OperationContract]
    public CMedia GetMediaById(CUser user, string mediaID) { Known(user); return Media(Find(mediaID)); }

    [OperationContract]
    public CMedia[] GetMediaByCategory(CUser user, string categoryID) { Known(user); return data.Media.Where(m => m.Category == categoryID).Select(Media).ToArray(); }

    [OperationContract]
    public CMedia[] Search(CUser user, string title)
    {
        Known(user);
        return data.Media.Where(m => m.Title.Contains(title ?? "", StringComparison.OrdinalIgnoreCase)).Select(Media).ToArray();
    }

    [OperationContract]
    public CMedia[] GetRequiredViewMedia2(CUser user) { Known(user); return data.Media.Where(m => m.Required).Select(Media).ToArray(); }

    [OperationContract]
    public string GetAudioImage(CUser user, string imageType) { Known(user); return data.AudioImages.GetValueOrDefault(imageType ?? "", ""); }

    [OperationContract]
    public CMedia[] GetMediaSeries(CUser user, string mediaID) { Known(user); return Find(mediaID).Items.Select(i => Media(Find(i))).ToArray(); }

    [OperationContract]
    public CMediaSeries GetMediaSeriesInfo(CUser user, string mediaID)
    {
        string key = Key(user, mediaID);
        lock (gate) return new CMediaSeries { FurthestSeriesIndex = seriesProgress.GetValueOrDefault(key), CanContinuePast = Find(mediaID).CanContinuePast };
    }

    [OperationContract]
    public void UpdateMediaSeriesInfo(CUser user, string mediaID, int seriesIndex)
    {
        Find(mediaID);
        lock (gate) seriesProgress[Key(user, mediaID)] = seriesIndex;
        Log(user, mediaID, "series index " + seriesIndex);
    }

    [OperationContract]
    public string[] GetQuestionIDs(CUser user, string mediaID) { Known(user); return Exam(mediaID).Questions.Select(q => q.ID).ToArray(); }

    [OperationContract]
    public CExamQuestion GetQuestion(CUser user, string questionID)
    {
        Known(user);
        foreach (ExamData exam in data.Exams)
        {
            int index = exam.Questions.FindIndex(q => q.ID == questionID);
            if (index >= 0)
                return new CExamQuestion { ExamQuestionID = questionID, QuestionIndex = index + 1, QuestionText = exam.Questions[index].Text, Answers = exam.Questions[index].Answers.ToArray() };
        }
        throw new FaultException("Unknown question " + questionID);
    }

    [OperationContract]
    public void SaveUserAnswer(CUser user, string questionID, string[] answerIDs)
    {
        lock (gate) answers[Key(user, questionID)] = string.Join(",", answerIDs ?? new string[0]);
    }

    // "questionID|answerID" for each question in order, "questionID|" where none is saved.
    [OperationContract]
    public string[] GetUserAnswers(CUser user, string mediaID)
    {
        ExamData exam = Exam(mediaID);
        lock (gate) return exam.Questions.Select(q => q.ID + "|" + answers.GetValueOrDefault(Key(user, q.ID), "")).ToArray();
    }

    [OperationContract]
    public CExamScore ScoreExam(CUser user, string mediaID)
    {
        ExamData exam = Exam(mediaID);
        lock (gate) return new CExamScore { ExamUserPoints = exam.Questions.Count(q => answers.GetValueOrDefault(Key(user, q.ID)) == q.Right), NumberOfQuestions = exam.Questions.Count };
    }

    [OperationContract]
    public bool CanContinueAfterExam(CUser user, string mediaID)
    {
        CExamScore score = ScoreExam(user, mediaID);
        return score.ExamUserPoints * 100 >= Exam(mediaID).PassPercent * score.NumberOfQuestions;
    }

    [OperationContract]
    public bool ShowScore(CUser user, string mediaID) { Known(user); return Exam(mediaID).ShowScore; }

    [OperationContract]
    public void CompleteExam(CUser user, string mediaID) { Complete(user, Exam(mediaID).GID, "exam completed"); }

    [OperationContract]
    public bool ExamCompleted(CUser user, string mediaID) { lock (gate) return completed.Contains(Key(user, Exam(mediaID).GID)); }

    [OperationContract]
    public void CompleteSeries(CUser user, string mediaID) { Complete(user, Find(mediaID).GID, "series completed"); }

    [OperationContract]
    public bool SeriesCompleted(CUser user, string mediaID) { lock (gate) return completed.Contains(Key(user, Find(mediaID).GID)); }

    [OperationContract]
    public void LogMediaAction(CUser user, string mediaID, string action) { Log(user, mediaID, action); }

    [OperationContract]
    public void LogMediaDuration(CUser user, string mediaID, int duration, int position) { Log(user, mediaID, "duration " + duration + " position " + position); }

    [OperationContract]
    public void LogMediaAcceptance(CUser user, string mediaID, bool accepted) { Log(user, mediaID, accepted ? "Accepted" : "Declined"); }

    void Complete(CUser user, string mediaID, string what)
    {
        lock (gate) completed.Add(Key(user, mediaID));
        Log(user, mediaID, what);
    }

    void Log(CUser user, string mediaID, string action)
    {
        Console.WriteLine("LOG " + Known(user).UserName + " " + mediaID + ": " + action);
    }
}
