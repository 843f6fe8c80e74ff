/*
 * Routes each batch of inverter values into a local MySQL database, a rolling temp table and an
 * upstream server, and separately reads a device serial number from a web page. DataToProtocols
 * packs a DataToProtocolStruct into a DataToProtocol and hands it to DataRecive.GetBack. GetBack
 * writes the row synchronously, then starts the temp-table write and, when none is flagged as
 * running, the cloud send on pool threads. The cloud send picks an HTTP form post or an MQTT
 * module interface from the protocoloptions table; for HTTP, WriteToPost filters the values by the
 * protocol variable table, RealDataPost builds the JSON and Post sends it. Failed posts are queued
 * in the shared offlinedata list and resent by an offline pass once a post has received a
 * response. The static MQTTstart and OfflineExist flags keep GetBack from starting a second cloud
 * send or resend pass while one is flagged as running.
 */
#define WAN     //使用外网
#define ExclusiveTask

using static InverterEdgeV32netcore.DataInterface;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Threading;
using NPOI.Util;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using MQTTnet;
using static InverterEdgeV32netcore.MethodLibrary;
using Microsoft.Playwright;
using System.Net.Mail;

namespace InverterEdgeV32netcore
{
    /// <summary>
    /// Static hub: every field here is shared by all callers and by the pool-thread tasks started
    /// from GetBack.
    /// </summary>
    class EventPublish
    {
        public delegate Task myDelegate(DataToProtocol message);

        //需要发布的方法，public
        public static event myDelegate myEvent;
        /// <summary>
        /// Set while a cloud send started by GetBack is in progress; messages arriving meanwhile
        /// skip the cloud send, and their values are not queued.
        /// </summary>
        public static bool MQTTstart = false;
        /// <summary>
        /// Set while an offline resend pass runs, so GetBack starts no second pass.
        /// </summary>
        public static bool OfflineExist = false;
        /// <summary>
        /// Queue of form dictionaries whose post failed, appended by Post and WriteToPost and
        /// drained from the head by GetBackFromProtocolOffline; Synchronized puts each single call
        /// under a lock.
        /// </summary>
        public static ArrayList offlinedata = ArrayList.Synchronized(new ArrayList());
        /// <summary>
        /// True after the last Post got a response, false after a WebException; GetBack only starts
        /// a resend pass while it is true, so queued data waits until a live post succeeds.
        /// </summary>
        public static bool Online = false;
        public static bool test = false;
        /// <summary>
        /// 此方法会传递事件到订阅者
        /// </summary>
        public static void OnMsgComming(DataToProtocol message)
        {
            if (message != null)
            {
                // Handlers return a Task, but it is discarded here and not awaited; a null message
                // never reaches the subscribers.
                myEvent(message);
            }

        }

        /// <summary>
        /// 数据整理给protocol类,收到发布了的通知就写入数据库或者发送mqtt
        /// </summary>
        /// <param name="Data"></param>
        public static void DataToProtocols(DataToProtocolStruct Data)
        {
            // Copies the struct fields across; URL and DuringTime stay unset here and are filled
            // in later by GetBackFromProtocol.
            DataToProtocol Datatoproto = new DataToProtocol();
            Datatoproto.Data = new ArrayList();
            Datatoproto.SQLname = Data.SQLname;
            Datatoproto.SQLTabelname = Data.SQLTableName;
            // Data, and DatatoTemp below, reference the caller's DatatoMySQL list itself rather
            // than a copy.
            Datatoproto.Data = Data.DatatoMySQL;
            Datatoproto.UpData = Data.Update;
            Datatoproto.DeviceName = Data.DeviceName;
            Datatoproto.InverterName = Data.InverterName;
            Datatoproto.MQTTtopic = Data.MQTTtopic;
            DataRecive datatrecive = new DataRecive();
            // Without a data list nothing is written or sent.
            if (Data.DatatoMySQL != null)
            {
                // ToArray(typeof(string)) throws InvalidCastException unless every element is a
                // string, so the list must hold only strings.
                Datatoproto.Datatopost = (string[])Data.DatatoMySQL.ToArray(typeof(string));
                Datatoproto.DatatoTemp = Data.DatatoMySQL;
                // GetBack runs on the calling thread, so the MySQL write finishes before this
                // returns while the temp-table write and cloud send continue in the background.
                DataRecive.GetBack(Datatoproto);
            }


        }

