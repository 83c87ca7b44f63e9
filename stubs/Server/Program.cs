// Stands in for the festival's web services, the Eventive API and the festival's sign-in service, so that the app
// can run on this machine (the host sends every request of the app here, path and query kept).
// Options: --urls http://127.0.0.1:5080, --data DIR (the sample festival; default data/ beside the program, copied
// from stubs/Server/data), --store DIR (device registrations, messages, error reports; default a new temporary
// folder), --sign-in-as LOGIN (the account the sign-in page and the Facebook/Google/Apple stand-ins stand for;
// default the first account of data/users.json).
namespace Fenrilor.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>The server with its routes, not yet started.</summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
            var data = new FestivalData(
                builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data"),
                builder.Configuration["store"],
                builder.Configuration["sign-in-as"]);

            WebApplication app = builder.Build();
            FestivalApi.Map(app, data);
            EventiveApi.Map(app, data);
            SignInApi.Map(app, data);
            SoapApi.Map(app, data);
            TicketDeskApi.Map(app, data);

            app.Logger.LogInformation("Festival days: {First:d} to {Last:d}; signing in as {Login}; store: {Store}",
                data.Festival.FirstDay.AddDays(data.ShiftDays), data.Festival.FirstDay.AddDays(data.ShiftDays + 2), data.SignInAs.Login, data.Store);
            return app;
        }
    }
}
