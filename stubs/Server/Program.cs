// Stands in for the app's back end: builds and runs the REST API and its OAuth token endpoint.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Stubs.Server
{
    public static class ServerHost
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        // Builds and starts the server on its own fresh state (seed.json beside this assembly); app.Urls holds the bound address.
        public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0")
        {
            var app = Build(new string[0], url, false);
            await app.StartAsync();
            return app;
        }

        public static WebApplication Build(string[] args, string url, bool log)
        {
            string dir = Path.GetDirectoryName(typeof(ServerHost).Assembly.Location);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ApplicationName = typeof(ServerHost).Assembly.GetName().Name,
                ContentRootPath = dir
            });
            builder.Logging.ClearProviders();
            if (log)
            {
                builder.Logging.AddSimpleConsole();
                builder.Logging.SetMinimumLevel(LogLevel.Warning);
                builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            }
            if (url != null) builder.WebHost.UseUrls(url);
            else if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls(DefaultUrl);

            var store = Store.Load(Path.Combine(dir, "seed.json"), dir);
            var app = builder.Build();
            app.Use(async (ctx, next) =>
            {
                try { await next(); }
                catch (ApiError e) { await Write(ctx, e.Status, new { e.Message }); }
                catch (JsonException e) { await Write(ctx, 400, new { Message = "The request body is not valid: " + e.Message }); }
                catch (Exception e) { await Write(ctx, 500, new { Message = "An error has occurred: " + e.Message }); }
            });
            app.Use((ctx, next) =>
            {
                // "/api//terms/4/" and "/api/SiteConfigs/" match "/api/terms/4" and "/api/SiteConfigs"
                string p = ctx.Request.Path.Value ?? "/";
                while (p.Contains("//")) p = p.Replace("//", "/");
                if (p.Length > 1) p = p.TrimEnd('/');
                ctx.Request.Path = p == "" ? "/" : p;
                return next();
            });
            app.UseRouting();
            app.Use(async (ctx, next) =>
            {
                string p = ctx.Request.Path.Value.ToLowerInvariant();
                if (p.StartsWith("/api") && p != "/api/token" && !p.StartsWith("/api/wistia/"))
                {
                    string auth = ctx.Request.Headers.Authorization.ToString();
                    var user = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.UserOfToken(auth.Substring(7).Trim()) : null;
                    if (user == null)
                    {
                        await Write(ctx, 401, new { Message = "Authorization has been denied for this request." });
                        return;
                    }
                    ctx.Items["user"] = user;
                }
                await next();
            });
            Endpoints.Map(app, store);
            EndpointsCrm.Map(app, store);
            EndpointsShop.Map(app, store);
            app.MapFallback((HttpContext ctx) => H.Json(ctx, new { Message = "No resource was found that matches the request URI '" + ctx.Request.Path + "'." }, 404));
            return app;
        }

        static async Task Write(HttpContext ctx, int status, object body)
        {
            if (ctx.Response.HasStarted) return;
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(JsonConvert.SerializeObject(body));
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerHost.Build(args, null, true).Run();
        }
    }
}
