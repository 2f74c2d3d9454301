/*
 * Sets up the MVC web app with cookie sign-in and binds MyConfig, then routes requests to
 * Test/Index by default.
 */
using Specialist_medical.Models;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
builder.Services.AddHttpContextAccessor();
builder.Services.Configure<MyConfig>(builder.Configuration.GetSection("MyConfig"));
builder.Services.AddAuthentication("Cookies").AddCookie();
var app = builder.Build();
// Authentication must run before authorization so that role checks can see the signed-in user.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllerRoute("default", "{controller=Test}/{action=Index}/{id?}");
app.Run();
