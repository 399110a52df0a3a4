// Stand-in for the school's ARIS server. Over HTTPS on 127.0.0.1 it answers the app's host lookup
// (urlHost.php) and its one CRUD script (aris_mobile_v4_upd_crud.php, dispatched on do_action),
// from the JSON data file beside it. Every value the app posts is protected with the shared secret
// and is reversed here. Answers are computed from the data and the request; saves, reports and
// Facebook links change the data in memory for as long as the server runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace ArisServer
{
    public static class Server
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// Settings, on the command line (--port=8443) or in the environment: port (0 takes a free
        /// one), data (the data file), pass (the secret shared with the app) and delay (milliseconds
        /// each answer waits, as over a slow network).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var folder = AppContext.BaseDirectory;
            var cert = X509Certificate2.CreateFromPemFile(Path.Combine(folder, "cert.pem"), Path.Combine(folder, "key.pem"));
            var port = builder.Configuration.GetValue("port", 8443);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(cert)));
            var school = new School(builder.Configuration.GetValue("data", Path.Combine(folder, "data.json")),
                builder.Configuration.GetValue("pass", "pass"), builder.Configuration.GetValue("delay", 0));
            var app = builder.Build();
            app.MapPost("/{**path}", school.Answer);
            return app;
        }
    }

    public class School
    {
        static readonly string[] Sems = { "1", "2", "S" };
        static readonly Regex Meeting = new Regex(@"^(\w\w) (\d\d:\d\d [AP]M)-(\d\d:\d\d [AP]M) (\S+)$");

        readonly JsonObject data;
        readonly byte[] key;
        readonly int delay;

        public School(string dataFile, string pass, int delay)
        {
            this.delay = delay;
            data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            key = SHA256.HashData(Encoding.UTF8.GetBytes(pass));
        }

        public async Task Answer(HttpContext context)
        {
            var form = new Dictionary<string, string>();
            if (context.Request.HasFormContentType)
                foreach (var field in await context.Request.ReadFormAsync())
                    form[field.Key] = Unprotect(field.Value);
            await Task.Delay(delay);
            JsonNode reply;
            lock (data)
                reply = context.Request.Path.Value.EndsWith("urlHost.php")
                    ? JsonValue.Create(context.Request.Host.Value)
                    : Dispatch(form);
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(reply.ToJsonString());
        }

        /// <summary>Reverses the app's TextUtils.ProtectString: base64 of the IV and the AES-CBC cipher text.</summary>
        string Unprotect(string value)
        {
            var bytes = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
            }
        }

        JsonNode Dispatch(Dictionary<string, string> form)
        {
            string Get(string name) => form.TryGetValue(name, out var value) ? value : "";
            var number = Get("student_number");
            var account = Rows("accounts").FirstOrDefault(a => S(a, "student_number") == number
                && (!form.ContainsKey("user_id") || S(a, "user_id") == Get("user_id")));
            var student = account == null ? null : Rows("students").First(s => S(s, "student_number") == number);
            var sy1 = form.ContainsKey("enr_sy1") ? Get("enr_sy1") : form.ContainsKey("sy1") ? Get("sy1") : S(student, "current_sy1");
            var sem = form.ContainsKey("enr_sem") ? Get("enr_sem") : form.ContainsKey("sem") ? Get("sem") : S(student, "current_sem");
            var maxTerm = Get("maxsysem").Split(':');
            bool UpToMax(JsonObject row) => maxTerm.Length == 2 && Term(S(row, "sy1"), S(row, "sem")) <= Term(maxTerm[0], maxTerm[1]);
            var meta = data["meta"];

            switch (Get("do_action"))
            {
                case "login":
                    return List(account != null && S(account, "password") == Get("password") ? StudentReply(student) : null);
                case "refresh_student_info":
                    return List(student == null ? null : StudentReply(student));
                case "login_using_fb":
                    var linked = Rows("students").FirstOrDefault(s => Get("fb_id") != "" && S(s, "fb_id") == Get("fb_id"));
                    return List(linked == null ? null : StudentReply(linked));
                case "get_schedule":
                    return List(student == null ? Enumerable.Empty<JsonObject>() :
                        from course in PreRegistered(number, S(student, "current_sy1"), S(student, "current_sem"))
                        let section = Section(S(course, "sec_code"))
                        where section != null
                        from meeting in Meetings(S(section, "schedule"))
                        select new JsonObject
                        {
                            ["student_number"] = number, ["sec_code"] = S(section, "sec_code"), ["subject_id"] = S(section, "subject_id"),
                            ["description"] = S(section, "description"), ["section"] = S(section, "section"), ["room"] = meeting[3],
                            ["day_code"] = meeting[0], ["start_time"] = meeting[1], ["end_time"] = meeting[2],
                        });
                case "get_grades":
                    return List(Owned("grades", student).Where(UpToMax).Select(g => Copy(g)));
                case "get_grade_details":
                    return List(Owned("grade_details", student).Where(UpToMax).Select(g => Copy(g)));
                case "get_grades_summary":
                    var summaries = Owned("grades", student).Where(UpToMax)
                        .GroupBy(g => (sy1: S(g, "sy1"), sem: S(g, "sem"))).OrderBy(t => Term(t.Key.sy1, t.Key.sem))
                        .Select(t => Summary(t.Key.sy1, t.Key.sem, t.ToList(), number.StartsWith("S")));
                    return new JsonObject { ["records"] = new JsonObject { ["student_number"] = number, ["grades_summary"] = List(summaries) } };
                case "get_student_balance":
                    return List(Owned("balances", student).Select(b => Copy(b, "student_number")));
                case "get_academic_calendar":
                    return List(Rows("calendar").Select(c => Copy(c)));
                case "get_open_sections":
                    var term = meta["enrollment_term"];
                    return List(Rows("sections").Where(s => S(s, "sy1") == S(term, "sy1") && S(s, "sem") == S(term, "sem")).Select(s => Copy(s, "sy1", "sem")));
                case "get_available_sections":
                    return List(Rows("sections").Where(s => S(s, "sy1") == sy1 && S(s, "sem") == sem
                        && S(s, "subject_id") == Get("subject_id") && S(s, "block_section") == "N").Select(s => Copy(s, "sy1", "sem")));
                case "get_available_block_sections":
                    var blocks = new JsonObject();
                    foreach (var block in Rows("blocks").Where(b => S(b, "sy1") == sy1 && S(b, "sem") == sem && S(b, "program_id") == Get("program_id")
                        && S(b, "curr_year") == Get("curr_year") && S(b, "year_level") == Get("year_level")))
                        blocks[S(block, "section")] = List(Rows("sections").Where(s => S(s, "sy1") == sy1 && S(s, "sem") == sem
                            && S(s, "section") == S(block, "section") && S(s, "block_section") != "N").Select(s => Copy(s, "sy1", "sem")));
                    return blocks;
                case "check_section_code":
                    var checkedSection = Section(Get("sec_code"));
                    return JsonValue.Create(checkedSection != null && Offerable(checkedSection));
                case "get_pre_advised_courses":
                    if (!(bool)meta["prereg_open"])
                        return new JsonObject { ["error"] = "pre-registration is not on-going" };
                    var advised = PreAdvised(number, sy1, sem).Select(course =>
                    {
                        var row = Copy(course, "student_number", "sy1", "sem");
                        if (Unmet(number, course) is string subject)
                            row["25"] = "violates prerequisite: " + subject;
                        return row;
                    }).ToList();
                    return List(advised.All(row => S(row, "25").Contains("violates")) ? Enumerable.Empty<JsonObject>() : advised);
                case "get_pre_registered_courses":
                    if (!(bool)meta["enrollment_open"])
                        return new JsonObject { ["error"] = "enrollment is not on-going" };
                    var owed = student == null ? "" : Balance(student).ToString("0.00", CultureInfo.InvariantCulture);
                    return List(student == null ? Enumerable.Empty<JsonObject>() : PreRegistered(number, sy1, sem).Select(course =>
                    {
                        var row = Copy(course, "student_number");
                        var section = Section(S(course, "sec_code"));
                        row["schedule"] = S(section, "schedule");
                        row["block_section"] = S(section, "block_section");
                        row["status"] = section == null ? "PRE-REGISTERED" : "REGISTERED";
                        row["balance"] = owed;
                        row["liabilities"] = S(account, "liabilities");
                        return row;
                    }));
                case "save_pre_registered_course":
                    return student == null ? Result(false, "unknown student") : SavePreRegistration(number, sy1, sem, Get("prereg_courses"));
                case "save_registered_sections":
                    return student == null ? Result(false, "unknown student") : SaveSections(student, account, sy1, sem, Get("reg_seccode"));
                case "get_assessed_amount":
                    return List(student == null ? Enumerable.Empty<JsonObject>() : Assessment(PreRegistered(number, sy1, sem)
                        .Where(c => Section(S(c, "sec_code")) != null && S(c, "credited") == "true").ToList()));
                case "get_issues":
                    return List(Owned("issues", student).OrderByDescending(i => S(i, "date_submitted")).Select(i => Copy(i, "student_number")));
                case "submit_report":
                    if (student == null)
                        return new JsonArray();
                    data["issues"].AsArray().Add(new JsonObject
                    {
                        ["student_number"] = number, ["id"] = (Rows("issues").Max(i => int.Parse(S(i, "id"))) + 1).ToString(),
                        ["summary"] = Get("subject"), ["description"] = Get("description") + "<BR><BR>" + Get("device_info"),
                        ["date_submitted"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["date_responded"] = "", ["note"] = "", ["stat"] = "0",
                    });
                    return Result(true, "report submitted");
                case "update_fb_id":
                    if (student == null || Get("fb_id") == "")
                        return Facebook(false, "No student or Facebook account was given");
                    if (Rows("students").Any(s => s != student && S(s, "fb_id") == Get("fb_id")))
                        return Facebook(false, "This Facebook account is linked to another student");
                    student["fb_id"] = Get("fb_id");
                    return Facebook(true, "Your Facebook account is now linked");
                case "delete_fb_id":
                    if (account == null || S(account, "password") != Get("password"))
                        return Facebook(false, "The password is wrong");
                    student["fb_id"] = "";
                    return Facebook(true, "Your Facebook account is now unlinked");
                default:
                    return new JsonArray();
            }
        }

        JsonObject StudentReply(JsonObject student)
        {
            var reply = Copy(student);
            var until = S(student, "locked_until");
            reply["encoding"] = until != "" && DateTime.Now < DateTime.Parse(until, CultureInfo.InvariantCulture);
            reply["is_registered"] = PreRegistered(S(student, "student_number"), S(student, "current_sy1"), S(student, "current_sem"))
                .Any(c => S(c, "sec_code") != "");
            return reply;
        }

        /// <summary>Grade summary of one term, by the rules the app's own GradesGrouped follows.</summary>
        static JsonObject Summary(string sy1, string sem, List<JsonObject> grades, bool seniorHigh)
        {
            int enrolled = 0, earned = 0, failed = 0, noFinals = 0, dropped = 0, unofficial = 0;
            double weighted = 0;
            var points = new List<double>();
            var complete = true;
            foreach (var grade in grades)
            {
                var units = (int)(D(grade, "lec_units") + D(grade, "lab_units"));
                var credited = S(grade, "credited") == "" || S(grade, "credited") == "Y";
                if (credited)
                    enrolled += units;
                if (S(grade, "final_grade") == "")
                {
                    complete = false;
                    continue;
                }
                var point = D(grade, "final_grade") == 0 && S(grade, "removal_grade") != "" ? D(grade, "removal_grade") : D(grade, "final_grade");
                points.Add(point);
                if (seniorHigh)
                {
                    if (point >= 75) earned += units; else failed += units;
                    continue;
                }
                if (credited && point <= Pass) earned += units;
                if (credited && point >= 5 && point < 6) failed += units;
                if (S(grade, "finals") == "" || point == 4) noFinals += units;
                if (point >= 6 && point < 7) dropped += units;
                if (point >= 7) unofficial += units;
                if (credited && S(grade, "finals") != "") weighted += point * units;
            }
            var average = seniorHigh ? (complete && points.Any() ? points.Average().ToString("0.00", CultureInfo.InvariantCulture) : "")
                : enrolled == 0 || !points.Any() ? "" : Math.Round(weighted / enrolled, 2).ToString("0.00", CultureInfo.InvariantCulture);
            return new JsonObject
            {
                ["sy1"] = sy1, ["sy2"] = (int.Parse(sy1) + 1).ToString(), ["sem"] = sem, ["units_enrolled"] = enrolled.ToString(),
                ["units_earned"] = earned.ToString(), ["units_failed"] = failed.ToString(), ["units_dropped"] = dropped.ToString(),
                ["noFinaExam"] = noFinals.ToString(), ["udrp"] = unofficial.ToString(), ["average"] = average,
            };
        }

        const double Pass = 3.00;

        JsonNode SavePreRegistration(string number, string sy1, string sem, string courses)
        {
            var advised = PreAdvised(number, sy1, sem).ToList();
            var chosen = new List<JsonObject>();
            foreach (var entry in courses.Split("{}", StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('|')))
            {
                var course = advised.FirstOrDefault(c => S(c, "0") == entry[0] && S(c, "1") == entry.ElementAtOrDefault(1));
                if (course == null)
                    return Result(false, entry[0] + " is not among your pre-advised courses");
                if (Unmet(number, course) != null || Requisites(course).Contains("GRAD"))
                    return Result(false, entry[0] + " cannot be taken yet");
                chosen.Add(course);
            }
            foreach (var course in chosen)
                foreach (var co in Requisites(course).Where(r => r.StartsWith("C:")).Select(r => r.Substring(2)))
                    if (!chosen.Any(c => S(c, "0") == co))
                        return Result(false, S(course, "0") + " must be taken together with " + co);
            if (chosen.Where(c => S(c, "5") == "true").Sum(c => D(c, "6") + D(c, "7")) > advised.Select(c => D(c, "total_allowed_units")).FirstOrDefault() + 9)
                return Result(false, "the selected courses exceed your allowed units");

            bool Same(JsonObject advisedCourse, JsonObject held) => S(advisedCourse, "0") == S(held, "subject_id") && S(advisedCourse, "1") == S(held, "counter");
            var table = data["pre_registered"].AsArray();
            foreach (var held in PreRegistered(number, sy1, sem).Where(h => !chosen.Any(c => Same(c, h))).ToList())
            {
                if (Section(S(held, "sec_code")) is JsonObject section)
                    section["registered"] = (int)D(section, "registered") - 1;
                table.Remove(held);
            }
            foreach (var course in chosen.Where(c => !PreRegistered(number, sy1, sem).Any(h => Same(c, h))).ToList())
                table.Add(new JsonObject
                {
                    ["student_number"] = number, ["subject_id"] = S(course, "0"), ["subject_description"] = S(course, "2"), ["counter"] = S(course, "1"),
                    ["lec_units"] = S(course, "6"), ["lab_units"] = S(course, "7"), ["sec_code"] = "", ["max_allowed_units"] = S(course, "total_allowed_units"),
                    ["adv_sy1"] = sy1, ["adv_sem"] = sem, ["remarks"] = "", ["credited"] = S(course, "5"), ["is_terminal_course"] = "N",
                });
            return Result(true, "your pre-registered courses have been saved");
        }

        JsonNode SaveSections(JsonObject student, JsonObject account, string sy1, string sem, string sections)
        {
            if (!(bool)data["meta"]["enrollment_open"])
                return Result(false, "enrollment is not on-going");
            var courses = PreRegistered(S(student, "student_number"), sy1, sem).ToList();
            var plan = courses.ToDictionary(c => c, c => S(c, "sec_code"));
            foreach (var entry in sections.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('|')))
            {
                var course = courses.FirstOrDefault(c => entry.Length == 4 && S(c, "subject_id") == entry[1] && S(c, "counter") == entry[2]);
                if (course == null)
                    return Result(false, entry[0] + " is not among your pre-registered courses");
                var code = entry[3] == "D" || entry[0] == "NONE" ? "" : entry[0];
                var section = Section(code);
                if (code != "" && (section == null || S(section, "subject_id") != entry[1] || S(section, "sy1") != sy1 || S(section, "sem") != sem))
                    return Result(false, code + " is not a section of " + entry[1]);
                if (code != "" && code != S(course, "sec_code") && !Offerable(section))
                    return Result(false, code + " is already full");
                plan[course] = code;
            }
            var held = plan.Where(p => p.Value != "").ToList();
            if (held.Where(p => S(p.Key, "credited") == "true").Sum(p => D(p.Key, "lec_units") + D(p.Key, "lab_units")) > D(courses.FirstOrDefault(), "max_allowed_units"))
                return Result(false, "the sections exceed your allowed units");
            var meetings = held.SelectMany(p => Meetings(S(Section(p.Value), "schedule")).Select(m => (code: p.Value, day: m[0], start: Time(m[1]), end: Time(m[2])))).ToList();
            var clash = meetings.FirstOrDefault(a => meetings.Any(b => a.code != b.code && a.day == b.day && a.start < b.end && b.start < a.end));
            if (clash.code != null)
                return Result(false, clash.code + " conflicts with another section");
            if (Balance(student) > 0 || S(account, "liabilities") != "")
                return Result(false, "please settle your balance and liabilities first");

            foreach (var (course, code) in plan.Where(p => p.Value != S(p.Key, "sec_code")))
            {
                if (Section(S(course, "sec_code")) is JsonObject old)
                    old["registered"] = (int)D(old, "registered") - 1;
                if (Section(code) is JsonObject taken)
                    taken["registered"] = (int)D(taken, "registered") + 1;
                course["sec_code"] = code;
            }
            return Result(true, "your sections have been saved");
        }

        /// <summary>The assessed fees of the sectioned courses: items (A), full and installment payment (B), and the four installments (C).</summary>
        JsonObject[] Assessment(List<JsonObject> courses)
        {
            if (!courses.Any())
                return new JsonObject[0];
            var fees = data["meta"]["fees"];
            var units = courses.Sum(c => D(c, "lec_units") + D(c, "lab_units"));
            var labUnits = courses.Sum(c => D(c, "lab_units"));
            var items = new List<(string account, double amount)> { ($"Tuition Fee ({units} units)", units * D(fees, "tuition_per_unit")) };
            if (labUnits > 0)
                items.Add(($"Laboratory Fee ({labUnits} units)", labUnits * D(fees, "lab_fee_per_lab_unit")));
            items.Add(("Miscellaneous Fee", D(fees, "miscellaneous")));
            var total = items.Sum(i => i.amount);
            var down = Math.Round(total * D(fees, "downpayment_rate"), 2);
            var part = Math.Round((total - down) / 3, 2);
            JsonObject Fee(string account, double amount, string indicator) =>
                new JsonObject { ["account"] = account, ["amount"] = amount.ToString("0.00", CultureInfo.InvariantCulture), ["indicator"] = indicator };
            return items.Select(i => Fee(i.account, i.amount, "A")).Concat(new[]
            {
                Fee("Full Payment (cash)", total * (1 - D(fees, "full_payment_discount_rate")), "B"), Fee("Installment", total, "B"),
                Fee("Downpayment", down, "C"), Fee("Prelim", part, "C"), Fee("Midterm", part, "C"), Fee("Finals", total - down - 2 * part, "C"),
            }).ToArray();
        }

        /// <summary>What is still owed on enrollment and debit rows of the terms before the student's current one.</summary>
        double Balance(JsonObject student) =>
            Owned("balances", student).Where(b => (S(b, "type") == "enroll" || S(b, "type") == "debit")
                    && Term(S(b, "sy1"), S(b, "sem")) < Term(S(student, "current_sy1"), S(student, "current_sem")))
                .Sum(b => D(b, "amount") - D(b, "amount_paid"));

        /// <summary>The first prerequisite (P:X) of the course that the student has not passed, or null.</summary>
        string Unmet(string number, JsonObject course) =>
            Requisites(course).Where(r => r.StartsWith("P:")).Select(r => r.Substring(2)).FirstOrDefault(subject =>
                !Rows("grades").Any(g => S(g, "student_number") == number && S(g, "subject_id") == subject && S(g, "final_grade") != ""
                    && (number.StartsWith("S") ? D(g, "final_grade") >= 75 : D(g, "final_grade") >= 1 && D(g, "final_grade") <= Pass)));

        static string[] Requisites(JsonObject course) =>
            S(course, "requisite").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        static bool Offerable(JsonObject section)
        {
            int paid = (int)D(section, "paid"), registered = (int)D(section, "registered");
            return S(section, "show") != "N" && (paid != registered || paid == 0 || registered == 0 || registered < D(section, "max_stud"));
        }

        static IEnumerable<string[]> Meetings(string schedule) =>
            schedule.Split("<BR>").Select(m => Meeting.Match(m.Trim())).Where(m => m.Success).Select(m => new[] { m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value });

        static TimeSpan Time(string time) => DateTime.ParseExact(time, "hh:mm tt", CultureInfo.InvariantCulture).TimeOfDay;

        static int Term(string sy1, string sem) => int.TryParse(sy1, out var year) ? year * 10 + Array.IndexOf(Sems, sem) : -1;

        JsonObject Section(string code) => code == "" ? null : Rows("sections").FirstOrDefault(s => S(s, "sec_code").Trim() == code.Trim());

        IEnumerable<JsonObject> PreRegistered(string number, string sy1, string sem) =>
            Rows("pre_registered").Where(c => S(c, "student_number") == number && S(c, "adv_sy1") == sy1 && S(c, "adv_sem") == sem);

        IEnumerable<JsonObject> PreAdvised(string number, string sy1, string sem) =>
            Rows("pre_advised").Where(c => S(c, "student_number") == number && S(c, "sy1") == sy1 && S(c, "sem") == sem);

        IEnumerable<JsonObject> Owned(string table, JsonObject student) =>
            student == null ? Enumerable.Empty<JsonObject>() : Rows(table).Where(r => S(r, "student_number") == S(student, "student_number"));

        IEnumerable<JsonObject> Rows(string table) => data[table].AsArray().Select(r => r.AsObject());

        static JsonObject Copy(JsonObject row, params string[] drop)
        {
            var copy = row.DeepClone().AsObject();
            foreach (var name in drop)
                copy.Remove(name);
            return copy;
        }

        static JsonArray List(IEnumerable<JsonObject> rows) => new JsonArray(rows.Select(r => (JsonNode)r).ToArray());

        static JsonArray List(JsonObject row) => row == null ? new JsonArray() : new JsonArray(row);

        static JsonArray Result(bool success, string message) => new JsonArray(success, message);

        static JsonObject Facebook(bool success, string message) => new JsonObject { ["success"] = success, ["message"] = message };

        static string S(JsonNode row, string name) =>
            row?[name] is JsonValue value ? (value.TryGetValue(out string text) ? text : value.ToJsonString()) : "";

        static double D(JsonNode row, string name) =>
            double.TryParse(S(row, name), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0;
    }
}
