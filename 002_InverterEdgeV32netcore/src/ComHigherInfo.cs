/*
 * Reads a device's system information page over plain HTTP and pulls the serial number and running
 * time out of the JavaScript variable assignments in its HTML. GetInfoByHtmlAgility fetches and
 * parses the page, then passes the running-duration text to ExtractDays, which keeps only the day
 * count.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
 


namespace InverterEdgeV32netcore
{
    public class ComHigherInfo
    {
        private static bool ValidateServerCertificate(
        object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors)
        {
            // Only accept certificates without policy errors
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Returns a two-element array holding the serial number and then the day count. Returns
        /// null when the request fails or either variable is missing, because the missing-key
        /// lookup throws into the catch.
        /// </summary>
        public static string[] GetInfoByHtmlAgility(string ipaddress)
        {
            // 创建一个字符串数组，用于存储结果

            string[] results = new string[2];
            string url = $"http://{ipaddress}/Chinese/cgi-bin/Sysinfo_CH.cgi?";

            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Blocks on both the request and the body read, so the caller waits for the
                    // whole page.
                    string htmlContent = httpClient.GetAsync(url).Result.Content.ReadAsStringAsync().Result;

                    // 解析HTML内容中的变量赋值
                    var varMatches = Regex.Matches(htmlContent, @"var (\w+) = ""([^""]*)"";");

                    // 将解析的变量存储在字典中
                    var vars = new Dictionary<string, string>();
                    foreach (Match match in varMatches)
                    {
                        var variableName = match.Groups[1].Value;
                        var variableValue = match.Groups[2].Value;
                        // The indexer assignment means a repeated variable name keeps its last
                        // value instead of throwing.
                        vars[variableName] = variableValue;
                    }

                    // 使用已解析的变量完成特定任务
                    results[0] = vars["SerialNo"];
                    // results[1] can be null when the duration text has no "天" marker.
                    results[1] = ExtractDays(vars["SystemRunningDuration"]);
                    return results;
                }
            }
            catch (Exception e)
            {
                return null;
            }



        }





        private static string ExtractDays(string input)
        {
            // Takes the text before the first "天", so "12天3小时" gives "12".
            var dayIndex = input.IndexOf("天");
            if (dayIndex != -1)
            {
                return input.Substring(0, dayIndex);
            }

            // 如果不包含"天"，返回null
            return null;
        }
    }
}