        public static void WriteToMySQL(DataToProtocol data)
        {

            try
            {
                // Rows for the datarecord table are never stored by this method; for other tables
                // UpData chooses between inserting a row and calling UpdateInverterDataToMysql
                // with the device and inverter names.
                if (data.SQLTabelname != "datarecord")
                {
                    if (!data.UpData)
                    {
                        MySQL.WriteInverterDataToMysql(data.SQLname, data.SQLTabelname, data.Data);

                    }
                    else
                    {
                        MySQL.UpdateInverterDataToMysql(data.SQLname, data.SQLTabelname, data.Data, data.DeviceName, data.InverterName);
                    }
                }

            }
            catch (Exception e)
            {
                // The failure log carries the values, table, names and update flag so the lost row
                // can be identified.
                String data_event = String.Join(",", data.Data.ToArray()) + data.SQLTabelname + "---" + data.DeviceName + "变频器名称" + data.InverterName + "是否更新" + data.UpData.ToString();
                InverterEdgeV32.Program.logger.WriteLog("写入数据库失败。" + e.ToString() + data_event);
            }
        }




        /// <summary>
        /// Filters one row of values down to the variables marked for sending and posts them as a
        /// form with a JSON plc field. The variable table drives both names and positions: column 4
        /// is the group, column 5 equal to "1" marks a variable to send, and column 3 is appended
        /// to DeviceName_InverterName to form the sent name.
        /// </summary>
        public static void WriteToPost(DataToProtocol data)
        {
            ArrayList Postdata = new ArrayList();
            ArrayList PostAddress = new ArrayList();
            ArrayList NoPostAddress = new ArrayList();
            // Group sizes counted from the variable table; they turn a table row index into a
            // position inside one group's values, relying on rows being ordered KPI, MOMO, ALM,
            // SLM, then BLM.
            int kpi = 0;
            int momo = 0;
            int alm = 0;
            int slm = 0;
            int totalnum = 0;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                DataTable dataset = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, DataInterface.SQLprotocolSet);
                DataTable dataset2 = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, DataInterface.SQLprotocolVariable);
                totalnum = dataset2.Rows.Count;
                for (int i = 0; i < totalnum; i++)
                {
                    if (dataset2.Rows[i][4].ToString() != null)
                    {
                        if (dataset2.Rows[i][4].ToString() == "KPI") kpi++;
                        if (dataset2.Rows[i][4].ToString() == "MOMO") momo++;
                        if (dataset2.Rows[i][4].ToString() == "ALM") alm++;
                        if (dataset2.Rows[i][4].ToString() == "SLM") slm++;
                    }
                }
                // The eqpId sent upstream comes from column 5 of the first protocol-settings row;
                // an empty settings table throws here and lands in the catch.
                string deviceid = dataset.Rows[0][5].ToString();
                // Works on a copy, so the removals below leave Datatopost unchanged.
                for (int i = 0; i < data.Datatopost.Count(); i++)
                {
                    Postdata.Add(data.Datatopost[i]);
                }
                string tableName = data.SQLTabelname;
                // Plain realdata tables only: names containing alm, blm, slm or cu are excluded so
                // they reach their own branch or none.
                if (tableName.Contains("realdata") && !tableName.Contains("blm") && !tableName.Contains("alm") && !tableName.Contains("slm") && !tableName.Contains("cu"))
                {
                    // The first four values are not matched to variables and are dropped before
                    // positions are computed.
                    for (int i = 0; i < 4; i++) Postdata.RemoveAt(0);
                    for (int i = 0; i < dataset2.Rows.Count; i++)
                    {
                        if (dataset2.Rows[i][4].ToString() == "MOMO")
                        {
                            if (dataset2.Rows[i][5].ToString() == "1")
                            {
                                PostAddress.Add(data.DeviceName + "_" + data.InverterName + dataset2.Rows[i][3].ToString()); //添加发送数据名称
                            }
                            else
                            {
                                NoPostAddress.Add(i);//添加不发送数据的下标
                            }
                        }
                    }
                    int delete = 0;
                    for (int i = 0; i < NoPostAddress.Count; i++)
                    {
                        // Each index is shifted back by the KPI count and by the number already
                        // removed. Example: kpi = 3, MOMO rows at table indexes 3 to 6, rows 4 and
                        // 6 not sent: RemoveAt(4 - 3 - 0) = 1, then RemoveAt(6 - 3 - 1) = 2, which
                        // removes the values originally at positions 1 and 3.
                        Postdata.RemoveAt(Convert.ToInt16(NoPostAddress[i]) - kpi - delete);
                        delete++;
                    }
                }
                else if (tableName.Contains("realdata_alm"))
                {
                    for (int i = 0; i < 4; i++) Postdata.RemoveAt(0);
                    for (int i = 0; i < dataset2.Rows.Count; i++)
                    {
                        if (dataset2.Rows[i][4].ToString() == "ALM")
                        {
                            if (dataset2.Rows[i][5].ToString() == "1")
                            {
                                PostAddress.Add(data.DeviceName + "_" + data.InverterName + dataset2.Rows[i][3].ToString()); //添加发送数据名称
                            }
                            else
                            {
                                NoPostAddress.Add(i);//添加不发送数据的下标
                            }

                        }
                    }
                    int delete = 0;
                    for (int i = 0; i < NoPostAddress.Count; i++)
                    {
                        // Alarm values follow the KPI and MOMO groups, so both counts are
                        // subtracted.
                        Postdata.RemoveAt(Convert.ToInt16(NoPostAddress[i]) - kpi - momo - delete);
                        delete++;
                    }
                }
                else if (tableName.Contains("realdata_blm"))
                {
                    for (int i = 0; i < 4; i++) Postdata.RemoveAt(0);
                    for (int i = 0; i < dataset2.Rows.Count; i++)
                    {
                        if (dataset2.Rows[i][4].ToString() == "BLM")
                        {
                            if (dataset2.Rows[i][5].ToString() == "1")
                            {
                                PostAddress.Add(data.DeviceName + "_" + data.InverterName + dataset2.Rows[i][3].ToString()); //添加发送数据名称
                            }
                            else
                            {
                                NoPostAddress.Add(i);//添加不发送数据的下标
                            }
                        }
                    }
                    int delete = 0;
                    for (int i = 0; i < NoPostAddress.Count; i++)
                    {
                        // BLM values are assumed to follow the KPI, MOMO, ALM and SLM groups in the
                        // variable table.
                        Postdata.RemoveAt(Convert.ToInt16(NoPostAddress[i]) - kpi - momo - alm - slm - delete);
                        delete++;
                    }
                }
                else if (tableName.Contains("realdata_slm"))
                {
                    for (int i = 0; i < 4; i++) Postdata.RemoveAt(0);
                    for (int i = 0; i < dataset2.Rows.Count; i++)
                    {
                        if (dataset2.Rows[i][4].ToString() == "SLM")
                        {
                            if (dataset2.Rows[i][5].ToString() == "1")
                            {
                                PostAddress.Add(data.DeviceName + "_" + data.InverterName + dataset2.Rows[i][3].ToString()); //添加发送数据名称
                            }
                            else
                            {
                                NoPostAddress.Add(i);//添加不发送数据的下标
                            }

                        }
                    }
                    int delete = 0;
                    for (int i = 0; i < NoPostAddress.Count; i++)
                    {
                        // SLM values follow the KPI, MOMO and ALM groups, so all three counts are
                        // subtracted.
                        Postdata.RemoveAt(Convert.ToInt16(NoPostAddress[i]) - kpi - momo - alm - delete);
                        delete++;
                    }
                }
                else if (tableName.Contains("datarecord"))
                {
                    // datarecord rows carry two leading values and hold the KPI group, which
                    // starts at table index 0, so no group offset is subtracted.
                    for (int i = 0; i < 2; i++) Postdata.RemoveAt(0);
                    for (int i = 0; i < dataset2.Rows.Count; i++)
                    {
                        if (dataset2.Rows[i][4].ToString() == "KPI")
                        {
                            if (dataset2.Rows[i][5].ToString() == "1")
                            {
                                PostAddress.Add(data.DeviceName + "_" + data.InverterName + dataset2.Rows[i][3].ToString()); //添加发送数据名称
                            }
                            else
                            {
                                NoPostAddress.Add(i);//添加不发送数据的下标
                            }
                        }
                    }
                    int delete = 0;
                    for (int i = 0; i < NoPostAddress.Count; i++)
                    {
                        Postdata.RemoveAt(Convert.ToInt16(NoPostAddress[i]) - delete);
                        delete++;
                    }
                }
                // Plain realdata values are always posted; the three alarm-type tables are posted
                // below only when their first remaining value is the string "0".
                if (data.SQLTabelname.Contains("realdata") && !tableName.Contains("blm") && !tableName.Contains("alm") && !tableName.Contains("slm") && !tableName.Contains("cu") && Postdata != null)
                {
                    // RealDataPost returns the JSON text and also wraps each used Postdata entry
                    // in quotes in place.
                    string plcJson = RealDataPost(deviceid, PostAddress, Postdata, data.DeviceName, data.InverterName);
                    // The form has two fields: the local time as yyyy-MM-dd HH:mm:ss and the JSON
                    // text under plc.
                    dic = new Dictionary<string, string> {
                                    { "timestamp",DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")},
                                    { "plc",plcJson }
                            };
                    Post(data.URL, dic);
                }

                if (data.SQLTabelname.Contains("realdata_alm") || data.SQLTabelname.Contains("realdata_slm") || data.SQLTabelname.Contains("realdata_blm"))
                {
                    if (Postdata != null && Postdata[0].ToString() == "0")
                    {
                        string plcJson = RealDataPost(deviceid, PostAddress, Postdata, data.DeviceName, data.InverterName);
                        dic = new Dictionary<string, string> {
                            { "timestamp",DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")},
                            { "plc",plcJson }
                    };
                        Post(data.URL, dic);
                    }
                }
            }
            catch (Exception e)
            {
                InverterEdgeV32.Program.logger.WriteLog("发送有误," + String.Join(",", NoPostAddress.ToArray()) + e.ToString() + "," + data.SQLTabelname + "，变量内容，" + String.Join(",", (string[])PostAddress.ToArray(typeof(string))) + e.ToString());
                // On any failure the dictionary held in dic at that moment is queued for the
                // offline resend.
                offlinedata.Add(dic);
                PostAddress.Clear();
                NoPostAddress.Clear();
            }
            finally
            {
                PostAddress.Clear();
                NoPostAddress.Clear();
            }

        }


