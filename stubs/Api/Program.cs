// Stand-in for the app's REST backend (it can't be had here): every route of src/Rest/IRestService.cs
// on 127.0.0.1 (the address comes from --urls), each answer computed per request from seed.json for
// the user named by the bearer token. An unknown or missing token gets 401.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var seedPath = Environment.GetEnvironmentVariable("SEED_FILE") ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
var seed = Seed.Load(seedPath);
var json = new JsonSerializerOptions { PropertyNamingPolicy = null };

IResult Json(object value) => Results.Json(value, json);

// Each route: who is asking, then the answer computed for them.
void Route(string method, string path, Func<HttpRequest, Reports, IResult> answer) =>
    app.MapMethods(path, new[] { method }, (HttpRequest request) =>
    {
        var user = Auth.User(seed, request.Headers.Authorization.ToString());
        if (user == null) return Results.Unauthorized();
        try
        {
            return answer(request, new Reports(seed, user));
        }
        catch (FormatException e)
        {
            return Results.BadRequest(e.Message);
        }
    });

DateTime Date(HttpRequest request, string name) => Query.Date(request, name);

Route("POST", "/api/User/Validate", (q, r) => r.Validate(q.Query["tenantId"]) is string name ? Results.Text(name) : Results.NotFound());
Route("GET", "/api/User/GetPermissions", (q, r) => Json(r.Permissions(q.Query["username"])));
Route("GET", "/api/User/GetRules", (q, r) => Json(r.Rules()));
Route("GET", "/api/Report/GetUserInfo", (q, r) => Json(r.UserInfo()));
Route("GET", "/api/Facility/GetEntities", (q, r) => Json(r.Facilities()));
Route("GET", "/api/Report/GetCensusSummary", (q, r) => Json(r.CensusSummary(Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Report/GetCensusByPayer", (q, r) => Json(r.CensusByPayer(Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Report/GetCensusTrend", (q, r) => Json(r.CensusTrend()));
Route("GET", "/api/Report/GetCensusByResident", (q, r) => Json(r.CensusByResident(Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Report/GetAdmissionsByResident", (q, r) => Json(r.Admissions(Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Report/GetDischargesByResident", (q, r) => Json(r.Discharges(Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Resident/GetHospitalTransfers", (q, r) => Json(r.HospitalTransfers(Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Report/GetLaborSummary", (q, r) => Json(r.LaborSummary(q.Query["reportingCategories"], Query.Range(q))));
Route("GET", "/api/Report/GetLaborByCategory", (q, r) => Json(r.LaborByCategory(Query.Range(q))));
Route("GET", "/api/Report/GetLaborByEmployee", (q, r) => Json(r.LaborByEmployee(Query.Range(q))));
Route("GET", "/api/Report/GetLaborTrend", (q, r) => Json(r.LaborTrend(q.Query["reportingCategories"])));
Route("GET", "/api/Report/GetLowO2Sats", (q, r) => Json(r.LowO2Sats()));
Route("GET", "/api/Report/GetHighTemps", (q, r) => Json(r.HighTemps()));
Route("GET", "/api/Report/GetCriticalLabs", (q, r) => Json(r.CriticalLabs(Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Resident/GetResident", (q, r) => r.Resident(q.Query["residentId"]) is object resident ? Json(resident) : Results.NotFound());
Route("GET", "/api/Resident/GetResidents", (q, r) => Json(r.Residents(Query.Int(q, "entityId"), Query.Bool(q, "isActive"))));
Route("GET", "/api/Resident/GetVitals", (q, r) => Json(r.Vitals(q.Query["residentId"])));
Route("GET", "/api/Resident/GetAbnormalVitals", (q, r) => Json(r.AbnormalVitals(Query.Int(q, "entityId"), Date(q, "startDate"), Date(q, "endDate"))));
Route("GET", "/api/Resident/GetLabs", (q, r) => Json(r.Labs(q.Query["residentId"])));
Route("GET", "/api/Resident/GetProgressNotes", (q, r) => Json(r.ProgressNotes(q.Query["residentId"], null, Query.Int(q, "hours"))));
Route("GET", "/api/Resident/GetProgressNotesByEntity", (q, r) => Json(r.ProgressNotes(null, Query.Int(q, "entityId"), Query.Int(q, "hours"))));
Route("GET", "/api/Mobile/GetChangelog", (q, r) => Json(r.Changelog()));

SignIn.Map(app, seed);
app.Use(async (context, next) =>
{
    await next();
    if (context.Response.StatusCode == 404) Console.Error.WriteLine($"404 {context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
});

app.Run();

namespace Api
{
    /// <summary>Query values as Refit sends them: dates as MM/dd/yyyy HH:mm:ss, bools as True/False.</summary>
    public static class Query
    {
        public static DateTime Date(HttpRequest request, string name)
        {
            string text = request.Query[name];
            if (DateTime.TryParseExact(text, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
            throw new FormatException($"'{name}' is not a date: '{text}'");
        }

        /// <summary>The dates when both are given; else null, and the server takes its own range.</summary>
        public static (DateTime, DateTime)? Range(HttpRequest request) =>
            request.Query.ContainsKey("startDate") ? (Date(request, "startDate"), Date(request, "endDate")) : null;

        public static int Int(HttpRequest request, string name) =>
            int.TryParse(request.Query[name], out var value) ? value : throw new FormatException($"'{name}' is not a number");

        public static bool Bool(HttpRequest request, string name) =>
            bool.TryParse(request.Query[name], out var value) ? value : throw new FormatException($"'{name}' is not True or False");
    }

    /// <summary>
    /// A bearer token is a JWT issued by the sign-in stand-in; its preferred_username names a user of
    /// the seed data. Its signature is not checked: the two stand-ins trust each other.
    /// </summary>
    public static class Auth
    {
        public static User User(Seed seed, string header)
        {
            if (!header.StartsWith("Bearer ")) return null;
            var parts = header.Substring(7).Split('.');
            if (parts.Length < 2) return null;
            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                using var claims = JsonDocument.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
                var name = claims.RootElement.GetProperty("preferred_username").GetString();
                return seed.Users.FirstOrDefault(u => string.Equals(u.Username, name, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
