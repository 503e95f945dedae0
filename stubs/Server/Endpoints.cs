// Stands in for the app's back end: token, customer, essentials, terms, FAQs, points, settings and videos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public static class Endpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/api/token", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType) return TokenError(ctx, 400, "invalid_request", "The request must be sent as a form.");
                var form = await ctx.Request.ReadFormAsync();
                string id = form["client_id"], secret = form["client_secret"];
                string auth = ctx.Request.Headers.Authorization.ToString();
                if (auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        string pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim()));
                        int i = pair.IndexOf(':');
                        id = Uri.UnescapeDataString(pair.Substring(0, i).Replace('+', ' '));
                        secret = Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
                    }
                    catch (Exception) { return TokenError(ctx, 400, "invalid_client", "The Basic authorization header is malformed."); }
                }
                if (H.Blank(id)) return TokenError(ctx, 401, "invalid_client", "No client credentials were sent.");
                if (id != store.ClientId || secret != store.ClientSecret)
                    return TokenError(ctx, 401, "invalid_client", $"The client '{id}' is unknown or its secret is wrong.");
                string grant = form["grant_type"];
                if (grant != "password") return TokenError(ctx, 400, "unsupported_grant_type", $"The grant type '{grant}' is not supported; use 'password'.");
                var badScope = form["scope"].ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(s => s != store.Scope);
                if (badScope != null) return TokenError(ctx, 400, "invalid_scope", $"The scope '{badScope}' is not allowed for this client.");
                string username = form["username"], password = form["password"];
                if (H.Blank(username) || H.Blank(password)) return TokenError(ctx, 400, "invalid_grant", "The IMD number and the password are required.");
                var user = store.FindUser(username);
                if (user == null) return TokenError(ctx, 400, "invalid_grant", $"The IMD number {username.Trim().ToUpperInvariant()} is not registered.");
                if (user.Password != password) return TokenError(ctx, 400, "invalid_grant", "The IMD number or password is incorrect.");
                if (!H.Blank(user.Attention)) return TokenError(ctx, 400, "invalid_grant", user.Attention.Replace("{server}", H.Base(ctx)));
                return H.Json(ctx, new { access_token = store.NewToken(user, 3600), expires_in = 3600, token_type = "Bearer" });
            });

            app.MapGet("/api/Customers", (HttpContext ctx) =>
            {
                var u = H.User(ctx);
                return H.Json(ctx, new { u.Username, u.FirstName, u.LastName, u.FullName, u.Email });
            });
            app.MapGet("/api/SiteConfigs", (HttpContext ctx) => H.Json(ctx, store.SiteConfigs.Select(kv => new { key = kv.Key, value = kv.Value })));
            app.MapGet("/api/RegExps", (HttpContext ctx) => H.Json(ctx, store.RegExps.Select(kv => new { kv.Key, kv.Value })));
            app.MapGet("/api/States", (HttpContext ctx) => H.Json(ctx, store.States.Select(s => new { s.Id, s.Name })));
            app.MapGet("/api/Menus", (HttpContext ctx) => H.Json(ctx, store.Menus));
            app.MapGet("/api/Quotes", (HttpContext ctx) => H.Json(ctx, store.Quotes[DateTime.Today.DayOfYear % store.Quotes.Count]));
            app.MapGet("/api/ContactStatuses", (HttpContext ctx) => H.Json(ctx, store.ContactStatuses));
            app.MapGet("/api/Faqs", (HttpContext ctx) => H.Json(ctx, store.Faqs));

            // n: 1 IMD and membership, 2 IMD, 3 membership only, 4 ACH authorization
            app.MapGet("/api/terms/{n:int}", (HttpContext ctx, int n) =>
            {
                bool financed = bool.TryParse(ctx.Request.Query["isFinanced"], out bool f) && f;
                int type = int.TryParse(ctx.Request.Query["applicationTypeId"], out int t) ? t : 0;
                string membership = type == 4 ? "Premium" : type == 2 ? "Standard" : null;
                var parts = (n switch
                {
                    1 => new[] { "imd", "member" },
                    2 => new[] { "imd" },
                    3 => new[] { "member" },
                    4 => new[] { "ach" },
                    _ => throw new ApiError(404, $"No terms exist for the type {n}.")
                }).ToList();
                if (parts.Contains("member"))
                {
                    if (membership == null) throw new ApiError(400, "The membership terms need an applicationTypeId of 2 (Standard) or 4 (Premium).");
                    if (financed) parts.Add("financed");
                }
                double price = store.Config(membership == "Premium" ? (financed ? "PREMIUMFINANCED" : "PREMIUMPRICE") : (financed ? "STANDARDFINANCED" : "STANDARDPRICE"));
                string content = string.Concat(parts.Select(p => store.Terms[p]))
                    .Replace("{membership}", membership ?? "")
                    .Replace("{price}", H.Money(price))
                    .Replace("{imdPrice}", H.Money(store.Config("IMDPRICEPAPERLESS")))
                    .Replace("{allAccess}", H.Money(store.Config("TNALLACCESSPRICEPERMONTH")))
                    .Replace("{date}", DateTime.Today.ToString("yyyy-MM-dd"));
                return H.Json(ctx, new { Content = content });
            });

            app.MapGet("/api/Centers", (HttpContext ctx) => H.Json(ctx, H.User(ctx).Centers.Select(c => new { c.CenterId })));
            app.MapGet("/api/Points/{centerId}", (HttpContext ctx, string centerId) =>
            {
                var c = H.User(ctx).Centers.FirstOrDefault(x => x.CenterId == centerId)
                    ?? throw new ApiError(404, $"No center was found with the id {centerId}.");
                var left = c.Members.Where(m => m.Leg == "L").ToList();
                var right = c.Members.Where(m => m.Leg == "R").ToList();
                double Week(List<Member> ms, int back) => ms.Sum(m => m.Points.Count > back ? m.Points[m.Points.Count - 1 - back] : 0);
                // binary pay-out: each completed week pairs the legs' points, the stronger leg's surplus carries over
                double carryL = 0, carryR = 0;
                for (int back = c.Members.Select(m => m.Points.Count).DefaultIfEmpty().Max() - 1; back >= 1; back--)
                {
                    double l = carryL + Week(left, back), r = carryR + Week(right, back), paired = Math.Min(l, r);
                    carryL = l - paired;
                    carryR = r - paired;
                }
                var end = DateTime.Today.AddDays(((int)DayOfWeek.Saturday - (int)DateTime.Today.DayOfWeek + 7) % 7);
                return H.Json(ctx, new
                {
                    HeadCountLeft = left.Count,
                    HeadCountRight = right.Count,
                    CarryOverPointsLeft = carryL,
                    CarryOverPointsRight = carryR,
                    PrevPointsLeft = Week(left, 1),
                    PrevPointsRight = Week(right, 1),
                    CurrentPointsLeft = Week(left, 0),
                    CurrentPointsRight = Week(right, 0),
                    PrevWeekEnding = end.AddDays(-7).ToString("yyyy-MM-dd"),
                    CurrentWeekEnding = end.ToString("yyyy-MM-dd")
                });
            });

            app.MapGet("/api/AppSettings", (HttpContext ctx) => { lock (store) return H.Json(ctx, H.User(ctx).Settings); });
            app.MapPost("/api/AppSettings", async Task<IResult> (HttpContext ctx) => SaveSetting(ctx, store, await H.BodyObject(ctx), true));
            app.MapPut("/api/AppSettings", async Task<IResult> (HttpContext ctx) => SaveSetting(ctx, store, await H.BodyObject(ctx), false));

            // the video host: a media's download page lists its mp4 files, which are served without a token
            app.MapGet("/api/wistia/medias/{id}/download", (HttpContext ctx, string id) =>
            {
                var m = store.Medias.FirstOrDefault(x => x.Id == id) ?? throw new ApiError(404, $"No media was found with the id {id}.");
                string rows = string.Concat(m.Qualities.Select(q => $"<tr><td>mp4</td><td><a href=\"/files/{m.Id}-{q}.mp4\">{q}p</a></td></tr>"));
                return Results.Content($"<html><head><title>{H.Enc(m.Title)}</title></head><body><h1>{H.Enc(m.Title)}</h1><table><tr><th>Format</th><th>File</th></tr>{rows}</table></body></html>",
                    "text/html; charset=utf-8");
            });
            app.MapGet("/api/wistia/files/{name}", (string name) =>
            {
                if (!store.Medias.Any(m => m.Qualities.Any(q => $"{m.Id}-{q}.mp4" == name))) throw new ApiError(404, $"No file was found with the name {name}.");
                // Every listed file, whatever its media or quality, is the same sample.mp4 from
                // the store folder, unlike a real video host, which serves each quality as its own
                // encoding.
                return Results.File(Path.Combine(store.Folder, "sample.mp4"), "video/mp4", enableRangeProcessing: true);
            });
        }

        static IResult TokenError(HttpContext ctx, int status, string error, string description) =>
            H.Json(ctx, new { error, error_description = description }, status);

        static IResult SaveSetting(HttpContext ctx, Store store, JObject body, bool add)
        {
            var s = body.ToObject<AppSetting>();
            if (H.Blank(s.Key)) throw new ApiError(400, "The setting's key is required.");
            lock (store)
            {
                var list = H.User(ctx).Settings;
                var stored = add ? list.FirstOrDefault(x => x.Key == s.Key)
                    : list.FirstOrDefault(x => x.Id == s.Id) ?? list.FirstOrDefault(x => x.Key == s.Key && s.Id <= 0)
                      ?? throw new ApiError(404, $"No setting was found with the id {s.Id}.");
                if (stored == null) list.Add(stored = new AppSetting { Id = store.NextId("setting"), Key = s.Key });
                stored.Key = s.Key;
                stored.Value = s.Value;
                return H.Json(ctx, stored, add ? 201 : 200);
            }
        }
    }
}
