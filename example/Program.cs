// Stand-in for the phone's web view: an ASP.NET Core Blazor host that calls the app's start, serves src/wwwroot at
// the site's root and renders the app's root component, Main, interactively on the server from HostPage.
using DradeBex;
using Microsoft.Extensions.FileProviders;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
MauiProgram.Start(builder.Services);
// A phone's documents folder always exists; the app saves its pictures there.
Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);

var app = builder.Build();
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.GetFullPath(Path.Combine(app.Environment.ContentRootPath, "../src/wwwroot")))
});
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<DradeBex.Host.HostPage>()
    .AddInteractiveServerRenderMode()
    .AddAdditionalAssemblies(typeof(Main).Assembly);
app.Run();
