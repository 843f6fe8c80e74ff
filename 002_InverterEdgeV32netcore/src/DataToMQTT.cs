/*
 * Publishes inverter readings to an MQTT broker through MQTTnet on a fixed timer, not once per
 * reading. Datatoexchange blocks on SendData. On first use SendData creates one shared static
 * client, loads the broker address and credentials from the protocol settings table, connects
 * under a semaphore and hands the reading to publishmessage. publishmessage starts the send timer
 * once and caches the reading under a topic, device and inverter key, so a later reading for the
 * same key overwrites the earlier one. On each tick OnTimerElapsed drains the cache, builds a JSON
 * payload of id and value pairs with CoverttoJson and publishes it to the reading's own topic.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using static InverterEdgeV32netcore.InverterEdgeV32;
using MQTTnet;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Timer = System.Timers.Timer;

namespace InverterEdgeV32netcore
{
    internal partial  class DataInterface
    {
        //对MQTT发送数据的参数配置
        public class DataToMQTT :  IDataTransfer
        {
            /// <summary>
            /// The connection settings are static, so every instance shares them. SendData fills
            /// them from row index 1, columns 4 to 7, of the settings table when it creates the
            /// client.
            /// </summary>
            public static string ServerIP;         //mqtt服务器IP
            public static int ServerPort;          //服务器端口
            public static string ClientUsername;   //client 用户名
            public static string ClientPassword;   //Client用户密码
            public static string PublishTopic;   //发布主题
            public static string MessageSend;  //发送的message
            public static Dictionary<string, List<string>> topicsData = new Dictionary<string, List<string>>();  //装载订阅信息
            /// <summary>
            /// Holds the same 18 names, in the same order, as the list CoverttoJson pairs with
            /// values for the Realdata_ALM topic.
            /// </summary>
            public static string[] keys = new string[] { "DeviceName", //设备名称
        "InverterName",  //变频器名称
        "Date",   //日期
        "Time",   //时间
        "Status",  //变频器状态
        "FaultCode",  //变频器故障码
        "AlarmCode",  //变频器报警码
        "ControlWord",  //变频器控制字
        "StatusWord",  //变频器状态字
        "DCVoltage", //母线电压
        "SideFrequency",  //输出频率
        "CurrentActual", //电流
        "ActualPower",   //功率
        "IneedStatus",   //i变频器运行状态
        "LineVotageUV",//线电压UV
        "LineVotageUW",//线电压UW
        "ModulationDepth",//调制深度
        "VoltageSetpoint",//电压设定
            };//数据采集Keys
            /// <summary>
            /// Blocks the calling thread until SendData has connected the client if needed and
            /// cached the reading. It does not wait for the reading to be sent, which happens later
            /// on the timer.
            /// </summary>
            public void Datatoexchange(EventPublish.DataToProtocol data)
            {
                SendData(data).Wait();
               
            }
            /// <summary>
            /// One client serves the whole process. Null means none exists yet, or the last one was
            /// dropped after an error or after failed reconnects. SendData then builds a new client
            /// and attaches both event handlers again.
            /// </summary>
            public static IMqttClient mqttClient=null;

            /// <summary>
            /// A semaphore with a single slot guards creating and connecting the client. SendData
            /// and the reconnect loop both take it, so only one ConnectAsync runs at a time.
            /// SemaphoreSlim is used rather than lock because the guarded code awaits.
            /// </summary>
            private static readonly SemaphoreSlim mqttLock = new SemaphoreSlim(1, 1);

            /// <summary>
            /// Set while the disconnect handler is retrying, so a second disconnect event in that
            /// time returns at once instead of starting a parallel retry loop.
            /// </summary>
            private static volatile bool isReconnecting = false;
            private static volatile bool isConnecting = false;

            private static async Task DisconnectFromServer()
            {
                await mqttClient.DisconnectAsync();
            }
            /// <summary>
            /// Sends each string of the array as its own message to one topic, in array order, and
            /// awaits each publish before the next. Messages use QoS 1 with no retain flag. An
            /// empty array sends nothing.
            /// </summary>
            private static async Task PublishMessageAsync(IMqttClient client, string topic, string[] payloadArray)
            {
                foreach (string payload in payloadArray)
                {
                    var message = new MqttApplicationMessageBuilder()
                        .WithTopic(topic)
                        .WithPayload(payload)
                        .WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce)
                        .WithRetainFlag(false)
                        .Build();

                    await client.PublishAsync(message);
                }
            }
            
            /// <summary>
            /// Holds only the latest reading per topic, device and inverter key. A newer reading for
            /// the same key replaces the older one, so each timer interval sends at most one message
            /// per key.
            /// </summary>
            private static readonly ConcurrentDictionary<string, EventPublish.DataToProtocol> _messageCache = new();
            /// <summary>
            /// _timerLock and _timerInitialized make the send timer start only once. publishmessage
            /// checks the flag, takes the lock and checks it again, so two readings arriving
            /// together still create a single timer.
            /// </summary>
            private static readonly object _timerLock = new object();
            private static bool _timerInitialized = false;
            private static int _sendIntervalSeconds = 20;
            /// <summary>
            /// Runs in two locked phases. The first creates and wires the client only when none
            /// exists; the second connects it if needed and caches the reading. Any exception,
            /// including a failed connect, is logged, and the client is disposed and set to null so
            /// the next reading starts over with fresh settings.
            /// </summary>
            private async static Task SendData(EventPublish.DataToProtocol data)
            {
                try
                {
                    // A reading with a null topic is skipped without creating or connecting a
                    // client.
                    if (data.MQTTtopic != null)
                    {
                        await mqttLock.WaitAsync();
                        try
                        {
                            // Creation runs inside the lock, so readings that arrive together on
                            // first use create one client and attach the handlers once.
                            if (mqttClient == null)
                            {
                                var factory = new MqttClientFactory();
                                mqttClient = factory.CreateMqttClient();

                                // Settings come from the table named by SQLprotocolSet, where the
                                // MQTT row is row index 1. If the table has fewer than two rows,
                                // the static settings keep whatever values they already held.
                                DataTable table = MySQL.ReadDataFromSQL(Program.SQLname, DataInterface.SQLprotocolSet);

                                if (table.Rows.Count > 1)
                                {
                                    ServerIP = table.Rows[1][4].ToString();
                                    ServerPort = Convert.ToInt32(table.Rows[1][5]);
                                    ClientUsername = table.Rows[1][6].ToString();
                                    ClientPassword = table.Rows[1][7].ToString();
                                    // The topic of the reading that created the client.
                                    PublishTopic = data.MQTTtopic;
                                }

                                var options = new MqttClientOptionsBuilder()
                                    .WithTcpServer(ServerIP, ServerPort)
                                    .WithCredentials(ClientUsername, ClientPassword)
                                    .WithKeepAlivePeriod(TimeSpan.FromSeconds(30))
                                    .Build();

                                // 绑定连接事件，连接成功后订阅
                                mqttClient.ConnectedAsync += async e =>
                                {
                                    // Runs after every successful connect, reconnects included, so
                                    // the five subscriptions are repeated each time. The reading
                                    // captured when the client was created is cached only while no
                                    // send timer runs yet, so a reconnect does not bring it back over
                                    // newer readings.
                                    Program.logger.WriteLog("Connected to MQTT broker.");

                                    // Subscribes at QoS 0 (at most once) to the same five topic
                                    // names that CoverttoJson maps.
                                    await mqttClient.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("Realdata_ALM", MqttQualityOfServiceLevel.AtMostOnce).Build());
                                    await mqttClient.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("Realdata_BLM", MqttQualityOfServiceLevel.AtMostOnce).Build());
                                    await mqttClient.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("Realdata_SLM", MqttQualityOfServiceLevel.AtMostOnce).Build());
                                    await mqttClient.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("Realdata_MM", MqttQualityOfServiceLevel.AtMostOnce).Build());
                                    await mqttClient.SubscribeAsync(new MqttClientSubscribeOptionsBuilder().WithTopicFilter("DataRecord", MqttQualityOfServiceLevel.AtMostOnce).Build());
                                    if (!_timerInitialized) publishmessage(data);
                                    return;
                                };

                                // 绑定断开事件做重连
                                mqttClient.DisconnectedAsync += async e =>
                                {
                                    Program.logger.WriteLog("Disconnected from MQTT broker, reason: " + e.Reason);

                                    if (isReconnecting) return;
                                    isReconnecting = true;

                                    bool reconnectSuccess = false;

                                    // Makes five tries, each after a 2 second wait, so giving up
                                    // takes at least 10 seconds. A failed ConnectAsync throws, and
                                    // the loop moves on to the next try.
                                    for (int i = 1; i <= 5; i++)
                                    {
                                        try
                                        {
                                            Program.logger.WriteLog($"Reconnect attempt {i}...");
                                            await Task.Delay(2000);

                                            var reconnectOptions = new MqttClientOptionsBuilder()
                                                .WithTcpServer(ServerIP, ServerPort)
                                                .WithCredentials(ClientUsername, ClientPassword)
                                                .WithKeepAlivePeriod(TimeSpan.FromSeconds(30))
                                                .Build();

                                            // A successful connect fires the connected handler
                                            // again. SendData connects under the same lock, and a
                                            // client it has connected meanwhile is kept as it is.
                                            await mqttLock.WaitAsync();
                                            try
                                            {
                                                // If SendData has already reconnected the client
                                                // meanwhile, the connect is skipped. That case still
                                                // counts as a successful reconnect and ends the
                                                // loop.
                                                if (!mqttClient.IsConnected)
                                                    await mqttClient.ConnectAsync(reconnectOptions);
                                            }
                                            finally
                                            {
                                                mqttLock.Release();
                                            }

                                            Program.logger.WriteLog("Reconnected successfully.");
                                            reconnectSuccess = true;
                                            break; // 只在成功时退出
                                        }
                                        catch (Exception ex)
                                        {
                                            Program.logger.WriteLog("Reconnect failed: " + ex.Message);
                                        }
                                    }

                                    // The flag is cleared before the client may be dropped, so a
                                    // disconnect of a later client can start its own retry loop.
                                    isReconnecting = false;

                                    // 只有在重连失败后才重置
                                    if (!reconnectSuccess)
                                    {
                                        mqttClient = null;
                                    }
                                    return;
                                };
                            }
                        }
                        finally
                        {
                            mqttLock.Release();
                        }

                        // 加锁版本
                        await mqttLock.WaitAsync();
                        try
                        {
                            // The disconnect handler may null the client between the two locked
                            // phases. In that case the reading is dropped.
                            if (mqttClient == null) return;

                            // A new client, or one left disconnected, is connected here. On a new
                            // client's first connect the connected handler has already cached this
                            // same reading, so the publishmessage call after it only writes the
                            // same object into that cache entry again.
                            if (!mqttClient.IsConnected)
                            {
                                Program.logger.WriteLog("MQTT not connected, connecting...");
                                var options = new MqttClientOptionsBuilder()
                                    .WithTcpServer(ServerIP, ServerPort)
                                    .WithCredentials(ClientUsername, ClientPassword)
                                    .WithKeepAlivePeriod(TimeSpan.FromSeconds(30))
                                    .Build();

                                // ConnectAsync runs the connected handler, which subscribes again.
                                // A failure throws to the outer catch, which disposes and drops
                                // this client.
                                await mqttClient.ConnectAsync(options);

                                publishmessage(data);
                                return;
                            }
                            else
                            {
                                publishmessage(data);
                                return;
                            }
                        }
                        finally
                        {
                            mqttLock.Release();
                        }


                       
                    }
                }
                catch (Exception e)
                {
                    Program.logger.WriteLog("MQTT error: " + e.Message);
                    mqttClient?.Dispose();
                    mqttClient = null;
                }
            }
            // 接收到 MQTT 消息的回调
            private void MqttClient_ApplicationMessageReceived(object sender, MqttApplicationMessageReceivedEventArgs e)
            {
            }
            private void MqttClient_Connected(object sender, EventArgs e)
            {
            }

            private void MqttClient_Disconnected(object sender, EventArgs e)
            {
            }
            /// <summary>
            /// Publishes nothing itself. It makes sure the send timer runs and caches the reading
            /// for the next tick. The interval comes from the first reading that gets here and then
            /// stays fixed; later readings' DuringTime is never read.
            /// </summary>
            private static void publishmessage(EventPublish.DataToProtocol MessagetoServer)
            {
               

                if (!_timerInitialized)
                {
                    lock (_timerLock)
                    {
                        if (!_timerInitialized)
                        {
                            {
                                // 初始化定时器
                                int interval = MessagetoServer.DuringTime * 1000;
                                // DuringTime is in seconds, so 20 gives 20000 ms. An interval of 0
                                // is not accepted by Timer, so it becomes 1 ms and the timer fires
                                // almost without pause.
                                if (interval == 0)
                                    interval = 1;

                                _sendTimer = new Timer(interval);
                                _sendTimer.Elapsed += OnTimerElapsed;
                                // AutoReset keeps the timer firing every interval, and nothing in
                                // this class stops it.
                                _sendTimer.AutoReset = true;
                                _sendTimer.Start();

                                // The flag is set only after Start and inside the lock. A caller
                                // that passes the outer unlocked check too early is stopped by the
                                // second check inside the lock.
                                _timerInitialized = true;
                            }                        
                        }
                    }
                }
                // At least two values are needed because the first two form the cache key with
                // the topic, for example "Realdata_MM", "CR3" and "1" give "Realdata_MM_CR3_1", so
                // readings of different topics for the same pair do not replace each other.
                if (MessagetoServer == null || MessagetoServer.Datatopost == null || MessagetoServer.Datatopost.Length < 2)
                {
                    // 无效数据，直接返回
                    return;
                }
                 // 构造唯一key，例如：CR3_1机组的MM数据

                string key = MessagetoServer.MQTTtopic + "_" + MessagetoServer.Datatopost[0] + "_" + MessagetoServer.Datatopost[1];
                

                // 替换或新增缓存中的数据
                _messageCache[key] = MessagetoServer;
            }
            /// <summary>
            /// Takes each reading out of the cache, so each cached reading is sent at most once.
            /// Readings arriving later wait for the next tick.
            /// </summary>
            private static void OnTimerElapsed(object sender, ElapsedEventArgs e)
            {

                // Entries are removed one at a time with TryRemove while the dictionary is being
                // enumerated, which ConcurrentDictionary allows. A reading cached during this loop
                // may be taken now or on the next tick.
                var dataList = new ConcurrentDictionary<string, EventPublish.DataToProtocol>();

                foreach (var kvp in _messageCache)
                {
                    if (_messageCache.TryRemove(kvp.Key, out var value)) dataList.TryAdd(kvp.Key, value);
                }

                foreach (var (key, MessagetoServer) in dataList)
                {
                    // DataRecord readings leave the cache like the others but are never published
                    // from here, so each tick drops them.
                    if (MessagetoServer.MQTTtopic != "DataRecord")
                    {
                        // The payload is built when the timer fires, so its timestamp is the tick
                        // time, not the time the reading arrived.
                        string jsonPayload = CoverttoJson(MessagetoServer);

                        // Each payload goes to the reading's own topic, the one that also
                        // chooses its key list in CoverttoJson.
                        var message = new MqttApplicationMessage
                        {
                            Topic = MessagetoServer.MQTTtopic,
                            Payload = new System.Buffers.ReadOnlySequence<byte>(Encoding.UTF8.GetBytes(jsonPayload)),
                            QualityOfServiceLevel = MqttQualityOfServiceLevel.AtLeastOnce,
                            Retain = false
                        };
                        
                        // When the client has been dropped, this interval's readings are
                        // discarded, because they are already taken out of the cache.
                        if (mqttClient != null)
                        {
                             // The tick does not wait for the broker; publishes for all entries
                             // start back to back. A failed publish puts its reading back unless a
                             // newer one for its key has come in.
                             Task.Run(() => mqttClient.PublishAsync(message)).ContinueWith(t =>
                             {
                                 Program.logger.WriteLog("MQTT error: " + t.Exception.GetBaseException().Message);
                                 _messageCache.TryAdd(key, MessagetoServer);
                             }, TaskContinuationOptions.OnlyOnFaulted);

                            
                        }
                       

                    }
                  }

               }
            /// <summary>
            /// 将数据转换为JSON
            /// </summary>
            /// <param name="MessagetoServer"></param>
            private static string CoverttoJson(EventPublish.DataToProtocol MessagetoServer)
            {
                
               
                //发送 变频器运行数据的数据结构
                string[] Datakeys = new string[]{"DeviceName",  //设备名称
                    "InverterName",  //变频器名称
                    "Date",   //日期
                    "Time",   //时间
                     "Status",  //变频器状态
                     "FaultCode",  //变频器故障码
                     "AlarmCode",  //变频器报警码
                     "ControlWord",  //变频器控制字
                     "StatusWord",  //变频器状态字
                     "DCVoltage", //母线电压
                     "SpeedSetpoint",  //速度设定
                     "SpeedActual", //速度实际
                     "CurrentActual", //电流
                     "TorqueSetpoint",  //转矩设定
                     "TorqueActual",  //转矩实际
                     "AirIntakeTemp", //进风口温度
                     "MotorTemp",  //电机温度
                     "InverterTemp",   //变频器IGBT温度
                     "ActualPower",   //功率
                     "FieldCurrent",   //励磁电流
                     "TorqueCurrent",    //转矩电流
                     "SystemRunTime", //运行时间
                     "InverterRadiatorTemp", //变频器散热器温度
                     "InverterLoadRate", //变频器负载率
                     "MotorLoadRate",  //电机负载率
                     "PulseFrequency", //脉冲频率
                     "MotorPower",  //电机功率
                     "FeedbackPower" //回馈功率
                };


                //变频器监控工况的数据结构
                string[] ALM_Datakeys = new string[] { "DeviceName", //设备名称
                    "InverterName",  //变频器名称
                    "Date",   //日期
                    "Time",   //时间
                    "Status",  //变频器状态
                    "FaultCode",  //变频器故障码
                     "AlarmCode",  //变频器报警码
                     "ControlWord",  //变频器控制字
                     "StatusWord",  //变频器状态字
                   "DCVoltage", //母线电压
                     "SideFrequency",  //输出频率
                "CurrentActual", //电流
                     "ActualPower",   //交流电机功率
                     "IneedStatus",   //i变频器运行状态
                    "LineVotageUV",//线电压UV
                    "LineVotageUW",//线电压UW
                    "ModulationDepth",//调制深度
                    "VoltageSetpoint",//电压设定
                };



                //变频器监控工况的数据结构
                string[] SLM_Datakeys = new string[] { "DeviceName", //设备名称
                    "InverterName",  //变频器名称
                    "Date",   //日期
                    "Time",   //时间
                    "Status",  //变频器状态
                    "FaultCode",  //变频器故障码
                     "AlarmCode",  //变频器报警码
                     "ControlWord",  //变频器控制字
                     "StatusWord",  //变频器状态字
                   "DCVoltage", //母线电压
                     "SideFrequency",  //输出频率
                "CurrentActual", //电流
                   "ActualPower",   //交流电机功率
                     "IneedStatus",   //i变频器运行状态
                    "LineVotageUV",//线电压UV
                    "LineVotageUW",//线电压UW
                };//采集数据的Keys

                //变频器监控工况的数据结构
                string[] BLM_Datakeys = new string[]{"DeviceName", //设备名称
                    "InverterName",  //变频器名称
                    "Date",   //日期
                    "Time",   //时间
                    "Status",  //变频器状态
                    "FaultCode",  //变频器故障码
                     "AlarmCode",  //变频器报警码
                     "ControlWord",  //变频器控制字
                     "StatusWord",  //变频器状态字
                    "DCVoltage", //母线电压
                };//采集数据的Keys


                // Like every key list here, this one pairs with Datatopost by position only, so
                // the order of values must follow the order of these names.
                string[] record_Datakeys = new string[]{
                    "DeviceName", //设备名称
                    "InverterName", //变频器名称
                    "Date", //日期
                    "Time", //时间
                    "ForwardMaxSpeed", //前进最大速度
                    "ForwardMinSpeed", //前进最小速度
                    "ForwardAveSpeed", //前进平均速度
                    "ReverseMaxSpeed", //反转最大速度
                    "ReverseMinSpeed", //反转最小速度
                    "ReverseAveSpeed", //反转平均速度
                    "ForwardSpeedLimit", //前进速度限值
                    "ReverseSpeedLimit", //反转速度限值
                    "MaxCurrent", //最大电流
                    "MinCurrent", //最小电流
                    "AveCurrent", //平均电流
                    "CurrentLimit", //电流限值
                    "MaxMotorTorque", //最大电机转矩
                    "MinMotorTorque", //最小电机转矩
                    "AveMotroTorque", //平均电机转矩
                    "MaxBrakeTorque", //最大制动转矩
                    "MinBrakeTorque", //最小制动转矩
                    "AveBrakeTorque", //平均制动转矩
                    "ForwardTorqueLimit", //前进转矩限值
                    "ReverseTorqueLimit", //反转转矩限值
                    "MaxMotorPower", //最大电机功率
                    "MinMotorPower", //最小电机功率
                    "AveMotorPower", //平均电机功率
                    "MaxBrakePower", //最大制动功率
                    "MinBrakePower", //最小制动功率
                    "AveBrakePower", //平均制动功率
                    "MotorPowerLimit", //电机功率限值
                    "BrakePowerLimit", //制动功率限值
                    "MaxDCVoltage", //最大直流母线电压
                    "MinDCVoltage", //最小直流母线电压
                    "AveDCVoltage", //平均直流母线电压
                    "DCVoltageUpperLimit", //直流母线电压上限
                    "DCVoltageLowerLimit", //直流母线电压下限
       
                    "MaxMotorTemp", //最大电机温度
                    "MinMotorTemp", //最小电机温度
                    "AveMotorTemp", //平均电机温度
                    "MotorTempAlarm", //电机温度报警
                    "MotorTempFault", //电机温度故障
                    "MaxInverterTemp", //最大逆变器温度
                    "MinInverterTemp", //最小逆变器温度
                    "AveInverterTemp", //平均逆变器温度
        
                    "InverterTempAlarm", //逆变器温度报警
                    "InverterTempFault", //逆变器温度故障
                    "MaxInverterLoadRate", //逆变器负载率最大值
                    "MinInverterLoadRate", //逆变器负载率最小值
                    "AveInverterLoadRate", //逆变器负载率平均
                    "InverterLoadRateUpperLimit", //逆变器负载率上限值
                    "InverterLoadRateLower", //逆变器负载率下限值
                    "MaxMotorLoadRate", //电机负载率最大值
                    "MinMotorLoadRate", //电机负载率最小值
                    "AveMotorLoadRate", //电机负载率平均
                    "MotorLoadRateUpperLimit", //电机负载率上限值
                    "MotorLoadRateLowerLimit", //电机负载率下限值
                    "InverterHealthEvaluation", //变频器健康评估值
                    "InverterUtilization", //变频器利用率
                    "InverterOperationQuality", //变频器运行质量
                    "InverterOperaƟonPerformance", //变频器运行性能
                    "InverterRunTimeOneDay", //变频器1天运行时长
                    "RemaingMaintenanceTimeOfFans", //风扇剩余维护时间
                    "RemaingMaintenanceTimeOfMotor", //电机剩余维护时间
                    "RemaingMaintenanceTimeOfDCCapacitor", //直流电容剩余维护时间
                    "PowerConsumption", //逆变器当日电量消耗
                    "MaxInverterEnviromentTemp", //逆变器环境温度最大值
                    "MinInverterEnviromentTemp", //逆变器环境温度最小值
                    "AveInverterEnviromentTemp", //逆变器环境温度平均值
                    "InverterEnviromentTempUpperLimit", //逆变器环境温度上限值
                    "InverterEnviromentTempLowerLimit", //逆变器环境温度下限值
                    "TotalPowerConsumption", //累计耗电量
                    "TotalPowerFeedback", //累计回馈电量
                    "TotalPowerSaving", //累计节能电量
                    "TotalPowerSavingPotential", //累计节能潜力
                    "TotalCO2Emissions", //累计碳排放量
                    "TotalCO2SavingCO2", //累计碳节约量
                    "TotalCO2SavingPotential", //累计碳节约潜力
                    "MotorPowerIntraday", //当日电量消耗
                    "FeedbackPowerIntraday", //当日电量回馈
                    "SavingPowerIntraday", //当日节能电量
                    "SavingPotentialIntraday", //当日节能潜力
                    "CO2Intraday", //当日碳排放量
                    "SavingCO2Intraday", //当日碳节约量
                    "SavingPotenƟalIntraday", //当日碳节约潜力
                    "CurrentOverloadTimes", //电流过载次数
                    "TempOverloadTimes", //温度过载次数
                };




                // 获取当前时间戳（毫秒）
                long timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();

                //获取byte数据值
                ArrayList plctag_value = new ArrayList();

                // 构造数据（建议统一格式）
                for (int i = 0; i < MessagetoServer.Datatopost.Count(); i++)
                {
                   
                    // Copies every value, in order, into an untyped list. Each value keeps its
                    // original object and is serialized according to its runtime type.
                    plctag_value.Add(MessagetoServer.Datatopost[i]);
                }

                // Only timestamp is set here: milliseconds since the Unix epoch at conversion
                // time. values starts empty, and stays empty for a topic that matches none of the
                // five branches.
                var mqttdata = new RootData
                {
                    timestamp = timestamp,
                   

                };

                // Values pair with keys by index and stop at the shorter of the two lists;
                // Realdata_MM has 28 keys. The five topic checks are separate ifs, but at most one
                // can match.
                if (MessagetoServer.MQTTtopic == "Realdata_MM")
                {
                    for (int i = 0; i < Datakeys.Length && i < plctag_value.Count; i++)
                    {
                        mqttdata.values.Add(new DataPoint
                        {
                            id = Datakeys[i],
                            v = plctag_value[i]
                        });
                    }
                }
                // Uses 18 keys, the same as the static keys field.
                if (MessagetoServer.MQTTtopic == "Realdata_ALM")
                {
                    for (int i = 0; i < ALM_Datakeys.Length && i < plctag_value.Count; i++)
                    {
                        mqttdata.values.Add(new DataPoint
                        {
                            id = ALM_Datakeys[i],
                            v = plctag_value[i]
                        });
                    }
                }
                // Uses the first 16 ALM names, without ModulationDepth and VoltageSetpoint.
                if (MessagetoServer.MQTTtopic == "Realdata_SLM")
                {
                    for (int i = 0; i < SLM_Datakeys.Length && i < plctag_value.Count; i++)
                    {
                        mqttdata.values.Add(new DataPoint
                        {
                            id = SLM_Datakeys[i],
                            v = plctag_value[i]
                        });
                    }
                }
                // This list has 10 keys. A reading with 12 values yields 10 points and drops the
                // last two; a reading with 8 values yields 8 points and has no StatusWord or
                // DCVoltage.
                if (MessagetoServer.MQTTtopic == "Realdata_BLM")
                {
                    for (int i = 0; i < BLM_Datakeys.Length && i < plctag_value.Count; i++)
                    {
                        mqttdata.values.Add(new DataPoint
                        {
                            id = BLM_Datakeys[i],
                            v = plctag_value[i]
                        });
                    }
                }

                //DataRecord 记录数
                if (MessagetoServer.MQTTtopic == "DataRecord")
                {
                    for (int i = 0; i < record_Datakeys.Length && i < plctag_value.Count; i++)
                    {
                        mqttdata.values.Add(new DataPoint
                        {
                            id = record_Datakeys[i],
                            v = plctag_value[i]
                        });
                    }
                }
                


                // 转换为 JSON
                string jsonPayload = JsonConvert.SerializeObject(mqttdata, Formatting.Indented);

                // Formatting.Indented adds line breaks and indentation, so each payload is larger
                // than compact JSON would be.
                return jsonPayload;
            }
            /// <summary>
            /// Created once by publishmessage. It is static, so one timer serves every instance and
            /// every topic.
            /// </summary>
            private static Timer _sendTimer;

            /// <summary>
            /// Holds one reading value: id is the key name and v the value. CoverttoJson sets
            /// neither q nor t, so under Newtonsoft's default settings each point serializes with q
            /// as null and t as 0.
            /// </summary>
            public class DataPoint
            {
                public string id { get; set; }
                public object v { get; set; }
                public string q { get; set; }
                public long t { get; set; }
            }

            /// <summary>
            /// The payload root holds one timestamp for the whole message and the list of points.
            /// The list is initialized here so CoverttoJson can add to it without a null check.
            /// </summary>
            public class RootData
            {
                public long timestamp { get; set; }
                public List<DataPoint> values { get; set; } = new List<DataPoint>();
            }
        }
       }
}