        /// <summary>
        /// Sends postDataStr as a raw UTF-8 JSON body and returns the response text, or an empty
        /// string after logging any exception. ContentLength is the UTF-8 byte count, matching what
        /// the StreamWriter writes since its encoding emits no byte-order mark.
        /// </summary>
        private static string HttpPost(string Url, string postDataStr)
        {
            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Start();
            Console.WriteLine("start");
            try
            {
                GC.Collect();
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(Url);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                // Timeout is in milliseconds: 1200000 ms is 20 minutes.
                httpWebRequest.Timeout = 1200000;
                // Expect100Continue and DefaultConnectionLimit are process-wide
                // ServicePointManager settings, so they affect later requests too, not just this
                // one.
                System.Net.ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 200;
                httpWebRequest.KeepAlive = false;
                // HTTP/1.0 without keep-alive: each call opens and closes its own connection.
                httpWebRequest.ProtocolVersion = HttpVersion.Version10;
                StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream(), new UTF8Encoding(false));
                streamWriter.Write(postDataStr);
                streamWriter.Close();
                //是否离线，通过接收的数据
                HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                sw.Stop();
                Console.WriteLine(sw.ElapsedMilliseconds);
                sw.Reset();
                TimeSpan times = sw.Elapsed;
                System.IO.Stream responseStream = httpWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8"));
                string returnstr = streamReader.ReadToEnd();
                streamReader.Close();
                responseStream.Close();
                Console.WriteLine(sw.ElapsedMilliseconds.ToString() + "2");
                return returnstr;
            }
            catch (Exception e)
            {
                sw.Stop();
                TimeSpan times = sw.Elapsed;
                InverterEdgeV32.Program.logger.WriteLog(e.ToString());
                return "";
            }

        }
        /// <summary>
        /// Sends dic as an application/x-www-form-urlencoded body and reports the outcome only
        /// through Online and offlinedata; result is never assigned, so callers always get an empty
        /// string back.
        /// </summary>
        public static string Post(string url, Dictionary<string, string> dic)
        {
            string result = "";
            try
            {
                GC.Collect();
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                // 10000 ms timeout for this request.
                httpWebRequest.Timeout = 10000;
                httpWebRequest.KeepAlive = false;

                //拼接POST请求中的参数
                StringBuilder builder = new StringBuilder();
                int i = 0;
                // Keys and values are URL-encoded and joined with &; for example {timestamp: "a
                // b", plc: "{}"} becomes timestamp=a+b&plc=%7B%7D.
                foreach (var item in dic)
                {
                    if (i > 0)
                        builder.Append("&");
                    builder.AppendFormat("{0}={1}", WebUtility.UrlEncode(item.Key), WebUtility.UrlEncode(item.Value));
                    i++;
                }
                //将请求参数转换为字节流
                byte[] bytesToPost = Encoding.UTF8.GetBytes(builder.ToString());

                //重要：写入POST数据
                using (Stream reqStream = httpWebRequest.GetRequestStream())
                {
                    reqStream.Write(bytesToPost, 0, bytesToPost.Length);
                    reqStream.Close();
                }
                ServicePointManager.DefaultConnectionLimit = 200;
                try
                {
                    // Any response GetResponse returns without throwing counts as online; a
                    // WebException, which also covers HTTP error status codes, marks offline and
                    // queues dic.
                    HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                    webResponse.Close();
                    Online = true;
                }
                catch (WebException e)
                {
                    Online = false;
                    offlinedata.Add(dic);
                    InverterEdgeV32.Program.logger.WriteLog("getresponse,离线数据数量" + offlinedata.Count.ToString() + "," + e.ToString());
                }

            }
            catch (Exception e)
            {
                // Errors before the response, such as a URL that is not set yet, queue the data
                // like a failed response, so a resend moves it to the end of the queue.
                InverterEdgeV32.Program.logger.WriteLog("写post出错," + dic.ToString() + " 出错原因：" + e.ToString());
                offlinedata.Add(dic);
            }
            return result;
        }

        /// <summary>
        /// Builds the JSON text {"data":[{"eqpId":id,name:value,...}]} by string concatenation,
        /// pairing names and values by index. Example: DeviceID D1, names A_B1 and A_B2, values 5
        /// and 7 give {"data":[{"eqpId":"D1","A_B1":"5","A_B2":"7"}]}.
        /// </summary>
        public static string RealDataPost(string DeviceID, ArrayList postdata, ArrayList value, string devicename, string invertername)
        {
            string postdatastr = "";
            try
            {
                string plcStr = "";
                string Quote = "\"";
                string deviceId = Quote + DeviceID + Quote;
                ArrayList quotedNames = new ArrayList();
                // A null devicename returns the empty string.
                if (devicename != null)
                {
                    int num = postdata.Count;
                    for (int i = 0; i < num; i++)
                    {
                        quotedNames.Add(Quote + postdata[i].ToString() + Quote);
                        // Values are quoted inside the caller's list, so every value is sent as a
                        // JSON string; value needs at least as many entries as postdata or the
                        // index throws and is logged.
                        value[i] = Quote + value[i].ToString() + Quote;
                    }
                    for (int i = 0; i < num; i++)
                    {
                        plcStr += quotedNames[i].ToString() + ":" + value[i]?.ToString() + ',';
                    }
                    // Substring drops the trailing comma; with no names plcStr is empty,
                    // Substring(0, -1) throws, and the catch logs it so the empty string is
                    // returned.
                    postdatastr = "{\"data\":[{\"eqpId\":" + deviceId + "," + plcStr.Substring(0, plcStr.Length - 1) + "}]}";

                }
            }
            catch (Exception e)
            {
                InverterEdgeV32.Program.logger.WriteLog("整理post格式" + e.Message);
            }

            return postdatastr;
        }

        #region 发布订阅数据传输类
        /// <summary>
        /// Message passed through the pipeline. Data and DatatoTemp start as the same list and
        /// Datatopost is its string array; URL, DuringTime in seconds and, for realdata tables
        /// under MQTT, MQTTtopic are set by GetBackFromProtocol before sending.
        /// </summary>
        public class DataToProtocol
        {
            public string SQLname;
            public string SQLTabelname;
            public ArrayList Data;
            public ArrayList DatatoTemp;
            public bool UpData;
            public string DeviceName;
            public string InverterName;
            public string URL;
            public string[] Datatopost;
            public string MQTTtopic;
            public int DuringTime;
        }
        /// <summary>
        /// 数据交换层，用于和站点数据交换
        /// </summary>
        public class DataToExchange
        {
            /// <summary>
            /// Instance counterpart of EventPublish.myEvent: OnMsgComming below raises publishevent
            /// for non-null messages.
            /// </summary>
            public event DataToPublish publishevent;
            public delegate void DataToPublish(DataToProtocol value);
            public void OnMsgComming(DataToProtocol message)
            {
                if (message != null)
                {
                    publishevent(message);
                }
            }

        }
        /// <summary>
        /// Input accepted by DataToProtocols; DatatoMySQL must hold strings only.
        /// </summary>
        public class DataToProtocolStruct
        {
            public string SQLname;
            public string SQLTableName;
            public ArrayList DatatoMySQL;
            public bool Update;
            public string DeviceName;
            public string InverterName;
            public string MQTTtopic;
        }

        public class DataRecive
        {
            /// <summary>
            /// Order matters: the row is written to MySQL first and synchronously, then the
            /// temp-table write starts on its own copy, then the cloud send and the offline resend.
            /// MethodAsync, MethodAsyncSQL and MethodOffline are async void, so GetBack returns
            /// without waiting for them.
            /// </summary>
            public static void GetBack(DataToProtocol msg)
            {
                WriteToMySQL(msg);
                MethodAsyncSQL(msg);
                // A message arriving while a cloud send is still flagged as running is not sent
                // upstream at all.
                if (!MQTTstart)
                {
                    MethodAsync(msg);
                }

                // A resend pass starts only when none is running, something is queued and the last
                // Post got a response.
                if (!OfflineExist && offlinedata.Count != 0 && Online)
                {
                    InverterEdgeV32.Program.logger.WriteLog("进入离线线程");
                    MethodOffline(msg);
                }
            }
            #region mqtt
            private static async void MethodAsync(DataToProtocol msg)
            {

                // Set before the first await, and an async void method runs synchronously up to
                // that await, so the flag is already true when GetBack returns.
                MQTTstart = true;
                try
                {
                    await DoSomething(msg);
                    MQTTstart = false;
                }
                catch (Exception e)
                {
                    InverterEdgeV32.Program.logger.WriteLog("发送云数据有误" + e?.ToString());
                    MQTTstart = false;
                }
                finally
                {
                    MQTTstart = false;
                }
            }
            private static Task<string> DoSomething(DataToProtocol msg)
            {

                // Task.Run moves the database read and network send to the thread pool.
                return Task.Run(() =>
                {
                    GetBackFromProtocol(msg);

                    return "返回值";
                });
            }
            /// <summary>
            /// 数据返回给获取数据的方法进行处理
            /// </summary>
            /// <param name="msg"></param>
            private static void GetBackFromProtocol(DataToProtocol msg)
            {
                // protocoloptions layout as read here: the index of the first row whose column 2
                // is "1" picks the protocol, that row's column 3 holds the send interval, and row
                // 0 column 4 holds the server URL.
                string sqltable = "protocoloptions";
                DataTable dataTable = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, sqltable);

                try
                {
                    // 10 means none chosen; only 0 (HTTP post) and 1 (MQTT) are acted on, so with
                    // no active row or an empty table nothing is sent.
                    int protocoltype = 10;
                    //发送数据到站点交换层
                    DataTomodule dataTomodule = new DataTomodule();
                    string during = "1";
                    if (dataTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            if (dataTable.Rows[i][2].ToString() == "1")
                            {
                                protocoltype = i;
                                during = dataTable.Rows[i][3].ToString();
                                break;
                            }
                        }
                        InverterEdgeV32.Program.logger.WriteLog("是否激活mqtt协议类型是--" + protocoltype.ToString());
                        if (protocoltype == 0)
                        {
                            if (dataTable.Rows[0][4] != null)
                            {
                                msg.URL = dataTable.Rows[0][4].ToString();
                            }
                            else
                            {

                                InverterEdgeV32.Program.logger.WriteLog("没设置服务器地址");
                            }
                            WriteToPost(msg);
                        }
                        if (protocoltype == 1)
                        {
                            DataToMQTT dataToMQTT = new();

                            string seconds = "";
                            // The interval suffix converts to seconds: "2h" gives 7200, "5m" gives
                            // 300, "30s" gives 30. Any other last character leaves seconds empty,
                            // so DuringTime becomes 0; an empty value or a non-numeric prefix
                            // throws and is logged by the catch.
                            switch (during.Substring(during.Length - 1, 1))
                            {
                                case "h":
                                    seconds = (Convert.ToInt32(during.Substring(0, during.Length - 1)) * 3600).ToString();
                                    break;
                                case "m":
                                    seconds = (Convert.ToInt32(during.Substring(0, during.Length - 1)) * 60).ToString();
                                    break;
                                case "s":
                                    seconds = during.Substring(0, during.Length - 1);
                                    break;
                                default:
                                    break;
                            }
                            if (seconds == "")
                                seconds = "0";
                            msg.DuringTime = Convert.ToInt32(seconds);
                            if (msg.SQLTabelname.Contains("realdata"))
                            {
                                // Drops the last seven characters of the table name and maps the
                                // base name to a topic; base names outside the four cases keep the
                                // MQTTtopic copied from the input struct.
                                switch (msg.SQLTabelname.Substring(0, msg.SQLTabelname.Length - 7))
                                {
                                    case "realdata":
                                        msg.MQTTtopic = "Realdata_MM";
                                        break;
                                    case "realdata_alm":
                                        msg.MQTTtopic = "Realdata_ALM";
                                        break;
                                    case "realdata_slm":
                                        msg.MQTTtopic = "Realdata_SLM";
                                        break;
                                    case "realdata_blm":
                                        msg.MQTTtopic = "Realdata_BLM";
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // WriteToInterface receives the message with its topic and DuringTime
                            // already set.
                            dataTomodule.WriteToInterface(dataToMQTT, msg);

                        }

                    }
                }
                catch (Exception e)
                {
                    string data_event = String.Join(",", msg.Data.ToArray()) + msg.SQLTabelname;
                    InverterEdgeV32.Program.logger.WriteLog("异步写入服务器有误，" + e.ToString());
                }
            }
            #endregion


            /// <summary>
            /// DelSQL gets a copy so the temp-table task shares no lists or fields with the
            /// cloud-send task, which sets URL, MQTTtopic and DuringTime on the original. Data and
            /// DatatoTemp are copied separately, so the copy has two independent lists even though
            /// the original's two fields reference one; a null Datatopost makes Clone throw, which
            /// is logged.
            /// </summary>
            private static async void MethodAsyncSQL(DataToProtocol msg)
            {

                try
                {
                    await DelrealdataSql(new DataToProtocol()
                    {
                        SQLname = msg.SQLname,
                        SQLTabelname = msg.SQLTabelname,
                        Data = new ArrayList(msg.Data),
                        DatatoTemp = new ArrayList(msg.DatatoTemp),
                        UpData = msg.UpData,
                        DeviceName = msg.DeviceName,
                        InverterName = msg.InverterName,
                        URL = msg.URL,
                        Datatopost = (string[])msg.Datatopost.Clone(),
                        MQTTtopic = msg.MQTTtopic
                    });
                }
                catch (Exception e)
                {
                    InverterEdgeV32.Program.logger.WriteLog("DELrealdata" + e?.ToString());
                }
            }
            private static Task<string> DelrealdataSql(DataToProtocol msg)
            {
                return Task.Run(() =>
                {
                    DelSQL(msg);
                    return "返回值";
                });
            }

            /// <summary>
            /// Keeps a rolling copy of realdata, eventrecord and faultrecord rows in a table named
            /// after the source table plus temp111; other tables are ignored.
            /// </summary>
            private static void DelSQL(DataToProtocol msg)
            {
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                int Databasenum = 3000;
                if (msg.SQLTabelname.Contains("realdata") || msg.SQLTabelname.Contains("eventrecord") || msg.SQLTabelname.Contains("faultrecord"))
                {
                    string sqltable;
                    // For realdata and eventrecord the last seven characters are dropped before
                    // the suffix is added; faultrecord names are used whole.
                    if (!msg.SQLTabelname.Contains("faultrecord"))
                    {
                        sqltable = msg.SQLTabelname.Substring(0, msg.SQLTabelname.Length - 7);
                    }
                    else
                    {
                        sqltable = msg.SQLTabelname;
                    }
                    sqltable += "temp111";
                    // Once the temp table holds more than 3000 rows, the excess is passed to
                    // SQLdell before the new row is written; for example a count of 3005 passes 5.
                    int count = MySQL.SQLCount(InverterEdgeV32.Program.SQLname, sqltable);
                    if (count > Databasenum)
                    {
                        sw.Start();
                        MySQL.SQLdell(msg.SQLname, sqltable, count - Databasenum);
                        sw.Stop();
                        MySQL.WriteInverterDataToMysql(msg.SQLname, sqltable, msg.DatatoTemp);
                    }
                    else
                    {
                        MySQL.WriteInverterDataToMysql(msg.SQLname, sqltable, msg.DatatoTemp);
                    }
                    // Above 100,000,000 rows the temp table is truncated after the write.
                    if (count > 1E8)
                    {
                        MySQL.TruncateTable(msg.SQLname, sqltable);
                    }
                }

            }

            #region 离线任务 
            /// <summary>
            /// GetBackFromProtocolOffline catches its own exceptions, so the awaited task completes
            /// normally and OfflineExist is cleared after each pass.
            /// </summary>
            private static async void MethodOffline(DataToProtocol msg)
            {
                OfflineExist = true;
                await DoSomethingOffline(msg);
                OfflineExist = false;
            }
            private static Task<string> DoSomethingOffline(DataToProtocol msg)
            {

                return Task.Run(() =>
                {
                    GetBackFromProtocolOffline(msg);

                    return "返回值";
                });
            }
            /// <summary>
            /// 数据返回给获取数据的方法进行处理
            /// </summary>
            /// <param name="msg"></param>
            private static void GetBackFromProtocolOffline(DataToProtocol msg)
            {
                if (offlinedata.Count != 0)
                {
                    // The pass is bounded by the count taken here. Post appends a failed entry to
                    // the end, so it waits for a later pass. Example with queue A, B, C where B
                    // fails: after A it is B, C; B fails and is appended, giving B, C, B, and
                    // removing index 0 leaves C, B; after C the queue is B.
                    int Numoffline = offlinedata.Count;
                    InverterEdgeV32.Program.logger.WriteLog(Numoffline.ToString());
                    string reply = "";
                    try
                    {
                        InverterEdgeV32.Program.logger.WriteLog("写入offline," + msg.SQLTabelname + "," + String.Join(",", (string[])msg.Data.ToArray(typeof(string))) + Numoffline.ToString());
                        for (int i = 0; i < Numoffline; i++)
                        {
                            // Every queued form is sent to the URL of the current message, and the
                            // head is removed whether or not the post succeeded.
                            reply = Post(msg.URL, (Dictionary<string, string>)offlinedata[0]);
                            InverterEdgeV32.Program.logger.WriteLog(reply);
                            offlinedata.RemoveAt(0);
                        }

                        InverterEdgeV32.Program.logger.WriteLog("写入离线数据成功," + msg.SQLTabelname + "," + String.Join(",", (string[])msg.Data.ToArray(typeof(string))));
                    }
                    catch (Exception e)
                    {
                        InverterEdgeV32.Program.logger.WriteLog("写入离线数据有误" + e?.ToString());
                    }
                }
            }
            #endregion
        }
        #endregion

        #region 告警报文
        public class PostToOffline
        {
        }
        #endregion
    }

    public static class DeviceInfoFetcher
    {
        public static string[] GetSerialNumberByApi(string ipaddress)
        {
            string[] outputStr = new string[] { "未获取到序列号", "暂未获取运行时长" };
            // A null, empty or whitespace address returns at once without starting a browser.
            if (string.IsNullOrWhiteSpace(ipaddress))
            {
                outputStr[0] = "IP地址不能为空";
                return outputStr;
            }

            string url = "https://" + ipaddress + "/home";

            IPlaywright playwright = null;
            IBrowser browser = null;
            IPage page = null;

            try
            {
                playwright = Microsoft.Playwright.Playwright.CreateAsync().GetAwaiter().GetResult();

                var launchOptions = new BrowserTypeLaunchOptions
                {
                    Headless = true,
                    Timeout = 30000f // 设置浏览器启动超时（单位 ms）
                };
                browser = playwright.Chromium.LaunchAsync(launchOptions).GetAwaiter().GetResult();

                // 新建页面
                page = browser.NewPageAsync().GetAwaiter().GetResult();

                // 进入页面
                page.GotoAsync(url).GetAwaiter().GetResult();
                // Waits for network idle and then a further 2 seconds so content rendered after
                // load is present before the text is read.
                page.WaitForLoadStateAsync(LoadState.NetworkIdle).GetAwaiter().GetResult();
                Thread.Sleep(2000);

                // 尝试从页面正文提取序列号
                var match = System.Text.RegularExpressions.Regex.Match(
                        page.TextContentAsync("body").GetAwaiter().GetResult(),
                        @"Serial number:\s*(\S+)",
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase
                    );

                // The case-insensitive pattern captures the first run of non-space characters
                // after "Serial number:"; a body containing "Serial number: X1" yields X1. With no
                // match the default message is kept.
                outputStr[0] = match.Success ? match.Groups[1].Value.Trim() : "未获取到序列号";
            }
            catch (Exception ex)
            {
                // Any failure, including launch or navigation timeouts, is returned as text in
                // element 0 rather than thrown.
                outputStr[0] = $"异常：{ex.Message}";
            }
            finally
            {
                // Closed in reverse order of creation; each is null-checked because setup may have
                // stopped partway.
                page?.CloseAsync().GetAwaiter().GetResult();
                browser?.CloseAsync().GetAwaiter().GetResult();
                playwright?.Dispose();
            }

            return outputStr;
        }
    }
}
