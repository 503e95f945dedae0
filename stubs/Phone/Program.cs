// Stands in for the phone's launcher: starts the platform and the app as a phone does, then takes commands from standard input.
using System;
using Xamarin.Forms;
using ZalveTo.Recruitment.Forms;

namespace Stubs.Phone
{
    public static class Program
    {
        // The platform, then the app created, made current and started (OnStart).
        public static App Start()
        {
            PhonePlatform.Init();
            App app = null;
            PhonePlatform.Run(() =>
            {
                app = new App();
                Application.Current = app;
                app.SendStart();
            });
            return app;
        }

        public static void Main()
        {
            Start();
            Console.WriteLine(Screen.Render());
            Commands.Loop(Console.In, Console.Out);
            Console.WriteLine("(phone off)");
        }
    }
}
