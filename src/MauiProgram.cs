/*
 * Builds the service container once per launch and passes it to ServiceHelper, so code outside
 * constructor injection can resolve services; the timer platform is a single shared instance.
 */
using ZenvoLix.Helpers;
using ZenvoLix.Interfaces;

namespace ZenvoLix
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();

            builder.Services.AddSingleton<IBackgroundTimerPlatform, Droid.BackgroundTimerPlatform>();
            builder.Services.AddTransient<Home>();

            var app = builder.Build();
            ServiceHelper.Initialize(app.Services);
            return app;
        }
    }
}
