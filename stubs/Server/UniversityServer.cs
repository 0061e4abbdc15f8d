// Stand-in for the university's servers: the main API (POST /api-mobile.php), the schedule server
// (POST /wp-admin/admin-ajax.php) and the contacts page (GET /contacts/). Every answer is computed
// from the data file and the request; messages and error reports the app sends are kept in memory.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace CyleFen.Server;

public class UniversityServer
{
    static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    readonly object _lock = new();

    public Data Data { get; }

    public List<string> ErrorReports { get; } = new();

    UniversityServer(Data data) => Data = data;

    public static WebApplication Create(int port, string dataPath, out UniversityServer server)
    {
        var self = server = new UniversityServer(JsonSerializer.Deserialize<Data>(File.ReadAllText(dataPath), Options));
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Add($"http://127.0.0.1:{port}");
        app.MapPost("/api-mobile.php", async (HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body, Encoding.UTF8);
            return Text(self.Api(await reader.ReadToEndAsync()), "application/json");
        });
        app.MapPost("/wp-admin/admin-ajax.php", async (HttpRequest request) =>
            Text(self.Schedule(await request.ReadFormAsync()), "text/html"));
        app.MapGet("/contacts/", () => Text(self.Contacts(), "text/html"));
        return app;
    }

    static IResult Text(string body, string type) => Results.Text(body, type + "; charset=utf-8");

    static string Json(object value) => JsonSerializer.Serialize(value, Options);

    static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    User FindUser(string id) => Data.Users.FirstOrDefault(u => u.Id == id);

    static string FullName(User user) => user.Family + " " + user.Name;

    public string Api(string body)
    {
        var request = JsonNode.Parse(body);
        var method = (string)request["method"];
        var login = (string)request["auth"]?["login"];
        var password = (string)request["auth"]?["password"];
        var data = request["data"];
        lock (_lock)
        {
            var me = Data.Users.FirstOrDefault(u => u.Login != null && u.Login == login && u.Password == password);
            Console.WriteLine($"POST /api-mobile.php {method} {login}{(me == null ? " refused" : "")}");
            if (me == null)
            {
                return Json(new { access = "false" });
            }

            switch (method)
            {
                case "init":
                    return Json(new
                    {
                        access = "true",
                        user = new
                        {
                            family = me.Family,
                            name = me.Name,
                            email = me.Email,
                            course = me.Course,
                            user_group = me.UserGroup,
                            speciality = Data.Specialities.FirstOrDefault(s => s.Id == me.Speciality),
                            form = Data.Forms.FirstOrDefault(f => f.Id == me.Form),
                        }
                    });
                case "current_datetime":
                    return Json(new { access = "true", datetime = Now(), version = Data.Version });
                case "new_messages":
                    return Json(new
                    {
                        access = "true",
                        new_Messages = Data.Messages.Where(m => m.To == me.Id && m.View == "0").GroupBy(m => m.From)
                            .Select(g => new { count = g.Count().ToString(), from = g.Key })
                    });
                case "messages":
                    return Messages(me, (string)data?["user"], (int?)data?["limit"] ?? 10);
                case "sendmessage":
                    var text = (string)data?["body"];
                    var to = FindUser((string)data?["user"]);
                    if (string.IsNullOrEmpty(text) || to == null)
                    {
                        return Json(new { access = "true", send = "false" });
                    }
                    Data.Messages.Add(new Message { From = me.Id, To = to.Id, Datetime = Now(), Body = text, View = "0" });
                    return Json(new { access = "true", send = "true" });
                case "grades":
                    return Json(new
                    {
                        access = "true",
                        grades = Data.Grades.Where(g => g.Student == me.Id).OrderBy(g => int.Parse(g.Semester)).Select(g => new
                        {
                            name = g.Name,
                            type = g.Type,
                            type_name = g.TypeName,
                            semester = g.Semester,
                            grade = g.Value,
                            teacher = new { id = g.Teacher, name = FullName(FindUser(g.Teacher)) }
                        })
                    });
                case "teachers":
                    return Json(new
                    {
                        access = "true",
                        teachers = Data.Users.Where(u => u.UserGroup == 4).Select(u => new { id = u.Id, name = FullName(u) })
                    });
                case "teacher":
                    var teacher = FindUser((string)request["uid"]);
                    return Json(new
                    {
                        access = "true",
                        teacher = teacher == null ? null : new
                        {
                            family = teacher.Family,
                            name = teacher.Name,
                            email = teacher.Email,
                            employments = teacher.Employments.Select(e => new { name = e })
                        }
                    });
                case "orders":
                    return Json(new
                    {
                        access = "true",
                        orders = Data.Orders.Where(o => o.Student == me.Id)
                            .Select(o => new { number = o.Number, name = o.Name, date = o.Date, dateStart = o.DateStart, dateEnd = o.DateEnd })
                    });
                case "error":
                    var report = (string)request["send"];
                    ErrorReports.Add(report);
                    Console.WriteLine($"error report from {me.Login}: {report}");
                    return Json(new { access = "true" });
                default:
                    return Json(new { access = "true", error = $"unknown method {method}" });
            }
        }
    }

    /// <summary>
    /// With a user: that conversation, newest first, marking its incoming messages read once they
    /// are sent. Without one: the newest message of each conversation.
    /// </summary>
    string Messages(User me, string other, int limit)
    {
        // Reversed first, so that of two messages sent in the same second the later comes first.
        var mine = Enumerable.Reverse(Data.Messages).Where(m => m.From == me.Id || m.To == me.Id)
            .OrderByDescending(m => m.Datetime, StringComparer.Ordinal);
        if (!string.IsNullOrEmpty(other))
        {
            var conversation = mine.Where(m => m.From == other || m.To == other).ToList();
            var shown = conversation.Take(limit).Select(m => Row(me, m)).ToList();
            conversation.Where(m => m.To == me.Id).ToList().ForEach(m => m.View = "1");
            return Json(new { access = "true", total = conversation.Count.ToString(), messages = shown });
        }

        var dialogs = mine.GroupBy(m => m.From == me.Id ? m.To : m.From).Select(g => g.First()).ToList();
        return Json(new { access = "true", total = dialogs.Count.ToString(), messages = dialogs.Take(limit).Select(m => Row(me, m)) });
    }

    object Row(User me, Message message)
    {
        var other = FindUser(message.From == me.Id ? message.To : message.From);
        return new
        {
            datetime = message.Datetime,
            body = message.Body,
            view = message.View,
            type = message.To == me.Id ? "inbox" : "outbox",
            user = new { uid = other.Id, family = other.Family, name = other.Name }
        };
    }

    public string Schedule(IFormCollection form)
    {
        string action = form["action"];
        Console.WriteLine($"POST /wp-admin/admin-ajax.php {action}");
        switch (action)
        {
            case "lau_shedule_teacher_show":
                var teacher = Data.Users.FirstOrDefault(u => u.UserGroup == 4 && u.Schedule != null && FullName(u) == form["teacher_name"]);
                return teacher == null ? "0" : Json(new { id = teacher.Schedule });
            case "lau_shedule_students_show_groups":
                return Json(Data.Groups.Where(g => g.Form == form["form"] && g.Speciality == form["speciality"] && g.Course == form["course"])
                    .Select(g => new { id = g.Id, name = g.Name }));
            case "lau_shedule_students_show":
                string group = form["group"];
                var scheduleTeacher = Data.Users.FirstOrDefault(u => u.Schedule != null && u.Schedule == form["teacher"]);
                var lessons = Data.Lessons.Where(l => string.IsNullOrEmpty(group) ? l.Teacher == scheduleTeacher?.Id : l.Group == group).ToList();
                var today = DateTime.Today;
                var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
                return Json(new
                {
                    files = Array.Empty<object>(),
                    previous = Week(lessons, monday.AddDays(-7)),
                    current = Week(lessons, monday),
                    next = Week(lessons, monday.AddDays(7)),
                });
            default:
                return "0";
        }
    }

    /// <summary>
    /// The week from Monday to Sunday: lessons repeat weekly by weekday, some only in odd or even
    /// ISO weeks.
    /// </summary>
    object Week(List<Lesson> lessons, DateTime monday)
    {
        var parity = ISOWeek.GetWeekOfYear(monday) % 2 == 1 ? "odd" : "even";
        return new
        {
            begin = monday.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
            end = monday.AddDays(6).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
            data = lessons.Where(l => l.Weeks == null || l.Weeks == parity)
                .OrderBy(l => l.Weekday).ThenBy(l => l.Time, StringComparer.Ordinal)
                .Select(l =>
                {
                    var teacher = FindUser(l.Teacher);
                    var group = Data.Groups.First(g => g.Id == l.Group);
                    return new
                    {
                        id = l.Id,
                        discipline = l.Discipline,
                        notes = l.Notes ?? "",
                        weekday = l.Weekday,
                        time = l.Time,
                        classroom = l.Classroom,
                        place = l.Place,
                        teacher_family = teacher.Family,
                        teacher_name = teacher.Name,
                        teacher_desgree = teacher.Degree,
                        group = group.Name,
                        course = group.Course,
                        speciality = Data.Specialities.First(s => s.Id == group.Speciality).Name,
                        date = monday.AddDays(int.Parse(l.Weekday) - 1).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture),
                        type = l.Type,
                    };
                })
        };
    }

    public string Contacts()
    {
        Console.WriteLine("GET /contacts/");
        var page = new StringBuilder("<html><body>\n");
        foreach (var c in Data.Contacts)
        {
            string E(string text) => WebUtility.HtmlEncode(text);
            page.Append($"<div itemprop=\"contact\">\n<p itemprop=\"title\">{E(c.Title)}</p>\n<div itemprop=\"name\">{E(c.Name)}</div>\n" +
                        $"<div itemprop=\"address\">{E(c.Address)}</div>\n<div itemprop=\"phone\">{E(c.Phone)}</div>\n" +
                        $"<a itemprop=\"email\" href=\"mailto:{E(c.Email)}\">{E(c.Email)}</a>\n</div>\n");
        }
        return page.Append("</body></html>\n").ToString();
    }
}

