/*
 * One app for the whole test run, as the phone runs it: stubs/Server in-process on a free loopback
 * port, the app pointed at it, the phone platform started and the App created. Work runs on the
 * phone's main thread until the app is idle.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Stubs.Phone;
using Stubs.Server;
using Xunit;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.Forms;

namespace QUABETO.Recruitment.Tests
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }

    public class AppFixture : IDisposable
    {
        public const string Imd = "111-11-111A";
        public const string Password = "secret1";

        public AppFixture()
        {
            Server = ServerHost.StartAsync().GetAwaiter().GetResult();
            Url = Server.Urls.First();
            Environment.SetEnvironmentVariable("RECRUITMENT_API_URL", Url + "/api");
            Environment.SetEnvironmentVariable("PHONE_DATA_DIR", Path.Combine(Path.GetTempPath(), "recruitment-tests-" + Guid.NewGuid().ToString("N")));
            App = Stubs.Phone.Program.Start();
        }

        public WebApplication Server { get; private set; }
        public string Url { get; }
        public App App { get; }

        /// <summary>
        /// Runs the work on the main thread until the app is idle, and returns its result.
        /// </summary>
        public T Run<T>(Func<Task<T>> work)
        {
            Task<T> task = null;
            PhonePlatform.Run(() => task = work());
            return task.GetAwaiter().GetResult();
        }

        public void Run(Func<Task> work)
        {
            Run(async () => { await work(); return true; });
        }

        public void Run(Action work)
        {
            PhonePlatform.Run(work);
        }

        /// <summary>
        /// Types a command on the phone and returns the screen.
        /// </summary>
        public string Phone(string command)
        {
            return Commands.Run(command);
        }

        /// <summary>
        /// Types the commands in turn and returns the last screen.
        /// </summary>
        public string Phone(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
                screen = Phone(command);
            return screen;
        }

        /// <summary>
        /// Waits, inside work run on the main thread, until the condition holds (10 s at most).
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition(), "timed out");
        }

        /// <summary>
        /// Starts the app again as the phone starts it (a new App, current and started) and checks
        /// the screen it comes up with, errors included; the test run's app is current again after.
        /// </summary>
        public void Restart(Action<string> check)
        {
            lock (MainThread.Errors) MainThread.Errors.Clear();
            Stubs.Phone.Program.Start();
            try
            {
                check(Screen.Render());
            }
            finally
            {
                Run(() => Xamarin.Forms.Application.Current = App);
            }
        }

        public void LogIn()
        {
            Run(async () =>
            {
                await AuthenticationService.LoginAsync(Imd, Password);
                await GlobalService.LoadEssentials();
            });
        }

        public void StopServer()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// A fresh server (seed state, no tokens) on the same address.
        /// </summary>
        public void RestartServer()
        {
            StopServer();
            Server = ServerHost.StartAsync(Url).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }
    }
}
