using Blazored.Modal;
using DradeBex.Classes;
using DradeBex.Models;
using Microsoft.Extensions.DependencyInjection;

namespace DradeBex
{
    /// <summary>
    /// The app's start, called once by the host that shows Main: it registers the services the
    /// screens inject, then sets up the ads, checks the subscription and gives the day's credits.
    /// </summary>
    public static class MauiProgram
    {
        public static void Start(IServiceCollection services)
        {
            services.AddSingleton<Database>();
            services.AddBlazoredModal();

            Globals.SetupAds();
            Globals.CheckSubscription();
            Globals.GiveDailyFreeCredits();
        }
    }
}
