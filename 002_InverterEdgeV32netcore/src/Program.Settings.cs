/*
 * Holds the shared static settings of the edge service, and the routines that act on them. The
 * settings are database and table names, per-drive tables of parameter numbers with their data
 * types, trace setup values, timer periods and run flags. AuxThread starts one repeating auxiliary
 * timer unless an enabled one already exists; ReorganizeArray and ReorganizeData regroup the
 * jagged array of per-device thread parameters, and GenerateTestArray with GenerateRandomIP builds
 * random input of that shape. WriteDatarecordByMQTT reads datarecord rows from MySQL and publishes
 * each row as one JSON message through its own short-lived MQTT client, and
 * CreatNewAllTableOneYear creates new-year tables and then drops tables older than six months.
 * Field initializers here run in textual order, so the Auxnumber arrays and DataToThread take
 * their sizes from MaxCUnumber and CUnumber when the type initializes, and later changes to those
 * counts do not resize them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Text.Json;
using System.Xml;
using static InverterEdgeV32netcore.MethodLibrary;
using Dec;
using MQTTnet.Protocol;
using MQTTnet;
using Newtonsoft.Json;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
         
        public partial class Program
        {
            //参数设置
            static SINAMICSInvert Inverter = new SINAMICSInvert(100); 

            /// <summary>
            /// Upper bound read during static initialization to size Auxnumber, Auxnumber2 and,
            /// through CUnumber, DataToThread; the Inverter field is built with a literal 100
            /// instead, so raising this value alone leaves Inverter.VectorInfo at 100 rows.
            /// </summary>
            public static int MaxCUnumber = 100;//系统最多星形点数--100同时最多同时接收数据数100
            /// <summary>
            /// Starts equal to MaxCUnumber; DataToThread reads it during static initialization, so
            /// its outer length stays 100 whatever value is assigned to this field later.
            /// </summary>
            public static int CUnumber = MaxCUnumber;//实际星形点数（启动时按可连接的装置数设定）
            /// <summary>
            /// Sized once from MaxCUnumber, so valid device indexes run from 0 to 99; the same
            /// holds for Auxnumber2.
            /// </summary>
            public static int[] Auxnumber = new int[MaxCUnumber];//各装置trace1轮换轴序号
            public static int[] Auxnumber2 = new int[MaxCUnumber];//各装置trace2轮换轴序号
            /// <summary>
            /// Written only by WriteDatarecordByMQTT, and only when the send date it fetches has at
            /// least 10 characters; a shorter date leaves the previous value in place.
            /// </summary>
            public static string Currentday = "";//datarecord发送日期中的日
            public static string LogPath;//日志路径（配置文件）
            public static string KeyPath;//key文件路径（配置文件）
            public static bool trylicense = false;//是否处于试用
            /// <summary>
            /// 24*60*60*1000 = 86,400,000 ms; the product is computed in int and then widened to
            /// double, which fits because it is far below int.MaxValue.
            /// </summary>
            public static double tryinterval = 24 * 60 * 60 * 1000;//试用计数周期（毫秒，一天）
            public static Capacitor_V2._1.LicenseStatus LicenseStatus;//授权库返回的授权状态

            /// <summary>
            /// Database name passed as the first argument to the MySQL helpers in this file,
            /// including the datarecord query, the protocol-settings read and the probe for old
            /// tables.
            /// </summary>
            public static string SQLname = "inverteredge_v4_0_2";//数据库名
            /// <summary>
            /// When true, CreatNewAllTableOneYear also creates new-year sysinforecord tables and
            /// ages them out together with the other families.
            /// </summary>
            public static bool V41= true;//是否为V41版本
            //** 获取表格key/
            public static string SQLRealDataSheetName = "realdata";//数据库综合
            /// <summary>
            /// These realdata names act as base names: CreatNewAllTableOneYear passes them to
            /// CreatNewTableOneYear and DelHistoryTable, and the plain realdata name with a yyyy_MM
            /// suffix is the table probed before any deletion.
            /// </summary>
            public static string SQLRealData_ALMSheetName = "realdata_alm";//数据库AFE实时数据表							
            public static string SQLRealData_SLMSheetName = "realdata_slm";//数据库SLM实时数据表
            public static string SQLRealData_BLMSheetName = "realdata_blm";//数据库BLM实时数据表									
            public static string SQLRealData_CUSheetName = "realdata_cu";//数据库CU实时数据表
            public static string SQLEventDataSheetName = "eventrecord";//数据库事件数据表							
            public static string SQLEventDataSheetNameEN = "eventrecord_en";//数据库事件数据表	
            /// <summary>
            /// faultrecord gets new-year tables in CreatNewAllTableOneYear but is not in its
            /// six-month deletion list, unlike the inverter and infeed fault tables.
            /// </summary>
            public static string SQLFaultSheetName = "faultrecord";//数据库故障数据表
            public static string SQLinverterFaultSheetName = "inverterfaultrecord";//数据库故障数据表
            public static string SQLInfeedFaultSheetName = "infeedfaultrecord";//数据库故障数据表
            public static string SQLLastFaultSheetName = "inforecord";//数据库上一次故障数据表
            public static string SQLInverterParameter = "inverterparameter";//数据库变频器参数表
            public static string SQLAsset = "assetrecord";//数据库变频器资产表
            public static string SQLCurrentRecord = "currentrecord";//数据库当日数据记录表
            /// <summary>
            /// WriteDatarecordByMQTT passes the literal "datarecord" to both its date lookup and
            /// its query instead of this field, so renaming the table here does not change what
            /// that method reads.
            /// </summary>
            public static string SQLDataRecord = "datarecord";//数据库历史数据记录表
            public static string SQLUserConfig = "userdataconfig";//数据库用户数据配置表
            //V20-1.476新增
            public static string SQLUserDefined = "userdefined";//数据库用户自定义表
            public static string SQLParameters = "parametersetting";//数据库参数设定表
            public static string SQLBackupPath = "databackup";//数据库参数表
            public static string SQLDataPath = "data";//数据库参数表
            //**
            public static string SQLInverterConfig = "inverterconfig";//变频器配置表
            public static string SQLInverterConfigKey = "inverterconfigfilter";//变频器配置筛选表
            public static string SQLeventidinfo = "eventidinfo"; //事件记录编号表
            public static string SQLsysinforecord = "sysinforecord"; //sysinfo表
            public static string SQLFaultsolution = "faultsolution"; //faultsolution表
            public static string SQLFaultsolutionen = "faultsolution_en"; //faultsolution表

            //读取基本参数数据结构设定
            public static string[,] P107 = new string[,]{ 
                { "107", "i16" },    //107 bit15 为告警， bit13 为故障
                { "101", "u16" },     //r0107.0
            };
            /// <summary>
            /// Two-column rows: a parameter number as text, then its data type; across the tables
            /// in this file the type strings are i16, u16, i32, u32 and float.
            /// </summary>
            public static string[,] asset = new string[,]{
               { "203","i16" },//变频器额定输入电流r0203[0]
                { "200", "u16"},////变频器额定电压 r0200
                { "300","i16" },//r0300[0]：电机额定电流
                { "301", "u16"},////r0301[0]：电机额定功率
                { "304","float" },////r0304[0]：电动机额定电压
                { "305","float" },////r0305[0]：电机额定电流
                { "307","float" },////r0307[0]：电机额定功率
                { "310","float" },////电机额定频率r0310[0]
                { "311","float" },//r0311[0]：电机额定转速
                { "400", "i16"}, //伺服驱动PROFIdrive的设备类型
            };


            /// <summary>
            /// Same two-column layout as asset with a different set of numbers; like asset it ends
            /// with a 400/i16 row.
            /// </summary>
            public static string[,] DCMasset = new string[,]{

                { "50101","float" },//r0200DCM执行机构
                { "50100", "float"},////r0300[0]：电机额定电流
                { "50102","float" },////r0301[0]：电机额定功率
                { "400","i16" }, //伺服驱动PROFIdrive的设备类型

            };


            /// <summary>
            /// Three-column rows of number, type and a third text field that tells apart rows
            /// sharing a number (37 appears with 3 and with 1, 39 with 1 and with 2). This table,
            /// GH150MMParamters, SL150MMParamters and G120Paramters all have 23 rows with the same
            /// type in every position: one i16, four u16, twelve float, one u32, then five float.
            /// </summary>
            public static string[,] S120MMParamters = new string[,]{

                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                 { "898", "u16","0" },//fpara37.3
                 { "899", "u16","0" },//fpara39 拉力

                 { "70", "float","0" },//r0070实际直流母线电压  20220601改为float
                { "62", "float","0" },//实际输入电压
                { "63", "float","0" },//实际输出电流 20220601 float单位改为A
                { "68", "float","0" },//
                { "79", "float","0" },//
                { "80", "float","0" },//
                { "37", "float","3" },
                { "35", "float","0" },//Ts电机温度
                { "37", "float","1" },//过程块模拟量输出a  xyz信息
                { "32", "float","0" },//r0032 实际功率 motoring + / braking -
                 { "76", "float","0" },//
                { "78", "float","0" },//
                { "251", "u32","0" },//
                  { "207", "float","0" },//
                  { "305", "float","0" },//
                 { "1801", "float","0" },//
                 {"39" ,"float","1"},//fpara39_1 需要乘以固定系数1000
                 { "39","float" ,"2"},//fpara39_2 需要乘以固定系数1000

            };
            /// <summary>
            /// Row-for-row like S120MMParamters except that its last two rows read 42 where that
            /// table reads 39.
            /// </summary>
            public static string[,] GH150MMParamters = new string[,]{

                { "2", "i16", "0" },
                { "2131", "u16","0" },//
                
                { "2132", "u16", "0"},////
                 { "898", "u16","0" },//fpara37.3
                 { "899", "u16","0" },//fpara39

                 { "70", "float","0" },//r0070实际直流母线电压  20220601改为float
                { "62", "float","0" },//Ud实际输入电压
                { "63", "float","0" },//Id实际输出电压 20220601 float单位改为A
                { "68", "float","0" },//
                { "79", "float","0" },//
                { "80", "float","0" },//
                { "37", "float","3" },
                { "35", "float","0" },//Ts电机温度
                { "37", "float","1" },
                { "32", "float","0" },//r0032 实际功率 motoring + / braking -
                 { "76", "float","0" },//
                { "78", "float","0" },//
                { "251", "u32","0" },//
                  { "207", "float","0" },//
                  { "305", "float","0" },//
                 { "1801", "float","0" },//
                 {"42" ,"float","1"},//fpara39_1 需要乘以固定系数1000
                 { "42","float" ,"2"},//fpara39_2 需要乘以固定系数1000
            };

            /// <summary>
            /// Nineteen rows; the first five are the same as in the other drive tables, and most of
            /// the rest are five-digit numbers, with 50072 the only one carrying third field 1.
            /// </summary>
            public static string[,] DCMParameters = new string[,]{

                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                { "898", "u16","0" },//fpara37.3
                { "899", "u16","0" },//fpara39 拉力
                { "50015", "float","0" },//r0070实际直流母线电压  20220601改为float
                { "60", "float","0" },//实际输入电压 50012:DC link voltage poti,50036：DC link voltage normalized to inverter nominal voltage
                { "63", "float","0" },//实际输出电流 20220601 float单位改为A
                { "68", "float","0" },//
                { "52141", "float","0" },//
                { "80", "float","0" },//
                { "50012", "float","0" },//r0032 实际功率 motoring + / braking -
                { "32", "float","0" },//
                { "50036", "float","0" },//
                { "50019", "float","0" },//
                  { "50960", "u32","0" },//
                  { "50072", "float","1" },//
                  { "50100", "float","0" },
                 {"50013" ,"float","0"},//实际力矩
            };

            /// <summary>
            /// Same 23-row shape as S120MMParamters, but 62 appears three times with third field 0
            /// (sixth, seventh and twenty-first rows), and its last two rows read 42.
            /// </summary>
            public static string[,] SL150MMParamters = new string[,]{

                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                 { "898", "u16","0" },//fpara37.3
                 { "899", "u16","0" },//fpara39 拉力

                 { "62", "float","0" },//r0070实际直流母线电压  20220601改为float
                { "62", "float","0" },//实际输入电压
                { "63", "float","0" },//实际输出电流 20220601 float单位改为A
                { "68", "float","0" },//
                { "79", "float","0" },//
                { "80", "float","0" },//
                { "37", "float","3" },
                { "35", "float","0" },//Ts电机温度
                { "37", "float","1" },//过程块模拟量输出a  xyz信息
                { "32", "float","0" },//r0032 实际功率 motoring + / braking -
                 { "76", "float","0" },//
                { "78", "float","0" },//
                { "251", "u32","0" },//
                  { "207", "float","0" },//
                  { "305", "float","0" },//
                  { "62", "float","0" },//
                 {"42" ,"float","1"},//fpara39_1 需要乘以固定系数1000
                 { "42","float" ,"2"},//fpara39_2 需要乘以固定系数1000
            };

            /// <summary>
            /// Same 23-row shape; against S120MMParamters the tenth and eleventh rows read 31 and
            /// 33, and its two 37 rows carry third fields 3 and 0 instead of 3 and 1.
            /// </summary>
            public static string[,] G120Paramters = new string[,]{

                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                 { "898", "u16","0" },//fpara37.3
                 { "899", "u16","0" },//fpara39 拉力

                 { "70", "float","0" },//r0070实际直流母线电压  20220601改为float
                { "62", "float","0" },//实际输入电压
                { "63", "float","0" },//实际输出电流 20220601 float单位改为A
                { "68", "float","0" },//
                { "31", "float","0" },
                { "33", "float","0" },//
                { "37", "float","3" },
                { "35", "float","0" },//Ts电机温度
                { "37", "float","0" },
                { "32", "float","0" },//r0032 实际功率 motoring + / braking -
                 { "76", "float","0" },//
                { "78", "float","0" },//
                { "251", "u32","0" },//
                  { "207", "float","0" },//
                  { "305", "float","0" },//
                 { "1801", "float","0" },//
                 {"39" ,"float","1"},//fpara39_1 需要乘以固定系数1000
                 { "39","float" ,"2"},//fpara39_2 需要乘以固定系数1000

            };
            /// <summary>
            /// Four rows: the three leading rows shared with every *Paramters table in this file,
            /// then 9976.
            /// </summary>
            public static string[,] CUParamters = new string[,]{
                //协议1
                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                { "9976","float","0" },//CU环境温度
            };

            /// <summary>
            /// The five shared leading rows plus 70; SLMParamters and ALMParamters begin with these
            /// same six rows and extend them.
            /// </summary>
            public static string[,] BLMParamters = new string[,]{
                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                { "898", "u16","0" },//fpara37.3
                { "899", "u16","0" },//fpara39 拉力
                { "70", "float","0" }//r0070实际直流母线电压  20220601改为float
            };
            /// <summary>
            /// Twelve rows; ALMParamters is exactly this list with 74 and 88 appended.
            /// </summary>
            public static string[,] SLMParamters = new string[,]{
                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                { "898", "u16","0" },//fpara37.3
                { "899", "u16","0" },//fpara39 拉力
                { "70", "float","0" },//r0070实际直流母线电压  20220601改为float
                { "66", "float","0" },//实际输入电压
                { "68", "float","0" },//实际输出电流 20220601 float单位改为A
                { "82", "float","0" },//
                { "3405", "u16","0" },//
                { "3661","float","0" },////r3661 设定程序转换点，时基为ms 
                { "3662", "float","0" },//
            };

            public static string[,] ALMParamters = new string[,]{
                { "2", "i16", "0" },
                { "2131", "u16","0" },//实际转速命令：p1070[0]？抄读
                
                { "2132", "u16", "0"},////实际目标转距s：p1511?抄读
                 { "898", "u16","0" },//fpara37.3
                 { "899", "u16","0" },//fpara39 拉力
                 { "70", "float","0" },//r0070实际直流母线电压  20220601改为float
                { "66", "float","0" },//实际输入电压
                { "68", "float","0" },//实际输出电流 20220601 float单位改为A
                { "82", "float","0" },//
                { "3405", "u16","0" },//
                { "3661","float","0" },////r3661 设定程序转换点，时基为ms 
                { "3662", "float","0" },
                { "74", "float","0" },
                { "88", "float","0" },
            };
            /// <summary>
            /// Eight rows, each with third field 0; inverterTrace1SettingParameterValue also holds
            /// eight entries, so the two lists line up one to one by position.
            /// </summary>
            public static string[,] inverterTrace1SettingParameterNo = new string[,]{

                { "4710","i16" ,"0"},//设定FT1的预触发缓冲倍数DA8.0
                { "4715","u32" ,"0"},//设定FT1的第一个连续采样间隔
                { "4716", "u32","0"},//设定FT1的第二个连续采样间隔
                { "4720","float" ,"0"},//FT1输入通道官方的选择DBF3.0
                { "4721", "float","0"},//FT1输入通道官方的选择DBF3.1
                { "4722", "float","0"},//FT1输入通道官方的选择DBF3.2
                { "4723", "float","0"},//FT1输入通道官方的选择DBF3.3
                { "4711","u32" ,"0"},//激活的跟踪记录组	
                //2024-4-15改为4720-4723幅值需要根据验证结果确定
            };

            /// <summary>
            /// Eight values kept as text, the same count as the rows of
            /// inverterTrace1SettingParameterNo; one of them is the negative number -2048.
            /// </summary>
            public static string[] inverterTrace1SettingParameterValue = new string[]{

                "6" ,//触发周期预加载倍数，默认0？
                "8",//DA8.0[0]-[3]为8时
                "8",
                "4",//DA8.0[0]-[3]为64时解码4
            "4096",
            "-2048",
            "4",
            "0"//FT1的第一个连续采样间隔，取值为0表示该间隔不采样。 建议取值：0？
         };

            //实时2
             public static string[] inverterTrace2SettingParameterValue = new string[]{

                "2" ,//触发周期预加载倍数，默认0？
                "1",//FT15[0]--FT15[12]，只有FT15[2],FT15[4]受外部影响    
            "0.25",//FT15[0]-[3]为64时解码4
            "300.25",//FT1的第一个连续采样间隔，取值为0表示该间隔不采样。 建议取值：0？
            "-30",
            "0.25",
            "1",
         };

            /// <summary>
            /// Seven rows, each with third field 1 where the trace1 rows use 0;
            /// inverterTrace2SettingParameterValue has seven values to match. It has a single 4712
            /// float row where trace1 has 4715 and 4716 as u32.
            /// </summary>
            public static string[,] inverterTrace2SettingParameterNo = new string[,]{
                { "4710","i16" ,"1"},//设定FT1的预触发缓冲倍数DA8.0
                { "4712","float" ,"1"},//设定FT1的第一个连续采样间隔
                { "4720","float" ,"1"},//FT1输入通道官方的选择DBF3.0
                { "4721", "float","1"},//FT1输入通道官方的选择DBF3.1
                { "4722", "float","1"},//FT1输入通道官方的选择DBF3.2
                { "4723", "float","1"},//FT1输入通道官方的选择DBF3.3
                { "4711","u32" ,"1"},//激活的跟踪记录组	
                //2024-4-15改为4720-4723幅值需要根据验证结果确定
            };

            /// <summary>
            /// Eight consecutive numbers from 4730 to 4737, every one u32 with third field 0; both
            /// trigger lists below also hold eight numbers.
            /// </summary>
            public static string[,] inverterTrace1SettingSignalParameterNo = new string[,]{

                { "4730","u32","0" },//设定FT1的信号接线来源DA9.0.31
                { "4731","u32","0" },
                { "4732","u32","0" },
                { "4733","u32","0" },
                { "4734","u32","0" },
                { "4735","u32","0" },
                { "4736","u32","0" },
                { "4737","u32","0" },

            };

            /// <summary>
            /// Number-only list with no type column; eight entries, the same count as the
            /// signal-source rows above.
            /// </summary>
            public static string[] inverterTrace1FaultTriggerMMParameterNo = new string[]{//联网默认采集
                "62",//顺序 从低位开始 依次变频器故障、电机过流、直流母线过压、直流母线欠压、电机过载、变频器过载、实际力矩、 实际转速
                "63",
                "70",
                 "79",
              "68",
              "2131",
              "75",
                  "77"
              
            };


            //2024-3-5 调整开始结束时间更小
            public static string[,] inverterTrace2FaultTriggerMMParameterNo = new string[,]{//预测发送
                { "69","0"},
                { "69","1"},
                { "69","2"},
                {"66","0"}
            };

            /// <summary>
            /// Eight numbers, like the MM trigger list; 2131, 70 and 68 appear in both lists.
            /// </summary>
            public static string[] inverterTrace1FaultTriggerLMParameterNo = new string[]{//小修开始结束信号
                "66",//小修开始电流 实时2 进行
                "82",//过程块模拟量输出b
                "2131",//转速
                "70",//直流母线电压
                "68",//电机功率
                "72",//预测备用
                "3661",//r3661 设定程序转换点，时基为ms
                "3662",//r3661 设定程序转换点，时基为ms
             };

            /// <summary>
            /// Eight consecutive numbers from 4740 to 4747, while the trace2 record list below
            /// holds four, from 4750 to 4753.
            /// </summary>
            public static string[] inverterTrace1RecordParameterNo = new string[]{
                "4740",//示波器记录值0
                "4741",//示波器记录值1
                "4742",//示波器记录值2
                "4743",//示波器记录值3
                "4744",//示波器记录值4
                "4745",//示波器记录值5
                "4746",//示波器记录值6
                "4747",//被记录信号的重启动状态
            };

            public static string[] inverterTrace2RecordParameterNo = new string[]{
                "4750",//示波器记录值0
                "4751",//示波器记录值1
                "4752",//示波器记录值2
                "4753",//示波器记录值3
            };


            //故障变量
            public static string[,] faultParameterNo = new string[,]{
                   { "952","u16"},//故障参数 主动故障值	
                 { "945", "u16"},//故障代码 OfProject	
                 { "949","u16"},//故障值	
                 { "948", "u32"},//故障时间	
                 { "2109", "u32"},//故障时间 ms 需要故障代码+该值取最新
                 { "3120",  "u32"},//故障时间	
                 { "3122",  "u32"},//故障时间ms  3120+3122 ms	
                 { "2130","u16" },//故障信号编号	
                 { "2136","u16" },//新的未确认的故障号	
            };


            //告警变量
            public static string[,] alarmParameterNo = new string[,]{
                { "2111","u16"},
                { "2122","u16"},
                { "2124","i32"},
                { "2123", "u32"},
                { "2125", "u32"},//告警发生ms	
                { "3121",  "u32"},//故障时间	
                { "3123",  "u32"},//故障时间ms 	
                { "2145","u16" },
                { "2146","u16" },

            };
            //为了计算寿命固定参数
            public static string[,] MMfixparameters = new string[,]{
                //协议1
                { "296","u16"},//整流器制动方式决定整流器制动电阻功率
                { "297","u16"},//bit13 0：P0751.13 +P0738.13   1：P0751.13 +p0384 <0：-p0384
                { "251","u32"},
                { "252","u32"},//r0252 直流母线实际电流

                { "650", "u32"}, //IGBT模块的当前结温r0078.40    SINA
                { "651", "u32"},//冷却器入口处的冷却液温度r0078.38
                { "39","float"},//fpara39--“电机轴的转矩”机械转矩
                { "207","float"},
                { "67","float"},
                { "305","float"},//额定电流
                { "333","float"},//电机极对数
                { "1084","float"},//额定转速1084
                { "1087","float"},//电动机极数 
                { "1530","float"},//励磁电流实际值
                { "1531","float"},//额定励磁电流
                { "1538","float"},//通过p1900 参数辨识计算得出的转子漏感 * 44
                { "1539","float"},//通过p1900 参数辨识计算得出的转子漏感
                { "2002","float"},
                { "2003","float"},
                { "115","float"},
                { "1800","float"},
                { "210","u16"},//直流回路设计寿命
        };

            /// <summary>
            /// Thirteen rows; compared with MMfixparameters it has no 251, 252, 207, 67, 333, 1530,
            /// 1531, 115 or 1800 rows and reads 1083 and 1086 where that table reads 1084 and 1087.
            /// </summary>
            public static string[,] S200MMfixparameters = new string[,]{
                //协议1
                { "296","u16"},//整流器制动方式决定整流器制动电阻功率
                { "297","u16"},//bit13 0：P0751.13 +P0738.13   1：P0751.13 +p0384 <0：-p0384
                { "650", "u32"}, //IGBT模块的当前结温r0078.40    SINA
                { "651", "u32"},//冷却器入口处的冷却液温度r0078.38
                { "39","float"},//fpara39--“电机轴的转矩”机械转矩
                { "305","float"},//额定电流
                { "1083","float"},//额定转速1084
                { "1086","float"},//电动机极数 
                { "1538","float"},//通过p1900 参数辨识计算得出的转子漏感 * 44
                { "1539","float"},//通过p1900 参数辨识计算得出的转子漏感
                { "2002","float"},//
                { "2003","float"},
                { "210","u16"},//直流回路设计寿命
        };

            /// <summary>
            /// Seventeen rows: MMfixparameters without 296, 297, 650, 651 and 1800, and with 42 in
            /// place of 39.
            /// </summary>
            public static string[,] SL150MMfixparameters = new string[,]{
                //协议1
                { "251","u32"},
                { "252","u32"},
                { "42","float"},//fpara39--“电机轴的转矩”机械转矩
                { "207","float"},
                { "67","float"},
                { "305","float"},//额定电流
                 { "333","float"},//电机极对数
                { "1084","float"},//额定转速1084
                { "1087","float"},//电动机极数 
                { "1530","float"},//励磁电流实际值
                { "1531","float"},//额定励磁电流
                { "1538","float"},//通过p1900 参数辨识计算得出的转子漏感 * 44
                { "1539","float"},//通过p1900 参数辨识计算得出的转子漏感
                { "2002","float"},
                { "2003","float"},
                { "115","float"},
                { "210","u16"},//直流回路设计寿命
        };

            /// <summary>
            /// Nineteen rows: MMfixparameters without 650, 651 and 1800.
            /// </summary>
            public static string[,] SM150MMfixparameters = new string[,]{
                //协议1
                { "296","u16"},//整流器制动方式决定整流器制动电阻功率
                { "297","u16"},//bit13 0：P0751.13 +P0738.13   1：P0751.13 +p0384 <0：-p0384
                { "251","u32"},
                { "252","u32"},
                { "39","float"},//fpara39--“电机轴的转矩”机械转矩
                { "207","float"},
                { "67","float"},
                { "305","float"},//额定电流
                { "333","float"},//电机极对数
                { "1084","float"},//额定转速1084
                { "1087","float"},//电动机极数 
                { "1530","float"},//励磁电流实际值
                { "1531","float"},//额定励磁电流
                { "1538","float"},//通过p1900 参数辨识计算得出的转子漏感 * 44
                { "1539","float"},//通过p1900 参数辨识计算得出的转子漏感
                { "2002","float"},
                { "2003","float"},
                { "115","float"},
                { "210","u16"},//直流回路设计寿命
        };

            /// <summary>
            /// Sixteen rows: SL150MMfixparameters without its 42 row.
            /// </summary>
            public static string[,] GH150MMfixparameters = new string[,]{
                //协议1
                { "251","u32"},
                { "252","u32"},
                { "207","float"},
                { "67","float"},
                { "305","float"},//额定电流
                { "333","float"},//电机极对数
                { "1084","float"},//额定转速1084
                { "1087","float"},//电动机极数 
                { "1530","float"},//励磁电流实际值
                { "1531","float"},//额定励磁电流
                { "1538","float"},//通过p1900 参数辨识计算得出的转子漏感 * 44
                { "1539","float"},//通过p1900 参数辨识计算得出的转子漏感
                { "2002","float"},
                { "2003","float"},
                { "115","float"},
                { "210","u16"},//直流回路设计寿命
        };


            /// <summary>
            /// Two rows, 9976 as float and 18 as u32; 9976 also appears in CUParamters.
            /// </summary>
            public static string[,] CUfixparameters = new string[,]{
                //协议1
                { "9976","float"},
                { "18","u32"}//开机时长
            
        };
              


            /// <summary>
            /// Fourteen rows, and every type is float.
            /// </summary>
            public static string[,] DCMfixparameters = new string[,]{//读取表	
                   { "50351","float"},//输入电压
                 { "50352", "float"},//输入电流	
                 { "50960","float"},//驱动过载率--电机	
                 { "50961", "float"},//逆变器过载率	
                 { "50067", "float"},//风扇运行周期
                 { "50072",  "float"},//电机运行时间	
                 { "50100",  "float"},//直流回路运行时间	
                 { "52181", "float"},//驱动温度
                 { "52182", "float"},//电机温度
                 { "52143", "float"},//驱动功率
                 { "52144", "float"},//电机功率
                 { "2002", "float"},//固定功率消耗	
                 { "2003", "float"},//固定能量消耗	
                 { "50078","float"},//直流回路设计寿命	
            };

            /// <summary>
            /// A single row, still held in a two-dimensional array like the other fixed lists.
            /// </summary>
            public static string[,] QualityParameter = new string[,]{//读取表	
                { "37","float"},//实时功率
            };




            /// <summary>
            /// Holds a text grid with one row per inverter and 24 columns; the static Inverter
            /// field creates it with 100 rows.
            /// </summary>
            public class SINAMICSInvert//开关量解码
            {

                public string[,] VectorInfo;

                public SINAMICSInvert(int inverterNumber)
                {
                    // The whole grid is allocated up front, and each cell is null until something
                    // writes it.
                    VectorInfo = new string[inverterNumber, 24];
                }
            }
            public partial class ThreadStruct
            {

                /// <summary>
                /// Starts the repeating auxiliary timer once. A call while an enabled timer exists
                /// only logs and returns; otherwise a new timer replaces _auxTimer, keeps sender on
                /// its Tag and calls AuxThread1 on each Elapsed event every Aux1CheckInterval
                /// milliseconds.
                /// </summary>
                public void AuxThread(object sender)
                {
                    // A timer that exists but is disabled does not stop this call; a new timer is
                    // created below and assigned over it.
                    if (_auxTimer != null && _auxTimer.Enabled )
                    {
                        InverterEdgeV32.Program.logger.WriteLog("辅助线程定时器已启动，无需重复创建"); 
                        return;
                    }

                    _auxTimer = new MyTimer(1);
                    _auxTimer.Tag = sender;
                    _auxTimer.Elapsed += new System.Timers.ElapsedEventHandler(AuxThread1);
                    _auxTimer.Interval = Aux1CheckInterval;
                    // AutoReset true makes Elapsed fire again at every interval rather than once.
                    _auxTimer.AutoReset = true;
                    _auxTimer.Enabled = true;  // 立刻启动
                    _auxTimer.Start();  // 开始计时
                    InverterEdgeV32.Program.logger.WriteLog($"辅助线程定时器初始化成功，检查间隔：{Aux1CheckInterval / 1000}秒，执行间隔：24小时");
                }
            }



            public static int AuxCount = 0;//数据库清除再创建参数

            public static MySQL.MySQLReturnDate  MySQLBackup=new MySQL.MySQLReturnDate();//数据库备份


            //定时器子程序10个线程共享
            #region
            public static int Aux1time = 86400000;//晚上自检24小时一次86400000
            /// <summary>
            /// 15 days = 1,296,000,000 ms, still below int.MaxValue (2,147,483,647); a period of
            /// about 24.9 days or more would not fit, and the constant expression would then fail
            /// to compile.
            /// </summary>
            public static int Aux2time = 15 * 24 * 60 * 60 * 1000;//另一辅助线程15天
            /// <summary>
            /// 2 days = 172,800,000 ms.
            /// </summary>
            public static int Aux3time = 2 * 24 * 60 * 60 * 1000;//另一辅助线程2天一次
            public static int OPCAuxtime = 24 * 60 * 60 * 1000;//读取opc1天一次
            public static bool AuxThreadActive = false;//辅助线程是否激活自检

            #endregion

            public static bool configok = false;

            #region


            public static bool configChanged = false;
            public static object lockObj = new object(); // 用于线程同步

            #endregion

            public static bool stopMainThread = false;

            static Dec.Enc enc = new Dec.Enc();

            /// <summary>
            /// Outer length is CUnumber at type initialization, that is 100; the inner arrays start
            /// null and are assigned elsewhere. ReorganizeArray and ReorganizeData work on arrays
            /// of this shape.
            /// </summary>
            public static InverterEdgeV32.ThreadParameterStruct[][] DataToThread = new InverterEdgeV32.ThreadParameterStruct[CUnumber][];//数据交互变频器，VectorTypeCompressor 最大 30例
            /// <summary>
            /// Created unsignaled, so a WaitOne on it blocks until Set is called.
            /// </summary>
            private static ManualResetEvent envent = new ManualResetEvent(false);



            #region 对数据结构体数据进行重新处理
            /// <summary>
            /// Deals the items round-robin into ceil(total / newGroupSize) groups of newGroupSize
            /// slots. Example: 3 rows of 4 items with newGroupSize 5 gives 12 items and 3 groups;
            /// item k goes to group k % 3 at slot k / 3, so group 0 holds items 0, 3, 6 and 9, and
            /// its fifth slot keeps the element type's default.
            /// </summary>
            public static InverterEdgeV32.ThreadParameterStruct[][] ReorganizeData(InverterEdgeV32.ThreadParameterStruct[][] dataToThread, int newGroupSize)
            {
                int outerCount = dataToThread.Length;
                // The total is rows times the length of row 0, so every row is expected to be that
                // long; an empty outer array throws here, and a null row throws in the loop below.
                int innerCount = dataToThread[0].Length;
                int totalItems = outerCount * innerCount;
                // newGroupSize must be positive; rounding up keeps outerGroupCount * newGroupSize
                // at or above totalItems, which keeps the slot index below newGroupSize.
                int outerGroupCount = (int)Math.Ceiling((double)totalItems / newGroupSize);

                InverterEdgeV32.ThreadParameterStruct[][] reorganizedData = new InverterEdgeV32.ThreadParameterStruct[outerGroupCount][];

                int currentItemIndex = 0;
                for (int i = 0; i < outerCount; i++)
                {
                    for (int j = 0; j < dataToThread[i].Length; j++)
                    {
                        // A group's array is created when its first item arrives, always with
                        // newGroupSize slots.
                        if (reorganizedData[currentItemIndex % outerGroupCount] == null)
                        {
                            reorganizedData[currentItemIndex % outerGroupCount] = new InverterEdgeV32.ThreadParameterStruct[newGroupSize];
                        }
                        // The slot is k / outerGroupCount: the first outerGroupCount items take
                        // slot 0 of each group in turn, the next ones slot 1, and so on.
                        reorganizedData[currentItemIndex % outerGroupCount][currentItemIndex / outerGroupCount] = dataToThread[i][j];
                        currentItemIndex++;
                    }
                }

                return reorganizedData;
            }
            #endregion

            /// <summary>
            /// Builds random test input. Each row is either one "Non-S120" item with its own
            /// address or 1 to 6 "S120" items that share one address, and rows stop being added
            /// once at least 100 items exist.
            /// </summary>
            private static InverterEdgeV32.ThreadParameterStruct[][] GenerateTestArray()
            {
                Random rand = new Random();
                int size = 100;// 生成二维数组大小
                int combined = 0;
                InverterEdgeV32.ThreadParameterStruct[][] arrayOfArrays = new InverterEdgeV32.ThreadParameterStruct[size][];
                for (int i = 0; i < size; i++)
                {
                    if (rand.Next(0, 2) == 0)
                    {
                        arrayOfArrays[i] = new InverterEdgeV32.ThreadParameterStruct[1];
                        arrayOfArrays[i][0].VectorType = "Non-S120";
                        arrayOfArrays[i][0].HostIP = GenerateRandomIP();
                        combined++;
                    }
                    else
                    {

                        int subArraySize = rand.Next(1, 7); // 1~6 之间
                        arrayOfArrays[i] = new InverterEdgeV32.ThreadParameterStruct[subArraySize];
                        string IP = GenerateRandomIP();
                        // 填充子数组
                        for (int j = 0; j < subArraySize; j++)
                        {
                            arrayOfArrays[i][j].VectorType = "S120";
                            arrayOfArrays[i][j].HostIP = IP;

                            combined++;
                        }
                    }

                    // Checked only after a whole row is added, so the total can pass 100 by up to
                    // 5: at 97 items a six-item row brings it to 103 before the loop stops.
                    if (combined >= size)
                        break;
                }
                // Rows never reached after the early stop are still null and are dropped here.
                return arrayOfArrays.Where(x => x != null).ToArray();
            }
            // 生成随机 IP
            private static string GenerateRandomIP()
            {
                Random rand = new Random();
                // The third part runs from 0 to 169 and the fourth from 1 to 100, since Next
                // excludes its upper bound. Separate rows can draw the same address, and
                // ReorganizeArray then puts them together.
                return $"192.168.{rand.Next(0, 170)}.{rand.Next(1, 101)}";
            }
            /// <summary>
            /// Regroups devices so that all entries with one HostIP end up in the same row. With
            /// more than 10 input rows, IP groups are taken largest first and packed into rows,
            /// starting from 10 rows; with 10 or fewer the input rows are kept as they are. A null
            /// input row throws in the grouping loop, and a null HostIP throws as a dictionary key.
            /// </summary>
            private static InverterEdgeV32.ThreadParameterStruct[][] ReorganizeArray(InverterEdgeV32.ThreadParameterStruct[][] dataToThread)
            {

                // 使用字典来根据 HostIP 分组
                var groupedByIP = new Dictionary<string, List<InverterEdgeV32.ThreadParameterStruct>>();

                // 遍历练数组，按 HostIP 将元素分组
                foreach (var subArray in dataToThread)
                {
                    foreach (var item in subArray)
                    {
                        if (groupedByIP.ContainsKey(item.HostIP))
                        {
                            groupedByIP[item.HostIP].Add(item); // 如果 IP 已存在，添加到相应的组
                        }
                        else
                        {
                            groupedByIP[item.HostIP] = new List<InverterEdgeV32.ThreadParameterStruct> { item }; // 如果不存在，创建新的组
                        }

                    }
                }
                // 按每组的元素数量排序
                groupedByIP = groupedByIP
               .OrderByDescending(kv => kv.Value.Count) // 根据每组元素数量从多到少排序
               .ToDictionary(kv => kv.Key, kv => kv.Value);

                // 按每组的元素数量排序后，重新组织成二维数组
                // 重新分配成10个子数组（组管理）
                // 创建二维数组
                InverterEdgeV32.ThreadParameterStruct[][] result;
                // This counts outer rows, not devices: eleven single-device rows take the packing
                // path, while ten rows of six devices each do not.
                if (dataToThread.Count() > 10)                //由于按IP队员分配变频器轮询可能打破理论最佳存分配数量，为了数量不让主线程假死，设置10个线程 
                {
                    result = new InverterEdgeV32.ThreadParameterStruct[10][];  //有剩余10个独立
                    int rowIndex = 0;//避免大量碎片化
                    int arrayCounter = 0;
                    foreach (var group in groupedByIP)
                    {
                        int groupSize = group.Value.Count;

                        // 确保 result 数组有足够的长度
                        if (rowIndex >= result.Length)
                        {

                            // rowIndex grows by at most one per group, so adding 10 rows whenever
                            // it reaches the length always leaves room for the current group.
                            Array.Resize(ref result, result.Length + 10); // 扩展数组长度
                        }
                        // 如果当前子数组为空，初始化
                        int arrindex = (rowIndex + (arrayCounter / 10)) % result.Length;
                        if (result[arrindex] == null)
                        {
                            // The first group in a row becomes its array; later groups for the
                            // same row are merged by copying into a new, longer array.
                            result[arrindex] = group.Value.ToArray();
                        }
                        else
                        {
                            // 合并现有元素与新的元素
                            var existingElements = new List<InverterEdgeV32.ThreadParameterStruct>(result[arrindex]);
                            existingElements.AddRange(group.Value);
                            result[arrindex] = existingElements.ToArray();
                        }
                        // Example with group sizes 6, 5, 3: the 6 go to row 0 (counter 6), the 5
                        // also go to row 0 (counter 11, so the next row is used and the counter
                        // becomes 1), and the 3 go to row 1 (counter 4). A group of 25 still moves
                        // on by only one row and leaves the counter at 25 % 10 = 5.
                        arrayCounter += groupSize;//用来防止某个IP过多变频器，导致碎片化
                        if (arrayCounter >= 10)
                        {
                            rowIndex++;
                            arrayCounter %= 10;
                        }
                    }
                }
                else   //变频器数量在10以下直接轮循吧
                {
                    result = new InverterEdgeV32.ThreadParameterStruct[dataToThread.Count()][];
                    // Uses the caller's outer array itself; the filter below then copies it into a
                    // new outer array that shares the same inner arrays.
                    result = dataToThread;
                }
                // Drops rows of the preallocated 10, or of the added blocks, that no group
                // reached.
                result = result.Where(arr => arr != null).ToArray();
                return result;
            }

            //通过MQTT逐条发送历史数据记录
            public static async Task WriteDatarecordByMQTT()
            {
                // Publishes each datarecord row for the date returned by GetDateForSendDatarecord
                // as its own MQTT message, with a new client per row and a 300 ms pause between
                // rows.
                string sendDate = MySQL.GetDateForSendDatarecord(SQLname, "datarecord");
                // 86 field ids; id i is paired with column i + 1 of each record row, so column 0
                // is never sent and the table needs at least 87 columns.
                string[] DataRecord = new string[]{
                    "DeviceName", "InverterName", "Date",
                    "ForwardMaxSpeed", "ForwardMinSpeed", "ForwardAveSpeed",
                    "ReverseMaxSpeed", "ReverseMinSpeed", "ReverseAveSpeed",
                    "ForwardSpeedLimit", "ReverseSpeedLimit",
                    "MaxCurrent", "MinCurrent", "AveCurrent", "CurrentLimit",
                    "MaxMotorTorque", "MinMotorTorque", "AveMotroTorque",
                    "MaxBrakeTorque", "MinBrakeTorque", "AveBrakeTorque",
                    "ForwardTorqueLimit", "ReverseTorqueLimit",
                    "MaxMotorPower", "MinMotorPower", "AveMotorPower",
                    "MaxBrakePower", "MinBrakePower", "AveBrakePower",
                    "MotorPowerLimit", "BrakePowerLimit",
                    "MaxDCVoltage", "MinDCVoltage", "AveDCVoltage", "DCVoltageUpperLimit", "DCVoltageLowerLimit",
                    "MaxMotorTemp", "MinMotorTemp", "AveMotorTemp", "MotorTempAlarm", "MotorTempFault",
                    "MaxInverterTemp", "MinInverterTemp", "AveInverterTemp", "InverterTempAlarm", "InverterTempFault",
                    "MaxInverterLoadRate", "MinInverterLoadRate", "AveInverterLoadRate", "InverterLoadRateUpperLimit", "InverterLoadRateLower",
                    "MaxMotorLoadRate", "MinMotorLoadRate", "AveMotorLoadRate", "MotorLoadRateUpperLimit", "MotorLoadRateLowerLimit",
                    "InverterHealthEvaluation", "InverterUtilization", "InverterOperationQuality", "InverterOperaƟonPerformance",
                    "InverterRunTimeOneDay", "RemaingMaintenanceTimeOfFans", "RemaingMaintenanceTimeOfMotor", "RemaingMaintenanceTimeOfDCCapacitor",
                    "PowerConsumption",
                    "MaxInverterEnviromentTemp", "MinInverterEnviromentTemp", "AveInverterEnviromentTemp", "InverterEnviromentTempUpperLimit", "InverterEnviromentTempLowerLimit",
                    "TotalPowerConsumption", "TotalPowerFeedback", "TotalPowerSaving", "TotalPowerSavingPotential",
                    "TotalCO2Emissions", "TotalCO2SavingCO2", "TotalCO2SavingPotential",
                    "MotorPowerIntraday", "FeedbackPowerIntraday", "SavingPowerIntraday", "SavingPotentialIntraday",
                    "CO2Intraday", "SavingCO2Intraday", "SavingPotenƟalIntraday",
                    "CurrentOverloadTimes", "TempOverloadTimes"
                };
                // An empty or shorter date skips the query and the sending entirely.
                if (sendDate.Length >= 10)
                {
                    // Characters 8 and 9 of a "yyyy-MM-dd" style date are the day of month.
                    Currentday = sendDate.Substring(8, 2);
                    string tableName = "datarecord";
                    // One timestamp, taken before the query, goes on every data point of every
                    // row, so all messages from one call carry the same time.
                    long timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                    DataInterface.DataToMQTT.RootData root = new DataInterface.DataToMQTT.RootData() { timestamp = timestamp };
                    try
                    {
                        DataTable recordTable = MySQL.GetDatarecord(SQLname, tableName, sendDate);
                        if (recordTable.Rows.Count > 0)
                        {
                            for (int row = 0; row < recordTable.Rows.Count; row++)
                            {
                                // Logs the row's column 2 next to the current time before that row
                                // is sent.
                                logger.WriteLog(recordTable.Rows[row][2].ToString() + DateTime.Now.ToString());
                                // root is reused for every row, so its list is emptied first;
                                // otherwise each message would also carry the earlier rows'
                                // points.
                                root.values.Clear();
                                for (int col = 0; col < DataRecord.Length; col++)
                                {
                                    root.values.Add(new DataInterface.DataToMQTT.DataPoint()
                                    {
                                        id = DataRecord[col],
                                        v = recordTable.Rows[row][col + 1],
                                        q = "true",
                                        t = timestamp
                                    });
                                }
                                // The whole row becomes one indented JSON payload.
                                string json = JsonConvert.SerializeObject(root, Newtonsoft.Json.Formatting.Indented);

                                //每条数据使用局部MQTT客户端
                                MqttClientFactory factory = new MqttClientFactory();
                                IMqttClient localMqttClient = factory.CreateMqttClient();
                                string host = "";
                                int port = 0;
                                string userName = "";
                                string password = "";
                                string localPublishTopic = "DataRecord";
                                // The protocol settings are read again for every row; only the
                                // second row (index 1) is used, and its columns 4 to 7 give host,
                                // port, user name and password.
                                DataTable protocolTable = MySQL.ReadDataFromSQL(SQLname, DataInterface.SQLprotocolSet);
                                // With fewer than two rows, the options are built with an empty
                                // host, port 0 and empty credentials.
                                if (protocolTable.Rows.Count > 1)
                                {
                                    host = protocolTable.Rows[1][4].ToString();
                                    // Convert.ToInt32 throws on DBNull or non-numeric text; this
                                    // runs outside the inner try, so the outer catch ends the
                                    // whole run instead of skipping one row.
                                    port = Convert.ToInt32(protocolTable.Rows[1][5]);
                                    userName = protocolTable.Rows[1][6].ToString();
                                    password = protocolTable.Rows[1][7].ToString();
                                }
                                MqttClientOptions options = new MqttClientOptionsBuilder()
                                    .WithTcpServer(host, port)
                                    .WithCredentials(userName, password)
                                    .Build();
                                try
                                {
                                    await localMqttClient.ConnectAsync(options);
                                    logger.WriteLog("局部MQTT客户端连接成功");
                                    // QoS AtLeastOnce is level 1, and the retain flag is off, so
                                    // the broker keeps no copy for clients that subscribe later.
                                    MqttApplicationMessage message = new MqttApplicationMessageBuilder()
                                        .WithTopic(localPublishTopic)
                                        .WithPayload(System.Text.Encoding.UTF8.GetBytes(json))
                                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                                        .WithRetainFlag(false)
                                        .Build();
                                    await localMqttClient.PublishAsync(message);
                                    logger.WriteLog($"第{row + 1}条DataRecord数据发送完成");
                                    await localMqttClient.DisconnectAsync();
                                    logger.WriteLog($"第{row + 1}条数据发送后，局部MQTT客户端已断开");
                                }
                                catch (Exception ex)
                                {
                                    // A failure while connecting, publishing or disconnecting only
                                    // skips this row: the client is disconnected if it is still
                                    // connected, and the loop moves on to the next row.
                                    logger.WriteLog($"第{row + 1}条数据发送失败：{ex.Message}");
                                    if (localMqttClient.IsConnected)
                                    {
                                        await localMqttClient.DisconnectAsync();
                                    }
                                }
                                // Placed after the try/catch so the client is disposed on both the
                                // success and the caught-failure paths; an exception outside the
                                // inner try skips it.
                                localMqttClient.Dispose();
                                await Task.Delay(300);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reached when the query fails or an error occurs outside the inner try,
                        // such as a table with too few columns; any rows not yet sent are not sent
                        // in this call.
                        logger.WriteLog("发送mqtt datarecord有误" + ex.ToString());
                    }
                }
            }

            //创建新一年的数据表，并删除6个月前的历史表
            public static void CreatNewAllTableOneYear()
            {
                // Creates new-year tables for ten base names, plus sysinforecord when V41 is true,
                // before anything is aged out.
                MySQL.CreatNewTableOneYear(SQLRealDataSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_ALMSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_BLMSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_CUSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_SLMSheetName);
                MySQL.CreatNewTableOneYear(SQLUserDefined);
                MySQL.CreatNewTableOneYear(SQLInfeedFaultSheetName);
                MySQL.CreatNewTableOneYear(SQLinverterFaultSheetName);
                MySQL.CreatNewTableOneYear(SQLEventDataSheetName);
                MySQL.CreatNewTableOneYear(SQLFaultSheetName);
                if (V41)
                {
                    MySQL.CreatNewTableOneYear(SQLsysinforecord);
                }
                // The probe table is named from the date six months back: "yyyy_MM_dd" cut to its
                // first seven characters leaves "yyyy_MM", which is appended straight to the
                // realdata name.
                int keepMonths = 6;
                DateTime oldMonth = DateTime.Now.ToLocalTime().AddMonths(-keepMonths);
                string oldTableName = SQLRealDataSheetName + oldMonth.ToString("yyyy_MM_dd").Substring(0, 7);
                // Only the realdata family is checked; if its table for that month is missing, no
                // family's old tables are deleted, even where other families still have them.
                if (MySQL.GetAllTableName(SQLname, oldTableName).ContainSheetName)
                {
                    // Nine base names are aged out here, ten when V41 adds sysinforecord;
                    // faultrecord, created above, is not among them.
                    MySQL.DelHistoryTable(SQLRealDataSheetName, keepMonths);
                    MySQL.DelHistoryTable(SQLRealData_ALMSheetName, keepMonths);
                    MySQL.DelHistoryTable(SQLRealData_BLMSheetName, keepMonths);
                    MySQL.DelHistoryTable(SQLRealData_CUSheetName, keepMonths);
                    MySQL.DelHistoryTable(SQLRealData_SLMSheetName, keepMonths);
                    MySQL.DelHistoryTable(SQLUserDefined, keepMonths);
                    MySQL.DelHistoryTable(SQLinverterFaultSheetName, keepMonths);
                    MySQL.DelHistoryTable(SQLInfeedFaultSheetName, keepMonths);
                    MySQL.DelHistoryTable(SQLEventDataSheetName, keepMonths);
                    if (V41)
                    {
                        MySQL.DelHistoryTable(SQLsysinforecord, keepMonths);
                    }
                }
            }
        }
    }
}
