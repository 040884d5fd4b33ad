// Stand-in for the WeldeRex backend, messaging server and SMS gateway: an ASP.NET Core minimal API on 127.0.0.1 with state in memory.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace WeldeRex.Server
{
    public sealed class StubServer : IDisposable
    {
        readonly WebApplication _app;

        StubServer(WebApplication app, ServerState state)
        {
            _app = app;
            State = state;
        }

        public string Url { get; private set; }
        public ServerState State { get; }

        public static StubServer Start(string url = "http://127.0.0.1:0", string seedPath = null)
        {
            var dir = Path.GetDirectoryName(typeof(StubServer).Assembly.Location);
            var state = ServerState.Load(seedPath ?? Path.Combine(dir, "seed.json"));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = dir });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            var backend = new Backend(state);
            app.MapGet("/", () => Results.Text("WeldeRex server stand-in"));
            app.MapGet("/page/{name}", (string name) => Pages.Get(name) is string html ? Results.Content(html, "text/html; charset=utf-8") : Results.NotFound());
            app.MapGet("/files/{name}", (string name) =>
            {
                lock (state.Sync)
                    return state.Files.TryGetValue(name, out var f) ? Results.Bytes(f.Bytes, f.ContentType) : Results.NotFound();
            });
            app.MapPost("/{module}/{action}", async (HttpContext ctx, string module, string action) =>
            {
                var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
                return Results.Text(backend.Handle(ctx.Request, form, module + "/" + action), "application/json; charset=utf-8");
            });
            app.StartAsync().GetAwaiter().GetResult();
            var server = new StubServer(app, state);
            server.Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
            return server;
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IAsyncDisposable)_app).DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        internal Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();
    }

    static class Pages
    {
        public static string Get(string name) => name switch
        {
            "agreement.html" => Html("用户服务协议", "欢迎使用本教师端应用。注册或使用本应用即表示您同意本协议。",
                "您应使用真实的手机号注册，并妥善保管账号和密码。", "您在班级、学生和教务组中的操作应遵守学校的管理规定。", "我们可能根据需要更新本协议，更新后的协议将在应用内公布。"),
            "privacy.html" => Html("隐私政策", "我们重视您的个人信息保护。", "我们收集您的手机号、姓名和头像，用于账号登录和班级管理。",
                "学生的学习记录仅向其所在班级的老师和教务长展示。", "未经您的同意，我们不会向第三方提供您的个人信息。"),
            _ => null
        };

        static string Html(string title, params string[] paragraphs) =>
            $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head><body><h1>{title}</h1>"
            + string.Concat(paragraphs.Select(p => $"<p>{p}</p>")) + "</body></html>";
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var i = Array.IndexOf(args, "--urls");
            var url = i >= 0 && i + 1 < args.Length ? args[i + 1]
                : args.FirstOrDefault(a => a.StartsWith("--urls="))?.Substring(7) ?? "http://127.0.0.1:5080";
            using var server = StubServer.Start(url);
            Console.WriteLine($"WeldeRex server stand-in listening on {server.Url}");
            server.WaitForShutdownAsync().GetAwaiter().GetResult();
        }
    }
}
