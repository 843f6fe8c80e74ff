/*
 * Runs a trial-period counter on each tick of a timer. Each tick reads the stored count from the
 * "trylicense" table and either increments it and writes it back with status "1", or, once the
 * count passes 30, writes status "0" and restarts under another executable. Any exception is
 * logged and swallowed, so the timer keeps firing.
 */
using MQTTnet;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Runtime.Serialization.Json;
using System.Timers;
using Console = System.Console;
using Newtonsoft.Json.Linq;
using InverterEdgeV32netcore;
using System.Diagnostics;
using static InverterEdgeV32netcore.MethodLibrary;
using System.Resources;

namespace InverterEdgeV32netcore
{
    public partial class InverterEdgeV32
    {
        public partial class Program
        {
            public partial class ThreadStruct
            {
                public void AuxTry(object sender, System.Timers.ElapsedEventArgs e)
                {

                    logger.WriteLog("进入试用");

                    MyTimer timer = (MyTimer)sender;
                    // The timer's Tag must hold a ThreadAuxSet, or this cast throws and the tick
                    // ends in the catch.
                    ThreadAuxSet data = (ThreadAuxSet)timer.Tag;
                    EventPublish.DataToProtocolStruct tryTable = new EventPublish.DataToProtocolStruct();

                    tryTable.SQLname = SQLname;
                   
                    tryTable.Update = true;
                    tryTable.SQLTableName = "trylicense";
                    tryTable.DatatoMySQL = new ArrayList();

                    int mynum = 0;
                    try//如果是平台的锁，那么就需要结束全部线程
                    {
                        // The count is the third column of the first row. An empty table or a
                        // value outside the Int16 range throws here, and nothing is written for
                        // that tick.
                        mynum = Convert.ToInt16(MySQL.ReadDataFromSQL(SQLname, "trylicense").Rows[0][2]);
                        logger.WriteLog("读到的试用时长" + mynum.ToString());
                       
                        // Worked example: a stored 30 is not above the limit and becomes 31; the
                        // next tick reads 31 and takes this branch.
                        if (mynum > 30)
                        {
                            tryTable.DatatoMySQL.Add("0");
                            tryTable.DatatoMySQL.Add(mynum);
                            MySQL.UpdateTryDataToMysql(SQLname, "trylicense", tryTable.DatatoMySQL);
                            trylicense = false;
                            logger.WriteLog("试用期结束，请购买正式版本");

                            Process p = new Process();
                            p.StartInfo.FileName =System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe";
                            p.StartInfo.Arguments = "";
                            p.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                            p.Start();

                            // Killing the current process means the log line below and any later
                            // ticks never run.
                            Process.GetCurrentProcess().Kill();

                        }
                        else
                        {



                            mynum++;





                            // In this branch the count is written as a string, while the expired
                            // branch adds the int itself.
                            tryTable.DatatoMySQL.Add("1");
                            tryTable.DatatoMySQL.Add(mynum.ToString());
                            MySQL.UpdateTryDataToMysql(SQLname, "trylicense", tryTable.DatatoMySQL);


                        }
                        logger.WriteLog("试用时长" + mynum.ToString());
                    }
                    catch (Exception ex)
                    {
                        logger.WriteLog("试用线程出错。" + ex?.ToString());

                    }



                }


            }
        }
    }
}
