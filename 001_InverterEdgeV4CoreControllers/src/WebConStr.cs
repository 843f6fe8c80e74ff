using Microsoft.Extensions.Configuration;

namespace InverterEdgeV4Core.Controllers
{
    /// <summary>
    /// 数据库连接字符串：appsettings.json 的 ConnectionStrings 节 (InverterEdge, MotorEdge).
    /// Program.cs sets Config to the host's configuration; without a host the file next to the program is read.
    /// </summary>
    public static class WebConStr
    {
        public static IConfiguration Config { get; set; } = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json", optional: true).Build();

        /// <summary>采集数据库 inverteredge_v4_0_2</summary>
        public static string GetConnStr() => Config.GetConnectionString("InverterEdge");

        /// <summary>振动数据库 motoredge_v1</summary>
        public static string GetConnStr_DT() => Config.GetConnectionString("MotorEdge");
    }
}
