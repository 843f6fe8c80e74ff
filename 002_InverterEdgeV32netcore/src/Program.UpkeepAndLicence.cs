/*
 * Maintenance and licensing routines for the edge program, all static members of the nested
 * Program class, working mostly through the MySQL helper. Asset cleanup compares the inverter
 * configuration with the asset table and deletes asset rows whose device or unit names are
 * returned by Assetisrepeat, with Simotion and non-Simotion rows handled as separate groups.
 * Backup measures free disk space, by Windows drive letter or through df run in bash elsewhere,
 * and drops monthly real-data tables oldest first until the threshold is met; BackUpSQL dumps the
 * database with mysqldump. The two licence checks decrypt a key from a file or from the licensekey
 * table, match its serial and expiry against the connected units, and repeat until a check passes,
 * writing status columns back to the database. The remaining routines purge wrong-status rows from
 * this month's tables and post datarecord rows or a fixed monitor record to protocol endpoints.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using System.Data;
using static InverterEdgeV32netcore.MethodLibrary;
using System.Diagnostics;

using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            #region 解析控制字

            /// <summary>
            /// Builds a readable description from the first four characters of the control word.
            /// Each position is tested for '1': position 0 picks the counter mode, 1 the encoder
            /// supply, 2 the channel 2 type and 3 the channel 1 type, and any other character picks
            /// the alternative label. Input shorter than four characters returns an empty string,
            /// characters after the fourth are ignored, and null input throws on Length. For
            /// example "1010" yields the frequency-count mode, other supply, TTL channel 2 and
            /// other channel 1.
            /// </summary>
            private static string AnalyzeInput(string input)
            {
                string result = "";
                string counterMode = "";
                string encoderSupply = "";
                string channel2Type = "";
                string channel1Type = "";
                if (input.Length >= 4)
                {
                    if (input[0] == '1')
                    {
                        counterMode = "频率计数器方式(频率计值)";
                    }
                    else
                    {
                        counterMode = "其他频率计数器方式";
                    }
                    if (input[1] == '1')
                    {
                        encoderSupply = "编码器用15V电源";
                    }
                    else
                    {
                        encoderSupply = "编码器使用其他电源";
                    }
                    if (input[2] == '1')
                    {
                        channel2Type = "通道2 TTL单极";
                    }
                    else
                    {
                        channel2Type = "通道2其他类型";
                    }
                    if (input[3] == '1')
                    {
                        channel1Type = "通道1/编码器输入HTL单极";
                    }
                    else
                    {
                        channel1Type = "通道1/编码器输入其他类型";
                    }
                    // The four labels always appear in this fixed order, joined by hyphens.
                    result = $"{counterMode}-{encoderSupply}-{channel2Type}-{channel1Type}";
                }
                return result;
            }
            #endregion

            #region 删除资产中没有的插件
            /// <summary>
            /// Removes asset rows for devices and units that Assetisrepeat reports when it compares
            /// the configured names with those in the asset table. The configured names are
            /// gathered first, then the asset names, then one delete call is made per returned
            /// name.
            /// </summary>
            public static void CleanAesset()
            {
                // Configuration rows hold the device name in column 0, the type in column 1
                // (tested for "Simotion") and up to eight unit names in columns 3 to 10.
                DataTable configData = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLInverterConfigKey);//获取变频器配置中的地址和名称

                List<string> deviceNames = new List<string>();
                List<string> unitNames = new List<string>();

                List<string> simotionDeviceNames = new List<string>();
                List<string> simotionUnitNames = new List<string>();

                for (int i = 0; i < configData.Rows.Count; i++)
                {
                    if (configData.Rows[i][1].ToString() != "Simotion")//排除Simotion
                    {
                        deviceNames.Add(configData.Rows[i][0].ToString());
                        // Counts how many empties have been removed so far, so the scan below can
                        // map its running index onto the shrinking list.
                        int removedCount = 0;
                        for (int j = 0; j < 8; j++)
                        {
                            unitNames.Add(configData.Rows[i][j + 3].ToString());
                        }
                        // The bound grows with removedCount, so every original slot is still
                        // visited while later items shift left after each RemoveAt. With
                        // ["A","","B",""]: k=1 removes index 1, k=2 reads index 1 ("B"), k=3
                        // removes index 2, leaving ["A","B"]. unitNames collects names from every
                        // non-Simotion row, so each pass rescans names kept from earlier rows;
                        // those are already non-empty and stay.
                        for (int k = 0; k < unitNames.Count + removedCount; k++)
                        {
                            if (unitNames[k - removedCount] == "" || unitNames[k - removedCount] == null)
                            {
                                unitNames.RemoveAt(k - removedCount);
                                removedCount++;
                            }
                        }
                    }
                    else
                    {
                        simotionDeviceNames.Add(configData.Rows[i][0].ToString());

                        for (int j = 0; j < 8; j++)
                        {
                            simotionUnitNames.Add(configData.Rows[i][j + 3].ToString());
                        }
                        // Same shifting-index removal as above, applied to the Simotion unit
                        // names.
                        int simotionRemovedCount = 0;
                        for (int k = 0; k < simotionUnitNames.Count + simotionRemovedCount; k++)
                        {
                            if (simotionUnitNames[k - simotionRemovedCount] == "" || simotionUnitNames[k - simotionRemovedCount] == null)
                            {
                                simotionUnitNames.RemoveAt(k - simotionRemovedCount);
                                simotionRemovedCount++;
                            }
                        }
                    }

                }

                // Asset rows hold the device name in column 1, the unit name in column 2 and the
                // type in column 12; an empty table leaves all four asset lists empty.
                DataTable assetData = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLAsset);
                List<string> assetDeviceNames = new List<string>();
                List<string> assetUnitNames = new List<string>();

                List<string> simotionAssetDeviceNames = new List<string>();
                List<string> simotionAssetUnitNames = new List<string>();
                if (assetData.Rows.Count > 0)
                {
                    for (int i = 0; i < assetData.Rows.Count; i++)
                    {
                        if (assetData.Rows[i][12].ToString() != "Simotion")
                        {

                            assetDeviceNames.Add(assetData.Rows[i][1].ToString());
                            assetUnitNames.Add(assetData.Rows[i][2].ToString());
                        }
                        else
                        {
                            simotionAssetDeviceNames.Add(assetData.Rows[i][1].ToString());
                            simotionAssetUnitNames.Add(assetData.Rows[i][2].ToString());
                        }

                    }
                    // Only the device-name lists are deduplicated; unit names can repeat because
                    // several rows may share a unit.
                    assetDeviceNames = assetDeviceNames.Distinct().ToList();
                    simotionAssetDeviceNames = simotionAssetDeviceNames.Distinct().ToList();
                }


                // The four lists returned here are exactly the names passed to the deletes below.
                List<string> deviceNamesToDelete = Assetisrepeat(deviceNames, assetDeviceNames);//返回是URL中是否有在资产中已经不使用的数据
                List<string> unitNamesToDelete = Assetisrepeat(unitNames, assetUnitNames);//返回节点中有没有在资产中不用的变量
                List<string> simotionDeviceNamesToDelete = Assetisrepeat(simotionDeviceNames, simotionAssetDeviceNames);
                List<string> simotionUnitNamesToDelete = Assetisrepeat(simotionUnitNames, simotionAssetUnitNames);


                // Deletes by the device-name column first, then by the unit-name column; the final
                // argument is empty for the non-Simotion group and "Simotion" for the Simotion
                // group.
                if (deviceNamesToDelete.Count > 0)
                {
                    for (int j = 0; j < deviceNamesToDelete.Count; j++)
                    {
                        MySQL.DelSQLFiledvalue(Program.SQLname, Program.SQLAsset, "设备名称", deviceNamesToDelete[j], "");//按照URL删除
                    }
                }
                if (unitNamesToDelete.Count > 0)
                {
                    for (int j = 0; j < unitNamesToDelete.Count; j++)
                    {
                        MySQL.DelSQLFiledvalue(Program.SQLname, Program.SQLAsset, "变频器名称", unitNamesToDelete[j], "");//按照节点删除
                    }
                }

                if (simotionDeviceNamesToDelete.Count > 0)
                {
                    for (int j = 0; j < simotionDeviceNamesToDelete.Count; j++)
                    {
                        MySQL.DelSQLFiledvalue(Program.SQLname, Program.SQLAsset, "设备名称", simotionDeviceNamesToDelete[j], "Simotion");//按照URL删除
                    }
                }
                if (simotionUnitNamesToDelete.Count > 0)
                {
                    for (int j = 0; j < simotionUnitNamesToDelete.Count; j++)
                    {
                        MySQL.DelSQLFiledvalue(Program.SQLname, Program.SQLAsset, "变频器名称", simotionUnitNamesToDelete[j], "Simotion");//按照节点删除
                    }
                }
            }
            #endregion

            /// <summary>
            /// Environment.Exit ends the whole process with exit code 0, even while other
            /// foreground threads are still running, so no code after this call runs.
            /// </summary>
            public static void CloseAllThread()
            {
                for (int index = 0; index < Program.CUnumber; index++)
                {
                }
                Environment.Exit(0);//关闭整个程序 
            }

            #region 备份相关

            /// <summary>
            /// Frees disk space by dropping old monthly data tables while the drive holding LogPath
            /// has less than 50 GB free. Space is measured in whole gigabytes, and a reading of -1
            /// means unknown.
            /// </summary>
            public static void Backup()
            {
                int alert = 50;//50G阈值
                string logPath = LogPath;
                try
                {
                    // The first character of LogPath serves as the Windows drive letter; on other
                    // platforms GetHardDiskSpace ignores it and measures the log directory's mount
                    // point instead.
                    long freeSpace = Program.GetHardDiskSpace(logPath.Substring(0, 1));
                    logger.WriteLog("剩余磁盘空间" + freeSpace.ToString() + "G" + $",磁盘阈值{alert}");
                    int DeleteMonthAgao = 6; //计划删除6个月之前的数据
                    List<string> strings = new List<string>();

                    string tablePrefix = SQLRealDataSheetName;
                    DateTime oldMonth = DateTime.Now;
                    oldMonth = oldMonth.ToLocalTime();
                    // The date six months back, formatted as the seven-character "yyyy_MM" and
                    // appended to the real-data prefix, forms the name passed to GetAllTableName.
                    oldMonth = oldMonth.AddMonths(-DeleteMonthAgao);
                    string oldTableName = tablePrefix + oldMonth.ToString("yyyy_MM_dd").Substring(0, 7);

                    // FilterTables keeps realdata and userdefined tables from months before the
                    // current one, the regex keeps names ending in four digits, an underscore and
                    // two digits, and the sort puts the oldest month first so the oldest table is
                    // dropped first.
                    List<string> oldTables = FilterTables(MySQL.GetAllTableName(Program.SQLname, oldTableName).TableNames).Where(s => Regex.IsMatch(s, @"\d{4}_\d{2}$")).OrderBy(s => GetDateTimeFromSuffix(s)).ToList();

                    // A free-space value of -1 fails the check, so deletion is skipped entirely
                    // when space cannot be measured.
                    if (freeSpace >= 0 && freeSpace < alert)//小于阈值
                    {
                        logger.WriteLog($"数据库所在盘空间不足{alert}G");
                        int j = 0;
                        // Each pass drops oldTables[j], measures again and moves on to the next
                        // table. The loop ends when free space reaches the threshold or when the
                        // list runs out. For example, 48 GB free and 3 GB released by the first
                        // drop gives 51, so only one table is dropped.
                        while (freeSpace >= 0 && freeSpace < alert)
                        {
                            if (oldTables.Count > 0)
                            {
                                if (j < oldTables.Count)
                                {

                                    //删除一个表格
                                    MySQL.DropTable(Program.SQLname, oldTables[j]);
                                }
                                else
                                {
                                    logger.WriteLog("实在没有可以删除的数据了，请联系管理员");
                                    break;
                                }
                                // The same drive letter is measured again so the loop condition
                                // sees the effect of the drop.
                                freeSpace = GetHardDiskSpace(@logPath.Substring(0, 1));
                                j++;
                            }
                            else
                            {
                                logger.WriteLog("实在没有可以删除的数据了，请联系管理员");
                                break;
                            }

                        }
                    }


                }
                catch (Exception ex)
                {
                    // An exception from measuring, listing or dropping ends the run after logging,
                    // so tables later in the list are not dropped in that run.
                    logger.WriteLog("删除数据错误" + ex + "_________" + ex.StackTrace);
                }
            }

            /// <summary>
            /// Selects realdata and userdefined tables whose name ends in a year and month strictly
            /// earlier than the current month.
            /// </summary>
            public static List<string> FilterTables(List<string> allTables)
            {
                List<string> result = new List<string>();

                int currentYear = DateTime.Now.Year;
                int currentMonth = DateTime.Now.Month;

                foreach (string table in allTables)
                {
                    // Both marker words have at least eight characters, so any name that passes
                    // this test is long enough for the seven-character suffix read below.
                    if (table.Contains("realdata") || table.Contains("userdefined"))
                    {
                        int tableMonth;
                        // The last two characters must parse as the month, and the last seven must
                        // split on '_' into exactly two parts with a numeric year. A name ending
                        // in "yyyy_MM" passes, while a name with an extra underscore inside that
                        // window fails the part count.
                        if (int.TryParse(table.Substring(table.Length - 2), out tableMonth))
                        {
                            string[] dateParts = table.Substring(table.Length - 7).Split('_');
                            int dateYear;
                            if (dateParts.Length == 2 && int.TryParse(dateParts[0], out dateYear))
                            {
                                // The current month is never included. In year Y, month 3, the
                                // suffixes Y_02 and (Y-1)_12 are kept, while Y_03 is not.
                                if (dateYear < currentYear || (dateYear == currentYear && tableMonth < currentMonth))
                                {
                                    result.Add(table);
                                }
                            }
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Parses the trailing "yyyy_MM" of a table name into the first day of that month, and
            /// throws ArgumentException when the suffix is missing. Backup filters with the same
            /// pattern before sorting, so the sort does not reach the throw.
            /// </summary>
            private static DateTime GetDateTimeFromSuffix(string str)
            {
                string pattern = @"\d{4}_\d{2}$";
                Match match = Regex.Match(str, pattern);

                if (!match.Success)
                {
                    throw new ArgumentException("Invalid string format");
                }

                string datePart = match.Value;
                return DateTime.ParseExact(datePart, "yyyy_MM", null);
            }
            #endregion

            #region 获取磁盘剩余空间
            /// <summary>
            /// 获取磁盘剩余空间
            /// </summary>
            /// <param name="str_HardDiskName">盘符，如→C</param>
            /// <returns>剩余空间(G)，取不到时为-1</returns>
            public static long GetHardDiskSpace(string str_HardDiskName)
            {
                // Stays -1 on Windows when no drive name matches the given letter.
                long freeSpace = -1;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    // Windows drive names take the form "C:\", so the letter "C" is extended to
                    // match with exact, case-sensitive string equality.
                    str_HardDiskName = str_HardDiskName + ":\\";
                    System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
                    foreach (System.IO.DriveInfo drive in drives)
                    {
                        if (drive.Name == str_HardDiskName)
                        {
                            // Integer division floors to whole gigabytes: 53,687,091,200 bytes
                            // gives 50, and anything under 1,073,741,824 bytes gives 0. The
                            // divisor still fits in an int.
                            freeSpace = drive.TotalFreeSpace / (1024 * 1024 * 1024);
                        }
                    }
                }
                else
                {
                    // On non-Windows platforms the drive letter is ignored and the log directory's
                    // file system is measured instead.
                    freeSpace = GetDiskFreeSpaceForLogDirectory();
                    return freeSpace;
                }
                return freeSpace;
            }

            // 获取 /mnt/InverterEdge/20_log 路径下剩余磁盘空间 (单位: GB)
            public static long GetDiskFreeSpaceForLogDirectory()
            {
                // Remains -1 when the mount point is empty, when the command fails, or when the df
                // output does not match the pattern.
                long freeSpace = -1;
                // 获取 /mnt/InverterEdge/20_log 的挂载点
                string mountPoint = GetMountPoint("/mnt/InverterEdge/20_log");

                // An empty mount point means GetMountPoint or the shell call failed, so no df
                // query is made.
                if (!string.IsNullOrEmpty(mountPoint))
                {
                    // 执行 df 命令查看挂载点的磁盘空间信息
                    string command = $"df -P {ShellQuote(mountPoint)} | tail -n 1";

                    try
                    {
                        // df -P prints one data line per file system: name, total blocks, used,
                        // available, capacity percentage and mount point. tail keeps only that
                        // data line.
                        string output = ExecuteCommandInContainer(command);

                        // 使用正则表达式匹配磁盘空间信息
                        Match match = Regex.Match(output, @"\s+\d+\s+\d+\s+(\d+)\s+\d+\%\s+");
                        // The capture is the third number after whitespace, which is followed by
                        // the percentage column, so it picks up the available blocks. For example,
                        // "… 102400000 49971200 52428800 49% /mnt" gives 52428800 × 1024 =
                        // 53,687,091,200 bytes, which is 50 GB.
                        if (match.Success)
                        {
                            // 计算剩余空间，单位为字节
                            freeSpace = long.Parse(match.Groups[1].Value) * 1024;   // 剩余块数
                                                                                    // 假设块大小为 1024 字节
                            freeSpace = freeSpace / (1024 * 1024 * 1024);
                            freeSpace = long.Parse(match.Groups[1].Value) * 1024;   // 剩余块数
                                                                                    // 假设块大小为 1024 字节
                            freeSpace = freeSpace / (1024 * 1024 * 1024);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors only go to the console; the method then returns -1.
                        Console.WriteLine($"获取磁盘剩余空间时出现错误: {ex.Message}");
                    }
                }

                return freeSpace;
            }

            // 获取目标路径的挂载点
            private static string GetMountPoint(string path)
            {
                // awk prints the sixth field of the second line of df -P output, which is the
                // mount-point column. The doubled braces are escapes in the interpolated string,
                // so the shell receives single braces.
                string command = $"df -P {ShellQuote(path)} | awk 'NR==2{{print $6}}'";  // 获取挂载点

                try
                {
                    // Trim strips the trailing newline that awk prints.
                    return ExecuteCommandInContainer(command).Trim();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"获取挂载点时出现错误: {ex.Message}");
                    // An empty string is returned here and also by ExecuteCommandInContainer on
                    // failure, so callers see the same value for both kinds of failure.
                    return "";
                }
            }

            // 为 shell 参数加单引号
            private static string ShellQuote(string value)
            {
                // Wraps the value in single quotes and turns each embedded quote into '\'' (close,
                // escaped quote, reopen), so bash reads the whole value as one word with no
                // expansion. For example, a'b becomes 'a'\''b'.
                return "'" + value.Replace("'", "'\\''") + "'";
            }

            // 执行 Linux 命令行
            private static string ExecuteCommandInContainer(string command)
            {
                // Runs the command through /bin/bash -c. ArgumentList passes the command as a
                // single argument, so pipes and quotes are interpreted by bash rather than split
                // by .NET.
                try
                {
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = "/bin/bash";
                        process.StartInfo.ArgumentList.Add("-c");
                        process.StartInfo.ArgumentList.Add(command);
                        process.StartInfo.UseShellExecute = false;
                        // Only standard output is captured; standard error is not redirected.
                        process.StartInfo.RedirectStandardOutput = true;

                        process.Start();
                        Console.WriteLine($"Command '{command}' started with process ID: {process.Id}");

                        // The output is read to the end before WaitForExit, so the child cannot
                        // block on a full pipe while the parent is waiting for it to exit.
                        string result = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"执行命令 {command} 时出错: {ex.Message}");
                    // Start or read failures, for example when /bin/bash cannot be started, return
                    // an empty string instead of throwing.
                    return "";
                }
            }

            /// <summary>
            /// 备份文件转储的时间
            /// </summary>
            /// <param name="path">备份的文件夹</param>
            /// <param name="LastSQLDate">最近的数据库的时间</param>
            /// <returns></returns>
            public static int GetBackupFileTime(ArrayList path, String LastSQLDate)
            {
                // Returns the smallest whole-day gap between any file's creation time and
                // LastSQLDate. Days truncates, so a gap of 3 days 20 hours counts as 3. An empty
                // list makes Min throw InvalidOperationException, and a LastSQLDate that
                // Convert.ToDateTime cannot parse throws FormatException.
                List<int> timeinterval = new List<int>();
                //判断备份的时间比LastSQLtime新
                TimeSpan[] timeDiffs = new TimeSpan[path.Count];
                for (int i = 0; i < path.Count; i++)
                {
                    FileInfo file = new FileInfo(path[i].ToString());
                    DateTime time = file.CreationTime;
                    DateTime SQLtime = Convert.ToDateTime(LastSQLDate);

                    // Duration makes the difference non-negative, so files created before or after
                    // the database date are measured the same way.
                    timeDiffs[i] = SQLtime.Subtract(time).Duration();

                    timeinterval.Add(timeDiffs[i].Days);
                }
                return timeinterval.Min();
            }

            /// <summary>
            /// 获取指定文件夹的大小
            /// </summary>
            /// <param name="dirPath">指定文件夹路径</param>
            /// <returns>默认为0KB的文件及文件夹假不存在</returns>
            public static long GetDirectoryLength(string dirPath)
            {
                // Sums the sizes of all files under dirPath, recursing into subdirectories. A path
                // that is not a directory is measured as a single file, giving 0 when no file
                // exists there, and the miss is logged even when such a file exists.
                long len = 0;
                if (!Directory.Exists(dirPath))
                {
                    len = FileSize(dirPath);
                    logger.WriteLog("找不到数据库文件" + dirPath);
                }
                else
                {
                    //定义一个DirectoryInfo对象
                    DirectoryInfo di = new DirectoryInfo(dirPath);

                    //通过GetFiles方法，获取di目录中的所有文件的大小
                    foreach (FileInfo fi in di.GetFiles())
                    {
                        len += fi.Length;
                    }
                    //获取di中所有的文件夹，并存到一个新的对象数组中，以进行递归
                    DirectoryInfo[] dis = di.GetDirectories();
                    // Each subdirectory exists, so the recursive call takes the summing branch and
                    // adds its whole subtree.
                    if (dis.Length != 0)
                    {
                        for (int i = 0; i < dis.Length; i++)
                        {
                            len += GetDirectoryLength(dis[i].FullName);
                        }
                    }

                }
                return len;
            }
            public static long FileSize(string filePath)
            {
                //定义一个FileInfo对象，是指与filePath所指向的文件相关联，以获取其大小
                FileInfo fileInfo = new FileInfo(filePath);
                // Returns 0 for a missing file instead of throwing.
                return fileInfo.Exists ? fileInfo.Length : 0;
            }

            #endregion

            #region 数据库数据备份，每月执行一次

            /// <summary>
            /// Dumps the whole database to a new .sql file named after the current local time,
            /// inside the backup folder under the MySQL install path.
            /// </summary>
            public static void BackUpSQL()
            {
                StringBuilder cmd = new StringBuilder();
                StringBuilder timeText = new StringBuilder();
                string backupName;

                // StringBuilder.Replace changes the builder in place and returns it, so the chain
                // strips '-', ':', ' ' and '/' from the general "G" date-time text. The resulting
                // name depends on the current culture.
                timeText.AppendFormat("{0}", DateTime.Now.ToLocalTime().ToString("G")).Replace("-", "").Replace(":", "").Replace(" ", "").Replace("/", "");
                backupName = timeText.ToString();
                // The backup folder is the install path plus SQLDataPath and SQLBackupPath joined
                // with backslashes; it is created when missing so mysqldump can write into it.
                if (!Directory.Exists(MySQL.GetMySqlInstallPath(SQLname) + Program.SQLDataPath + "\\" + Program.SQLBackupPath + "\\")) Directory.CreateDirectory(MySQL.GetMySqlInstallPath(SQLname) + Program.SQLDataPath + "\\" + Program.SQLBackupPath + "\\");
                string pathstr = MySQL.GetMySqlInstallPath(SQLname) + Program.SQLDataPath + "\\" + Program.SQLBackupPath + "\\" + backupName + ".sql";

                // mysqldump connects as root to localhost on port 3306 with the password from
                // MySQL.SQLpassword. --quick streams rows, --lock-tables locks tables during the
                // dump, --force continues past errors, gbk sets the client character set, and -r
                // writes the output to pathstr.
                cmd.AppendFormat("mysqldump --quick --host=localhost --default-character-set=gbk --lock-tables --verbose  --force --port=3306 --user=root --password=" + MySQL.SQLpassword + " " + SQLname + " -r \"{0}\"", pathstr);
                string run;
                {
                    run = cmd.ToString();
                    // The command runs from the install path's bin folder through Cmd.StartCmd.
                    Cmd.StartCmd(MySQL.GetMySqlInstallPath(SQLname) + "bin", run);//自动识别安装路径
                }
            }

            #endregion

            #region 检查License授权--通过key验证

            /// <summary>
            /// Validates the key file and retries until the key matches a unit and that unit's
            /// operating time is within the limit, or until more than 50 attempts have failed.
            /// </summary>
            private static void CheckLicenceFromKey(ThreadParameterStruct[][] KeyInfo)
            {
                bool mark = false;
                int Licensenumber = 0;
                while (!mark)
                {
                    // The reader and the writer share one stream. After the reader has consumed
                    // the file, the writer writes at the stream's current position, which is the
                    // end of the file.
                    FileStream Fileinfo = new FileStream(KeyPath, FileMode.Open);
                    StreamReader good = new StreamReader(Fileinfo);
                    StreamWriter write = new StreamWriter(Fileinfo);
                    try
                    {
                        if (File.Exists(KeyPath) == true)
                        {
                            string istrue;

                            string test = "<secret>";
                            istrue = enc.DesEncrypt(test);
                            List<string> diaoyong = new List<string>();
                            string hangmc;
                            while ((hangmc = good.ReadLine()) != null)
                            {
                                diaoyong.Add(hangmc);
                            }
                            string biao = diaoyong[0].ToString().Substring(0, diaoyong[0].ToString().Length);
                            string biao1 = diaoyong[1].ToString().Substring(0, diaoyong[1].ToString().Length);
                            string checktime;
                            int CUtime;
                            string biaoday;
                            biaoday = enc.DesDecrypt(biao).Substring(enc.DesDecrypt(biao).Length - 8);
                            checktime = enc.DesDecrypt(biao).Substring(0, enc.DesDecrypt(biao).Length - 8);



                            string day= enc.DesDecrypt(biao1).Substring(0, 8);
                            string validatatime = enc.DesDecrypt(biao1).Substring(8, 10);
                            CUtime = Convert.ToInt32(enc.DesDecrypt(biao1).Substring(18));
                            DateTime time;
                            DateTime validatatime1;
                            TimeSpan intervaltime;
                            int interval;
                            DateTime t1 = DateTime.Now;
                            t1 = t1.ToLocalTime();
                            time = Convert.ToDateTime(t1.ToString("yyyy-MM-dd"));
                            validatatime1 = Convert.ToDateTime(validatatime);
                            intervaltime = validatatime1.Subtract(time);
                            // The interval is the number of days from today's midnight to the
                            // expiry date, rounded to an int; 1 to 30 days left triggers the
                            // renewal warning.
                            interval = Convert.ToInt32(intervaltime.TotalDays);
                            if (interval <= 30 && interval > 0)
                            {
                                logger.WriteLog("授权还有" + interval.ToString() + "天即将到期，请重新购买授权");
                            }
                            if (interval > 0)
                            {
                                for (int i = 0; i < KeyInfo.Count(); i++)
                                {
                                    // Only the first entry of each unit's parameter array supplies
                                    // the serial and the operating time.
                                    string SNnumber = KeyInfo[i][0].SNnumber;
                                    string CUoperatime = KeyInfo[i][0].CUOperateTime;
                                    if (SNnumber == checktime)
                                    {
                                        string start;
                                        int starttime;
                                        if (diaoyong.Count > 2)
                                        {
                                            start = diaoyong[2].ToString();
                                            starttime = Convert.ToInt32(enc.DesDecrypt(start));
                                        }
                                        else
                                        {
                                            diaoyong.Add(enc.DesEncrypt(CUoperatime));
                                            write.Write(Environment.NewLine);
                                            write.Write(diaoyong[2]);
                                            starttime = Convert.ToInt32(CUoperatime);
                                        }

                                        // The check passes when the operating time elapsed since
                                        // the start is below the limit. For example, start 1000,
                                        // current 1400 and limit 500 give 400 < 500, so it passes.
                                        if (Convert.ToInt32(CUoperatime) - starttime < CUtime)
                                        {
                                            mark = true;
                                            logger.WriteLog("授权正确");
                                            break;
                                        }
                                    }

                                }
                            }
                            if (interval <= 0)
                            {
                                logger.WriteLog("授权到期，请重新购买授权");
                                mark = false;
                            }
                            // Closing the writer flushes any appended start line to the file.
                            write.Close();
                            good.Close();
                            Fileinfo.Close();
                        }
                        else
                        {
                            logger.WriteLog("没有key文件，请检查配置目录下key文件");
                            throw new ArgumentNullException();
                        }

                    }
                    catch (Exception ff)
                    {
                        // Any failure is logged and the resources are closed; the outer loop then
                        // tries again.
                        logger.WriteLog(ff + "key文件不正确，请检查key文件，程序已退出");
                        write.Close();
                        good.Close();
                        Fileinfo.Close();
                    }
                    // Attempts are counted across passes. After the 51st failure the method
                    // returns without throwing, and callers receive no result.
                    Licensenumber++;
                    if (Licensenumber > 50)
                    {
                        logger.WriteLog("无法通过key验证，程序已退出");
                        return;
                    }

                }
            }

            #endregion

            #region 检查License授权--通过mysql数据库验证

            /// <summary>
            /// Checks the licence stored in the licensekey table, updates its CUnumber, lifedays
            /// and isvalidate columns, and loops until a check passes; it returns only after mark
            /// is true.
            /// </summary>
            static private bool CheckLicenceFromMySQL(ThreadParameterStruct[][] KeyInfo)
            {
                bool mark = false;
                int Licensenumber = 0;
                String name = "licensekey";
                String name1 = "licensekeyculifeday";
                int starttime;
                int CUtime;
                ArrayList list = new ArrayList();
                string t = "";
                string checktime;
                int j = 0;
                while (!mark)
                {
                    try
                    {

                        j++;
                        if (j < 2)
                        {
                            logger.WriteLog("开始读取授权");
                        }
                        DataTable data = MySQL.ReadDataFromSQL(Program.SQLname, name);
                        DataTable lifedaydata = MySQL.ReadDataFromSQL(Program.SQLname, name1);
                        if (data.Rows.Count != 0)
                        {

                            // Row 0, column 1 decrypts to a fixed layout: characters 0–3 form a
                            // header whose last character is stored as CUnumber, 4–9 are a yyMMdd
                            // expiry that gets a "20" prefix, 10–12 are a three-digit limit on
                            // operating time, and the serial starts at 13. A shorter string throws
                            // into the catch.
                            string start = data.Rows[0][1].ToString();
                            string bb = enc.DesDecrypt(start);
                            int n = bb.Length;
                            string SN = bb.Substring(13);
                            CUtime = Convert.ToInt32(bb.Substring(10, 3));
                            string validata = "20" + bb.Substring(4, 2) + "-" + bb.Substring(6, 2) + "-" + bb.Substring(8, 2);
                            string tt = bb.Substring(0, 4);
                            string tt1 = tt.Substring(tt.Length-1 ,1);
                            MySQL.UpdateLifeDays(SQLname, name, "CUnumber", "1", tt1);
                            //获取剩余天数
                            DateTime datetime;
                            DateTime validatatime;
                            TimeSpan intervaltime;
                            int interval;
                            DateTime t1 = DateTime.Now;
                            t1 = t1.ToLocalTime();
                            datetime = Convert.ToDateTime(t1.ToString("yyyy-MM-dd"));
                            validatatime = Convert.ToDateTime(validata);
                            intervaltime = validatatime.Subtract(datetime);
                            // The day count to expiry, rounded, is stored in the lifedays column.
                            interval = Convert.ToInt32(intervaltime.TotalDays);

                            DateTime t2 = DateTime.Now;
                            t2 = t2.ToLocalTime();
                            t = t2.ToString("yyyy-MM-dd");
                            MySQL.UpdateLifeDays(SQLname, name, "lifedays", "1", interval.ToString());
                            // j counts passes of the outer loop, so the progress messages are
                            // logged only on the first pass.
                            if(j<2)
                            {
                                logger.WriteLog("更新授权天数");
                            }
                            
                            if (interval > 0)
                            {
                                for (int i = 0; i < KeyInfo.Count(); i++)
                                {
                                    if (j < 2)
                                    {
                                        logger.WriteLog("查看SN," + i.ToString());
                                    }
                                    string SNnumbermysql = "";
                                    // When SNnumber is empty, the trailing part of r7843SNnumber
                                    // with the same length as the licence serial is used. A
                                    // shorter r7843SNnumber makes Substring throw into the catch.
                                    if (KeyInfo[i][0].SNnumber != "")
                                    {
                                        SNnumbermysql = KeyInfo[i][0].SNnumber;
                                    }
                                    else
                                    {
                                        SNnumbermysql = KeyInfo[i][0].r7843SNnumber;
                                        SNnumbermysql = SNnumbermysql.Substring(SNnumbermysql.Length - SN.Length);
                                    }
                                    if (j < 2)
                                    {
                                        logger.WriteLog("SN:" + SNnumbermysql + "," + i.ToString() + ","+SN);
                                    }
                                      
                                    string CUoperatime = KeyInfo[i][0].CUOperateTime;
                                    if (SNnumbermysql == SN)
                                    {
                                        logger.WriteLog("SN正常");
                                        // With more than 360 days left the licence counts as valid
                                        // at once: lifedays is forced to 999, isvalidate is set to
                                        // 1, and the loop goes on to the remaining units.
                                        if (interval > 360)
                                        {
                                            mark = true;
                                            MySQL.UpdateLifeDays(Program.SQLname, name, "lifedays", "1", "999");
                                            MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "1");
                                            continue;
                                        }
                                        // The licensekeyculifeday row holds the starting operating
                                        // time in column 2 and the date of the last check in
                                        // column 3.
                                        if (lifedaydata.Rows.Count > 0)
                                        {
                                            starttime = Convert.ToInt32(lifedaydata.Rows[0][2]);
                                            checktime = lifedaydata.Rows[0][3].ToString();
                                            DateTime checktimeDate;
                                            if (DateTime.TryParse(checktime, out checktimeDate))
                                            { 
                                                TimeSpan tt2 = datetime.Subtract(Convert.ToDateTime(checktime));
                                                // A today earlier than the stored check date means
                                                // the clock went back. isvalidate is set to 0 and
                                                // the loop breaks, so the outer loop tries again.
                                                if (Convert.ToInt32(tt2.TotalDays) < 0)
                                                {
                                                    mark = false;
                                                    logger.WriteLog("系统时间不正确");
                                                    MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "0");
                                                    Licensenumber = 0;
                                                    break;
                                                }
                                                else
                                                {
                                                    // Within the limit: valid. The check date becomes
                                                    // today, which the clock test above later compares
                                                    // against.
                                                    if ((Convert.ToInt32(CUoperatime) - starttime) < CUtime)
                                                    {
                                                        mark = true;
                                                        logger.WriteLog("授权正确");
                                                        Licensenumber = 0;
                                                        MySQL.UpdateLifeDays(Program.SQLname, name1, "day", "1", t);
                                                        MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "1");
                                                        break;
                                                    }
                                                }
                                            }
                                            // Reached when the check date cannot be parsed, or
                                            // when it parses but the operating-time span is not
                                            // below the limit. The day column is reset to today,
                                            // isvalidate is set to 1, and checking continues with
                                            // the next unit while mark stays unchanged.
                                            logger.WriteLog("时间格式错误，" +starttime.ToString()+","+checktime);
                                            DateTime t3 = DateTime.Now;
                                            t3 = t3.ToLocalTime();
                                            string temptime = t3.ToString("yyyy-MM-dd");
                                            MySQL.UpdateLifeDays(Program.SQLname, name1, "day", "1", temptime);
                                            MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "1");
                                            continue;
                                            
                                        }
                                        else
                                        {
                                            // With no lifeday row yet, a CUlifedays row is written
                                            // with the current operating time and today, so this
                                            // operating time becomes the start for later checks.
                                            list.Add("CUlifedays");
                                            list.Add(CUoperatime);
                                            list.Add(t);
                                            DateTime tesrt;
                                            if (DateTime.TryParse(t, out tesrt))
                                            {
                                                MySQL.WriteInverterDataToMysql(Program.SQLname, name1, list);
                                                mark = true;
                                                logger.WriteLog("授权正确");
                                                MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "1");
                                                Licensenumber = 0;
                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (j < 2)
                                        {
                                            logger.WriteLog("SN不正常，" + SNnumbermysql + "," + i.ToString() + "," + SN);
                                        }
                                    }
                                }
                            }
                            // An expired licence sets isvalidate to 0 and leaves mark false, so
                            // the whole check runs again.
                            if (interval <= 0)
                            {
                                if (Licensenumber > 5)
                                {
                                    logger.WriteLog("授权到期，请重新购买授权");
                                }
                                MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "0");
                                mark = false;
                            }
                        }
                        else
                        {
                            // With no licence row, isvalidate is set to 0 and the check repeats;
                            // the message is logged only when Licensenumber exceeds 5.
                            if (Licensenumber > 5)
                            {
                                logger.WriteLog("没有license，请检查数据库");
                            }
                            MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "0"); ;
                        }
                       
                    }
                    catch (Exception e)
                    {
                        // Exceptions such as decrypted strings that are too short mark the licence
                        // invalid, and the loop then starts another pass at once.
                        logger.WriteLog(e + "无法通过key验证，程序无法执行,获取key程序报错" + t);
                        MySQL.UpdateLifeDays(Program.SQLname, name, "isvalidate", "1", "0");
                    }
                }
                // Reached only after mark became true, so the method always returns true.
                j = 0;
                return mark;

            }

            /// <summary>
            /// Reads the licensekey table repeatedly, with no delay, until it has a row, then
            /// stores the last header character of the decrypted key as CUnumber, using the same
            /// layout as CheckLicenceFromMySQL.
            /// </summary>
            private static void CUnumbers()
            {
                String name = "licensekey";
                bool marktime = false;
                while (!marktime)
                {
                    DataTable data = MySQL.ReadDataFromSQL(Program.SQLname, name);
                    if (data.Rows.Count != 0)
                    {
                        string start = data.Rows[0][1].ToString();
                        string bb = enc.DesDecrypt(start);
                        int n = bb.Length;
                        string SN = bb.Substring(13);
                        int day = Convert.ToInt32(bb.Substring(10, 3));
                        string validata = "20" + bb.Substring(4, 2) + "-" + bb.Substring(6, 2) + "-" + bb.Substring(8, 2);
                        string tt = bb.Substring(0, 4);
                        string tt1 = tt.Substring(tt.Length - 1, 1);
                        MySQL.UpdateLifeDays(SQLname, name, "CUnumber", "1", tt1);
                        marktime = true;
                    }
                }
            }
            #endregion

            #region 写入datarecord

            /// <summary>
            /// 删除本月各实时数据表中最后一天的错误状态数据
            /// </summary>
            public static void DelValidData()
            {
                string lastDay = "";
                string monthSuffix;
                DateTime time = DateTime.Now;
                time = time.ToLocalTime();
                // The first seven characters of yyyy_MM_dd give the "yyyy_MM" suffix that names
                // this month's tables.
                monthSuffix = time.ToString("yyyy_MM_dd").Substring(0, 7);
                          
                // The last day found in the main real-data table is used for all four tables,
                // including the ALM, BLM and SLM ones below.
                lastDay = MySQL.SQLDataExistDay(SQLname, SQLRealDataSheetName + monthSuffix).LastDay;//最后一天，删除最后一天的数据
                MySQL.DelWrongStatus(SQLname, SQLRealDataSheetName + monthSuffix, lastDay);

                MySQL.DelWrongStatus(SQLname, SQLRealData_ALMSheetName + monthSuffix, lastDay);
                MySQL.DelWrongStatus(SQLname, SQLRealData_BLMSheetName + monthSuffix, lastDay);
                MySQL.DelWrongStatus(SQLname, SQLRealData_SLMSheetName + monthSuffix, lastDay);
            }
            #endregion

            #region 向协议插件写入datarecord中数值

            /// <summary>
            /// 从datarecord中读取本日的所有内容(变频器)
            /// </summary>
            public static void WriteDatarecodToProtocolTorvovex()
            {
                // Posts each datarecord row for the date returned by GetDateForSendDatarecord.
                // Values come from columns 3 onward, minus the disabled KPI positions, and are
                // named from the enabled KPI entries in protocolpost.
                ArrayList postValues = new ArrayList();
                ArrayList kpiNames = new ArrayList();
                ArrayList postNames = new ArrayList();
                ArrayList unusedColumns = new ArrayList();
                int kpiCount = 0;
                int postRowCount = 0;
                string timestamp = "";
                string day;
                DateTime now = DateTime.Now;
                now = now.ToLocalTime();
                // The yyyy/MM/dd text with invariant culture puts the two-digit day at characters
                // 8–9.
                day = now.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture).Substring(8, 2);
                now = DateTime.Now;
                now = now.ToLocalTime();
                // The first two characters of "HH:ss:G" are the 24-hour hour, so sending happens
                // only from 04:00 onward.
                if (Convert.ToInt32(now.ToString("HH:ss:G").Substring(0, 2)) > 3)
                {
                    string sendDate = MySQL.GetDateForSendDatarecord(Program.SQLname, "datarecord");
                    // Currentday holds the day of the record being sent and is set to today
                    // afterwards; the length check guarantees characters 8–9 exist.
                    if (sendDate.Length >= 9)
                    {
                        Currentday = sendDate.Substring(8, 2);
                        Console.WriteLine(day + "," + Currentday);
                        try
                        {
                            DataTable postTable = MySQL.ReadDataFromSQL(Program.SQLname, "protocolpost");
                            postRowCount = postTable.Rows.Count;
                            string databasetablename = "datarecord";
                            DataTable ReadNewestData = MySQL.GetDatarecord(Program.SQLname, databasetablename, sendDate);

                            DataTable AnalyzeString = MySQL.ReadDataFromSQL(Program.SQLname, "protocoloptions");
                            DataTable inverterparameter = MySQL.ReadDataFromSQL(Program.SQLname, "inverterparameter");
                            // Row 0 of protocoloptions supplies the target for the timestamped
                            // post in column 4 and the URL used by RealDataPost in column 5.
                            string timename = AnalyzeString.Rows[0][4].ToString();
                            string url = AnalyzeString.Rows[0][5].ToString();
                            for (int i = 0; i < postRowCount; i++)
                            {
                                if (postTable.Rows[i][4].ToString() != null)
                                {
                                    if (postTable.Rows[i][4].ToString() == "KPI")
                                    {
                                        kpiCount++;
                                    }
                                }
                            }
                            // In protocolpost, KPI rows with column 5 equal to "1" contribute
                            // their column 3 name. Disabled rows record their row index n, which
                            // matches position n in postValues and so datarecord column n+3.
                            for (int n = 0; n < postTable.Rows.Count; n++)
                            {
                                if (postTable.Rows[n][4].ToString() == "KPI")
                                {
                                    if (postTable.Rows[n][5].ToString() == "1")
                                    {
                                        kpiNames.Add(postTable.Rows[n][3].ToString());
                                    }
                                    else
                                    {
                                        unusedColumns.Add(n);
                                    }

                                }
                            }

                            if (ReadNewestData.Rows.Count > 0)
                            {
                                for (int j = 0; j < ReadNewestData.Rows.Count; j++)
                                {
                                    // Column 61 of each record is replaced by inverterparameter
                                    // column 7 wherever columns 1 and 2 both match; when several
                                    // rows match, the last one wins.
                                    for (int k = 0; k < inverterparameter.Rows.Count; k++)
                                    {
                                        if (ReadNewestData.Rows[j][2].ToString() == inverterparameter.Rows[k][2].ToString())
                                        {
                                            if (ReadNewestData.Rows[j][1].ToString() == inverterparameter.Rows[k][1].ToString())
                                            {
                                                ReadNewestData.Rows[j][61] = inverterparameter.Rows[k][7].ToString();
                                            }
                                        }
                                    }
                                }
                                for (int p = 0; p < ReadNewestData.Rows.Count; p++)
                                {
                                    for (int m = 3; m < ReadNewestData.Columns.Count; m++)
                                    {
                                        postValues.Add(ReadNewestData.Rows[p][m].ToString());
                                    }

                                    int removedCount = 0;
                                    // unusedColumns was filled in row order, so it is ascending,
                                    // and subtracting removedCount maps each original position
                                    // onto the shrunken list. For [2,5], index 2 is removed, then
                                    // 5-1=4, which is original position 5.
                                    for (int j = 0; j < unusedColumns.Count; j++)
                                    {
                                        postValues.RemoveAt(Convert.ToInt16(unusedColumns[j]) - removedCount);//unusedColumns是反而没有使用的数据，需要扣除。
                                        removedCount++;


                                    }
                                    for (int j = 0; j < postValues.Count; j++)
                                    {
                                        // Each name is column 1, an underscore, column 3 and the
                                        // matching enabled KPI name, giving one name per remaining
                                        // value.
                                        postNames.Add(ReadNewestData.Rows[p][1].ToString() + "_" + ReadNewestData.Rows[p][3].ToString() + kpiNames[j]?.ToString());
                                    }

                                    // RealDataPost builds the payload from the names and values;
                                    // it is then wrapped with the record's column 3 time under
                                    // "timestamp", the payload under "plc", and posted to the
                                    // options target.
                                    string postJson = EventPublish.RealDataPost(url, postNames, postValues,
                                        ReadNewestData.Rows[p][1].ToString(), ReadNewestData.Rows[p][2].ToString());
                                    Dictionary<string, string> timestampData = new Dictionary<string, string>();
                                    timestampData.Add("timestamp", Convert.ToDateTime(ReadNewestData.Rows[p][3]).ToString("yyyy-MM-dd HH:mm:ss"));
                                    timestampData.Add("plc", postJson);
                                    logger.WriteLog(Convert.ToDateTime(ReadNewestData.Rows[p][3]).ToString("yyyy-MM-dd HH:mm:ss") + postJson);
                                    timestamp = DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                                    string postResult = EventPublish.Post(timename, timestampData);
                                    logger.WriteLog("写入datarecord," + url + "," + timename + "," + ReadNewestData.Rows[p][2].ToString() + "," + postResult + "," + Convert.ToDateTime(ReadNewestData.Rows[p][3]).ToString("yyyy-MM-dd HH:mm:ss"));
                                    // Clearing both lists after each row keeps every post limited
                                    // to one record.
                                    postValues.Clear();
                                    postNames.Clear();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged, and Currentday is still set to today afterwards.
                            logger.WriteLog("写入post-datarecord错误，" + ex.ToString());
                        }
                        Currentday = day;
                        Console.WriteLine(day + "," + Currentday);
                    }
                }
            }

            #endregion

            #region 向天津监控接口写入数据
            /// <summary>
            /// Serializes a Monitor record with fixed device code, name and scores using
            /// Newtonsoft.Json and sends it to a fixed endpoint. Any exception is caught and
            /// discarded, so a failed send leaves no log entry.
            /// </summary>
            public static void WriteDatatoProtocolTianJin()
            {
                try
                {
                    DataInterface.Monitor monitor = new DataInterface.Monitor
                    {
                        deviceCode = "SFAE001",
                        deviceName = "Test001",
                        health = 99,
                        useRate = 89,
                        quality = 98,
                        performance = 87
                    };
                    string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(monitor);

                    DataInterface.SendRequest("http://monitor.example:55/ver1/public/monitor", jsonData);
                }
                catch (Exception)
                {
                }

            }
            #endregion
        }
    }
}
