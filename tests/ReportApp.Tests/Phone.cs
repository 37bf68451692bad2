using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using PhoneHost;
using ReportApp;
using ReportApp.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportApp.Tests
{
    /// <summary>
    /// The API stand-in, started in-process on a free 127.0.0.1 port over a copy of its data file,
    /// with the phone's documents folder (where token.json goes) in a temporary home.
    /// </summary>
    public sealed class Api : IDisposable
    {
        readonly WebApplication app;
        public string Url { get; }
        public string DataFile { get; }
        public string TokenFile { get; }

        public Api()
        {
            var home = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            TokenFile = Path.Combine(home, "Documents", AccountService.Token_FILE);
            DataFile = Path.Combine(home, "data.json");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data.json"), DataFile);
            app = ReportApi.Server.Create(DataFile, new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            Url = app.Urls.First() + "/";
        }

        public void Dispose() => app.StopAsync().GetAwaiter().GetResult();
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<Api>
    {
    }

    /// <summary>Starts the app in the phone host as a new process would: the app's statics as they start.</summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly Api api;
        protected Host host;
        protected string screen;

        protected PhoneTest(Api api)
        {
            this.api = api;
        }

        protected string Start()
        {
            host?.Dispose();
            MainPage.Username = null;
            HomePage.getMenu = true;
            AccountService.Token = null;
            host = new Host();
            return screen = host.Start(api.Url);
        }

        protected string SignIn(string login, string password)
        {
            File.Delete(api.TokenFile);
            Start();
            Do("type email " + login);
            Do("type password " + password);
            return Do("tap ورود");
        }

        protected string Do(string command) => screen = host.Do(command);

        /// <summary>The page's part of the screen, without the side menu.</summary>
        protected static string Page(string text) => text.Split("-- menu --")[0];

        protected static string Menu(string text) => text.Contains("-- menu --") ? text.Split("-- menu --")[1] : "";

        protected static int Rows(string text) =>
            int.Parse(text.Split('\n').First(l => l.StartsWith("[list")).Split(' ')[^2]);

        public void Dispose() => host?.Dispose();
    }
}
