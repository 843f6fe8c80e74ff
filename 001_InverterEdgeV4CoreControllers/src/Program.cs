using InverterEdgeV4Core.Controllers;

// Web start: hosts CUDataController and ChartDataController (/CUData/<action>, /ChartData/<action>).
// The address comes from --urls, e.g. dotnet run -- --urls http://127.0.0.1:5080
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Services.AddControllers();
var app = builder.Build();
WebConStr.Config = app.Configuration;
app.MapControllers();
app.Run();