public class Data
{
    public string Version { get; set; }
    public List<Form> Forms { get; set; }
    public List<Speciality> Specialities { get; set; }
    public List<Group> Groups { get; set; }
    public List<User> Users { get; set; }
    public List<Lesson> Lessons { get; set; }
    public List<Message> Messages { get; set; }
    public List<Grade> Grades { get; set; }
    public List<Order> Orders { get; set; }
    public List<Contact> Contacts { get; set; }
}

public class Form
{
    public string Id { get; set; }
    public string Name { get; set; }
}

public class Speciality
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
}

public class Group
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Form { get; set; }
    public string Speciality { get; set; }
    public string Course { get; set; }
}

public class User
{
    public string Id { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
    public string Family { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    [JsonPropertyName("user_group")]
    public int UserGroup { get; set; }
    public string Course { get; set; }
    public string Speciality { get; set; }
    public string Form { get; set; }
    public string Degree { get; set; }
    public string Schedule { get; set; }
    public List<string> Employments { get; set; } = new();
}

public class Lesson
{
    public string Id { get; set; }
    public string Discipline { get; set; }
    public string Notes { get; set; }
    public string Weekday { get; set; }
    public string Time { get; set; }
    public string Classroom { get; set; }
    public string Place { get; set; }
    public string Type { get; set; }
    public string Group { get; set; }
    public string Teacher { get; set; }
    /// <summary>"odd" or "even" for a lesson of odd or even ISO weeks only; none for every week.</summary>
    public string Weeks { get; set; }
}

public class Message
{
    public string From { get; set; }
    public string To { get; set; }
    public string Datetime { get; set; }
    public string Body { get; set; }
    public string View { get; set; }
}

public class Grade
{
    public string Student { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    [JsonPropertyName("type_name")]
    public string TypeName { get; set; }
    public string Semester { get; set; }
    [JsonPropertyName("grade")]
    public string Value { get; set; }
    public string Teacher { get; set; }
}

public class Order
{
    public string Student { get; set; }
    public string Number { get; set; }
    public string Name { get; set; }
    public string Date { get; set; }
    public string DateStart { get; set; }
    public string DateEnd { get; set; }
}

public class Contact
{
    public string Title { get; set; }
    public string Name { get; set; }
    public string Address { get; set; }
    public string Phone { get; set; }
    public string Email { get; set; }
}
