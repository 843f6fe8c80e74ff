/*
 * Gathers the output channels other than MQTT: a database writer, HTTP post helpers, the
 * IDataTransfer interface every channel implements, and a dispatcher that forwards a reading to
 * whichever channel it is given. DataTomodule.WriteToInterface calls Datatoexchange on the chosen
 * implementation, so a new channel only has to implement IDataTransfer. The HTTP helpers post JSON
 * or form data and return the response body or a description string. The classes at the end are
 * plain data shapes for monitor, fault and alarm records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using static InverterEdgeV32netcore.InverterEdgeV32;
using static InverterEdgeV32netcore.MySQL;
using System.Net;
using static InverterEdgeV32netcore.DataInterface;
using Newtonsoft.Json;
using MQTTnet;
using MQTTnet.Protocol;
using System.Data;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;

namespace InverterEdgeV32netcore
{
    internal partial  class DataInterface
    {
        /// <summary>
        /// Names the settings table. DataToMQTT reads its broker address, port and credentials from
        /// row index 1 of this table.
        /// </summary>
        public static string SQLprotocolSet = "protocoloptions";
        public static string SQLprotocolVariable = "protocolpost";

        /// <summary>
        /// 以JSON方式发送Post请求
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="json">请求的JSON内容</param>
        /// <returns>请求结果描述</returns>
        public static string SendRequest(string url, string json)
        {
            // Creates a new HttpClient for each call and disposes it at the end. The call blocks
            // on .Result until the response body is read. It never throws for a failed request:
            // success, an error status and an exception each return a description string that is
            // also logged, so callers can tell them apart only by the text.
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    HttpContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    HttpResponseMessage response = client.PostAsync(url, content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        string responseBody = response.Content.ReadAsStringAsync().Result;
                        string successInfo = $"请求 {url} 成功，状态码: {response.StatusCode}\n响应内容:\n{responseBody}";
                        Program.logger.WriteLog(successInfo);
                        return successInfo;
                    }
                    string errorBody = response.Content.ReadAsStringAsync().Result;
                    string errorDetail = string.IsNullOrEmpty(errorBody) ? "" : "错误信息:\n" + errorBody;
                    string failInfo = $"请求 {url} 失败，状态码: {response.StatusCode}\n{errorDetail}";
                    Program.logger.WriteLog(failInfo);
                    return failInfo;
                }
                catch (Exception ex)
                {
                    string exceptionInfo = "请求 " + url + " 时发生异常: " + ex.Message;
                    Program.logger.WriteLog(exceptionInfo);
                    return exceptionInfo;
                }
            }
        }

        public class DataToMySQL :IDataTransfer
        {
            public void Datatoexchange(EventPublish.DataToProtocol data)
            {
                try
                {
                    // The comparison is case-sensitive, so only a table named exactly "datarecord"
                    // is skipped. When UpData is true, the update call also gets the device and
                    // inverter names.
                    if (data.SQLTabelname != "datarecord")
                    {
                        if (data.UpData == false)
                        {
                            MySQL.WriteInverterDataToMysql(data.SQLname, data.SQLTabelname, data.Data);
                        }
                        else
                        {

                            MySQL.UpdateInverterDataToMysql(data.SQLname, data.SQLTabelname, data.Data, data.DeviceName, data.InverterName);

                        }
                    }
                }
                catch(Exception e)
                {
                    // The full exception is logged and not rethrown, so the caller goes on after a
                    // failed write.
                    Program.logger.WriteLog("写入数据库失败。"+e.ToString());
                }
            }
        }
        public class DataToPost : IDataTransfer
        {
            public void Datatoexchange(EventPublish.DataToProtocol data)
            {

            }
            /// <summary>
            /// Synchronous JSON POST that returns the response body, or logs the error and returns
            /// an empty string.
            /// </summary>
            private string HttpPost(string Url, string postDataStr)        //post请求
            {

                // 创建计时器实例
                System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
                stopWatch.Start(); // 启动计时器

                string responseStr = "";
                try
                {
                    System.GC.Collect();//垃圾回收，回收没有正常关闭的http连接
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    // ContentLength is the UTF-8 byte count, not the character count. The writer
                    // below uses UTF-8 without a byte order mark, so the bytes it writes match
                    // this count; for example "温度" is 2 characters but 6 bytes.
                    request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                    // This timeout covers both GetRequestStream and GetResponse.
                    request.Timeout = 1200000;  //Timeout时间,写入数据控制在20分钟
                    ServicePointManager.Expect100Continue = false;
                    ServicePointManager.DefaultConnectionLimit = 200;//默认是两个在当前的系统中不够用
                    request.KeepAlive = false; //不用持续连接，请求发送完毕后，断开连接
                    request.ProtocolVersion = HttpVersion.Version10; //强制采用Http1.0，从而在接收Response Header的时候就关闭Http连接


                    StreamWriter writer = new StreamWriter(request.GetRequestStream(), new UTF8Encoding(false));
                    writer.Write(postDataStr);
                    writer.Close();
                    // GetResponse throws WebException on an error status, which lands in the catch
                    // and returns an empty string.
                    var response = (HttpWebResponse)request.GetResponse();

                    // 在请求完成后停止计时器
                    stopWatch.Stop();
                    TimeSpan postTime = stopWatch.Elapsed;

                    System.IO.Stream responseStream;
                    responseStream = response.GetResponseStream();
                    StreamReader Reader = new StreamReader(responseStream, Encoding.GetEncoding("utf-8"));
                    string strValue = Reader.ReadToEnd();
                    Reader.Close();
                    responseStream.Close();
                    return strValue;
                }
                catch (Exception ex)
                {

                    // 在请求完成后停止计时器
                    stopWatch.Stop();
                    TimeSpan postTime = stopWatch.Elapsed;
                    Program.logger.WriteLog("HttpPost" + ex.ToString());
                    return "";
                }
            }

            /// <summary>
            /// 以Post方式请求数据
            /// </summary>
            /// <param name="url">请求地址</param>
            /// <param name="dic">请求的数据集合，以Dictionary方式传入</param>   
            /// <returns></returns>
            public static string Post(string url, Dictionary<string, string> dic)
            {
                // Unlike HttpPost, this method has no catch, so network errors and error statuses
                // reach the caller as exceptions.
                string result = "";
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";

                #region 添加Post 参数
                StringBuilder builder = new StringBuilder();
                int i = 0;
                // Builds key=value pairs joined by "&", with key and value each URL-encoded: {a:
                // "1 2", b: "x&y"} becomes a=1+2&b=x%26y. An empty dictionary sends an empty body
                // with ContentLength 0.
                foreach (var item in dic)
                {
                    if (i > 0)
                        builder.Append("&");
                    builder.AppendFormat("{0}={1}", WebUtility.UrlEncode(item.Key), WebUtility.UrlEncode(item.Value));
                    i++;
                }
                byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
                req.ContentLength = data.Length;
                using (Stream reqStream = req.GetRequestStream())
                {
                    reqStream.Write(data, 0, data.Length);
                    reqStream.Close();
                }
                #endregion

                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();



                using (StreamReader sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                {
                    result = sr.ReadToEnd();
                }
                return result;
            }


            /// <summary>
            /// Builds a JSON body by string concatenation, and returns an empty string when
            /// devicename is null. Otherwise both name arguments are replaced by postdata[0] and
            /// postdata[1], so postdata needs at least two entries and value at least as many as
            /// postdata. Each value is wrapped in quotes in place, which changes the caller's list.
            /// </summary>
            public static string RealDataPost(string DeviceID, ArrayList postdata, ArrayList value, string devicename, string invertername)
            {
                string jsonstr = "";
                string quote = "\"";
                string DeviceID_Str = quote + DeviceID + quote;

                ArrayList postdataArray = new ArrayList();
                string PostString = "";
                if (devicename != null)
                {
                    devicename = postdata[0].ToString() + "-";
                    invertername = postdata[1].ToString() + "_";
                    for (int i = 0; i < postdata.Count; i++)
                    {
                        postdataArray.Add(quote + devicename + invertername + postdata[i].ToString() + quote);
                        value[i] = quote + value[i].ToString() + quote;

                    }
                    for (int j = 0; j < postdata.Count; j++)
                    {
                        jsonstr += postdataArray[j].ToString() + ":" + value[j] + ",";
                    }
                    // With DeviceID "E1", postdata ["P","M","Speed"] and value [1,2,50], the
                    // result is
                    // {"data":[{"eqpId":"E1","P-M_P":"1","P-M_M":"2","P-M_Speed":"50"}]}.
                    // Substring removes the comma after the last pair.
                    PostString = "{\"data\":[{" + "\"eqpId\":" + DeviceID_Str + "," + jsonstr.Substring(0, jsonstr.Length - 1) + "}]}";
                }
                return PostString;
            }
        }
        public class DataTomodule
        {

            /// <summary>
            /// Forwards the reading to the given channel; any exception the channel throws reaches
            /// the caller unchanged.
            /// </summary>
            public void WriteToInterface(IDataTransfer ProtocolType, EventPublish.DataToProtocol ToProtocolData)
            {
                ProtocolType.Datatoexchange(ToProtocolData);
            }

        }


        /// <summary>
        /// Each output channel implements this one method; DataToMQTT, DataToMySQL and DataToPost
        /// do so here.
        /// </summary>
        public interface IDataTransfer
        {
            void Datatoexchange(EventPublish.DataToProtocol data);
   
        }

        /// <summary>
        /// Groups one monitor, one fault and one alarm record. By default Newtonsoft writes the
        /// property names Monitordata, Faultdata and Alarmdata as the JSON keys.
        /// </summary>
        public class Root
        {
            public Monitor Monitordata { get; set; }
            public Fault Faultdata { get; set; }
            public Alarm Alarmdata { get; set; }
        }

        public class Monitor
        {
            public string deviceName { get; set; }//设备名
            public string deviceCode { get; set; }//自定义设备唯一编号
            public int health { get; set; }//设备健康度
            public int useRate { get; set; }//设备利用率
            public int quality { get; set; }//设备运行质量
            public int performance { get; set; }//设备运行性能
        }

        public class Fault
        {
            public string deviceCode { get; set; }//设备名
            public long duration { get; set; }//时长
            public long startTime { get; set; }//开始时间
            public string faultCode { get; set; }//故障码
        }

        public class Alarm
        {
            public string deviceCode { get; set; }//设备名
            public long pointCode { get; set; }//报警点标志
            public long startTime { get; set; }//开始时间
            public string level { get; set; }//警告级别
            public string reason { get; set; }//告警原因
        }

      
    }
}
