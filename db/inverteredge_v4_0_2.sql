DROP DATABASE IF EXISTS inverteredge_v4_0_2; CREATE DATABASE inverteredge_v4_0_2 CHARACTER SET utf8mb4; USE inverteredge_v4_0_2;

-- Schema of the collector database. Facts the code fixes (see 002 MySQL.cs):
-- * Key `Id` auto-increment, first column (exception: inverterconfigfilter, read by index from select *).
-- * Inserts are positional over all non-key columns: WriteInverterDataToMysql / BatchSQL list every
--   column except the key (realdata* use the fixed name lists of MySQL.cs), so a table has exactly
--   the columns its callers fill, in that order. UpdateInverterDataToMysql keys on the first two.
-- * 日期 is text yyyy/MM/dd, 时间 text "HH:mm:ss N ms"; values are text except datarecord.data1..83.
-- * Monthly tables <base>yyyy_MM and the temp111 tables are copies (CREATE TABLE ... LIKE) of these
--   base tables; CreatNewTableOneYear makes the monthly ones, the temp111 ones ship here too.

-- realdata: written by the MM/G120/S120/DCM reading loops (InverterEdgeV32.7.cs) into realdatayyyy_MM
-- and realdatatemp111 (Communicate.DelSQL) with the fixed list MySQL.cs "realdata"; read by 001 ChartData.
CREATE TABLE realdata (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  状态 VARCHAR(255), 故障代码 VARCHAR(255), 报警代码 VARCHAR(255), 控制字 VARCHAR(255), 状态字 VARCHAR(255),
  直流母线电压 VARCHAR(255), 速度给定值 VARCHAR(255), 速度实际值 VARCHAR(255), 实际电流 VARCHAR(255),
  转矩给定 VARCHAR(255), 转矩实际值 VARCHAR(255), 变频器进风口温度 VARCHAR(255), 电机温度 VARCHAR(255),
  变频器温度 VARCHAR(255), 实际功率 VARCHAR(255), 实际励磁电流 VARCHAR(255), 实际转矩电流 VARCHAR(255),
  实际运行时间 VARCHAR(255), 变频器散热器温度 VARCHAR(255), 变频器负荷率 VARCHAR(255), 电机负荷率 VARCHAR(255),
  脉冲频率 VARCHAR(255), 电动能量消耗 VARCHAR(255), 回馈能量消耗 VARCHAR(255)
);

-- realdata_cu: written by the CU reading loop (InverterEdgeV32.7.cs, fixed list MySQL.cs "realdata_cu").
CREATE TABLE realdata_cu (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  状态 VARCHAR(255), 故障代码 VARCHAR(255), 报警代码 VARCHAR(255), 控制单元负荷率 VARCHAR(255)
);

-- realdata_alm: written by the ALM loop (InverterEdgeV32.7.cs, fixed list MySQL.cs "realdata_alm"); read by 001.
CREATE TABLE realdata_alm (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  状态 VARCHAR(255), 故障代码 VARCHAR(255), 报警代码 VARCHAR(255), 控制字 VARCHAR(255), 状态字 VARCHAR(255),
  直流母线电压 VARCHAR(255), 网侧频率 VARCHAR(255), 实际电流 VARCHAR(255), 实际功率 VARCHAR(255),
  整流状态字 VARCHAR(255), 线电压UV VARCHAR(255), 线电压VW VARCHAR(255), 调制深度 VARCHAR(255), 电压给定 VARCHAR(255)
);

-- realdata_slm: written by the SLM loop (InverterEdgeV32.7.cs, fixed list MySQL.cs "realdata_slm"); read by 001.
CREATE TABLE realdata_slm (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  状态 VARCHAR(255), 故障代码 VARCHAR(255), 报警代码 VARCHAR(255), 控制字 VARCHAR(255), 状态字 VARCHAR(255),
  直流母线电压 VARCHAR(255), 网侧频率 VARCHAR(255), 实际电流 VARCHAR(255), 实际功率 VARCHAR(255),
  整流状态字 VARCHAR(255), 线电压UV VARCHAR(255), 线电压VW VARCHAR(255)
);

-- realdata_blm: written by the BLM loop (InverterEdgeV32.7.cs, fixed list MySQL.cs "realdata_blm"); read by 001.
CREATE TABLE realdata_blm (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  状态 VARCHAR(255), 故障代码 VARCHAR(255), 报警代码 VARCHAR(255), 控制字 VARCHAR(255), 状态字 VARCHAR(255),
  直流母线电压 VARCHAR(255)
);

-- Latest rows (about 3000) of each family: written by Communicate.DelSQL, read by 001 (readRealTimeData etc.).
CREATE TABLE realdatatemp111 LIKE realdata;
CREATE TABLE realdata_cutemp111 LIKE realdata_cu;
CREATE TABLE realdata_almtemp111 LIKE realdata_alm;
CREATE TABLE realdata_slmtemp111 LIKE realdata_slm;
CREATE TABLE realdata_blmtemp111 LIKE realdata_blm;

-- eventrecord: written by EventToSQL (InverterEdgeV32.cs, 12 values in the V41 layout) and the offline
-- event (InverterEdgeV32.7.cs, arrwarn) into eventrecordyyyy_MM and eventrecordtemp111; read by
-- GetAlarmFromEventRecord (filters 事件ID, 设备名称, 变频器名称; takes Rows[0][8] = 事件信息, the alarm count).
CREATE TABLE eventrecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  事件类型 VARCHAR(255), 事件类型EN VARCHAR(255), 事件ID VARCHAR(255), 事件信息 VARCHAR(255),
  事件等级 VARCHAR(255), 备注 VARCHAR(255), 事件描述 TEXT, 事件描述EN TEXT
);
CREATE TABLE eventrecordtemp111 LIKE eventrecord;

-- faultrecord: written by FaultAlarmRecord (InverterEdgeV32.2.cs, 12 values: names, date, time, code,
-- value, up time, down time, two raw values, duration, "-") and faultrecordtemp111 (DelSQL);
-- read by 001 ChartData (Id,设备名称,变频器名称,机械类型,日期,时间,data1,data2,data3,data4,data7).
-- 机械类型 is the 12th positional column (the constant "-"): the insert names every non-key column,
-- so a 13th column would make every insert fail.
CREATE TABLE faultrecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  data1 VARCHAR(255), data2 VARCHAR(255), data3 VARCHAR(255), data4 VARCHAR(255),
  data5 VARCHAR(255), data6 VARCHAR(255), data7 VARCHAR(255), 机械类型 VARCHAR(255) DEFAULT '-'
);
CREATE TABLE faultrecordtemp111 LIKE faultrecord;

-- inforecord: last fault/alarm summary per drive. Inserted (13 values) and updated by FaultAlarmRecord
-- (InverterEdgeV32.2.cs), which reads ItemArray[4..13] of select *.
CREATE TABLE inforecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 时间 VARCHAR(255),
  故障代码 VARCHAR(255), 故障时间 VARCHAR(255), 故障编号 VARCHAR(255),
  报警代码 VARCHAR(255), 报警时间 VARCHAR(255), 报警编号 VARCHAR(255),
  故障计数 VARCHAR(255), 报警计数 VARCHAR(255), 备用1 VARCHAR(255), 备用2 VARCHAR(255)
);

-- inverterparameter: fixed parameters, inserted/updated by FixParameters (Program.3.cs, 3 + 24 values);
-- read by Program.6.cs (Rows[k][1], [2], [7] = data4) and 001 CUData (data4).
CREATE TABLE inverterparameter (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255),
  data1 VARCHAR(255), data2 VARCHAR(255), data3 VARCHAR(255), data4 VARCHAR(255), data5 VARCHAR(255),
  data6 VARCHAR(255), data7 VARCHAR(255), data8 VARCHAR(255), data9 VARCHAR(255), data10 VARCHAR(255),
  data11 VARCHAR(255), data12 VARCHAR(255), data13 VARCHAR(255), data14 VARCHAR(255), data15 VARCHAR(255),
  data16 VARCHAR(255), data17 VARCHAR(255), data18 VARCHAR(255), data19 VARCHAR(255), data20 VARCHAR(255),
  data21 VARCHAR(255), data22 VARCHAR(255), data23 VARCHAR(255), data24 VARCHAR(255)
);

-- assetrecord: inserted/updated by AessettoMySQL (Program.4.cs, 19 values = arrayCe[0..18]); read by
-- select * there (Rows[m][1], [2], [14] = SN), by CleanAesset (Rows[i][12] = 功率单元类型) and
-- GetAssetRecords (Id, 设备名称, 设备类型, 变频器名称, IP地址); DelSQLFiledvalue filters 功率单元类型.
CREATE TABLE assetrecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), IP地址 VARCHAR(255), 端口 VARCHAR(255),
  整流单元名称 VARCHAR(255), 设备类型 VARCHAR(255), 控制单元型号 VARCHAR(255), 固件版本 VARCHAR(255),
  生产编号 VARCHAR(255), 系统信息 VARCHAR(255), 功率单元类型 VARCHAR(255), 物料编码 VARCHAR(255),
  序列号 VARCHAR(255), 电机类型 VARCHAR(255), 电机额定电压电流 VARCHAR(255), 电机额定功率转速 VARCHAR(255),
  编码器类型 VARCHAR(255), 服务请求 VARCHAR(255)
);

-- currentrecord: trace 2.0 recording, BatchSQL by RecordCurrentTraceData (Program.2.cs, 4 + 4 values).
CREATE TABLE currentrecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  data1 VARCHAR(255), data2 VARCHAR(255), data3 VARCHAR(255), data4 VARCHAR(255)
);

-- inverterfaultrecord / infeedfaultrecord: fault traces, 4 + 8 values (Program.cs, via EventPublish and
-- BatchSQL) into <base>yyyy_MM; read by 001 ChartData readTraceData* (select *, titles and KPI column names).
CREATE TABLE inverterfaultrecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  速度给定r62 VARCHAR(255), 速度实际值r63 VARCHAR(255), 直流母线电压r70 VARCHAR(255), 转矩给定r79 VARCHAR(255),
  实际电流r68 VARCHAR(255), 当前故障r2131 VARCHAR(255), 励磁电流给定r75 VARCHAR(255), 转矩电流给定r77 VARCHAR(255)
);
CREATE TABLE infeedfaultrecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  进线频率r66 VARCHAR(255), 实际功率r82 VARCHAR(255), 实际无功电流r76 VARCHAR(255), 直流母线电压r70 VARCHAR(255),
  实际电流r68 VARCHAR(255), 输入电压r72 VARCHAR(255), U1_U2电压r3661 VARCHAR(255), U2_U3电压r3662 VARCHAR(255)
);

-- userdefined: user-defined recording, ThreadDefined (Program.ThreadStruct.cs, 4 + 12 numeric + 8 bool
-- = 20 values) into userdefinedyyyy_MM; read by 001 ChartData (data1..data16 by AIDI bits).
CREATE TABLE userdefined (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  data1 VARCHAR(255), data2 VARCHAR(255), data3 VARCHAR(255), data4 VARCHAR(255),
  data5 VARCHAR(255), data6 VARCHAR(255), data7 VARCHAR(255), data8 VARCHAR(255),
  data9 VARCHAR(255), data10 VARCHAR(255), data11 VARCHAR(255), data12 VARCHAR(255),
  data13 VARCHAR(255), data14 VARCHAR(255), data15 VARCHAR(255), data16 VARCHAR(255)
);

-- sysinforecord: only template of the monthly tables (CreatNewAllTableOneYear, V41); nothing writes it yet.
CREATE TABLE sysinforecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  序列号 VARCHAR(255), 运行天数 VARCHAR(255)
);

-- datarecord: daily KPI rows, written outside this code (DataToMySQL skips it); read by 002
-- WriteDatarecordByMQTT (Rows[row][col+1], 3 + 83 names), Program.6.cs (Rows[p][1..3], [61] = data58),
-- ReadDatarecordFromSQL (Rows[0][3] = 日期) and 001 (MAX/MIN of dataN).
CREATE TABLE datarecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 日期 VARCHAR(255),
  data1 DOUBLE, data2 DOUBLE, data3 DOUBLE, data4 DOUBLE, data5 DOUBLE, data6 DOUBLE, data7 DOUBLE,
  data8 DOUBLE, data9 DOUBLE, data10 DOUBLE, data11 DOUBLE, data12 DOUBLE, data13 DOUBLE, data14 DOUBLE,
  data15 DOUBLE, data16 DOUBLE, data17 DOUBLE, data18 DOUBLE, data19 DOUBLE, data20 DOUBLE, data21 DOUBLE,
  data22 DOUBLE, data23 DOUBLE, data24 DOUBLE, data25 DOUBLE, data26 DOUBLE, data27 DOUBLE, data28 DOUBLE,
  data29 DOUBLE, data30 DOUBLE, data31 DOUBLE, data32 DOUBLE, data33 DOUBLE, data34 DOUBLE, data35 DOUBLE,
  data36 DOUBLE, data37 DOUBLE, data38 DOUBLE, data39 DOUBLE, data40 DOUBLE, data41 DOUBLE, data42 DOUBLE,
  data43 DOUBLE, data44 DOUBLE, data45 DOUBLE, data46 DOUBLE, data47 DOUBLE, data48 DOUBLE, data49 DOUBLE,
  data50 DOUBLE, data51 DOUBLE, data52 DOUBLE, data53 DOUBLE, data54 DOUBLE, data55 DOUBLE, data56 DOUBLE,
  data57 DOUBLE, data58 DOUBLE, data59 DOUBLE, data60 DOUBLE, data61 DOUBLE, data62 DOUBLE, data63 DOUBLE,
  data64 DOUBLE, data65 DOUBLE, data66 DOUBLE, data67 DOUBLE, data68 DOUBLE, data69 DOUBLE, data70 DOUBLE,
  data71 DOUBLE, data72 DOUBLE, data73 DOUBLE, data74 DOUBLE, data75 DOUBLE, data76 DOUBLE, data77 DOUBLE,
  data78 DOUBLE, data79 DOUBLE, data80 DOUBLE, data81 DOUBLE, data82 DOUBLE, data83 DOUBLE
);

-- inverterconfig: device configuration, written by the configuration UI (outside this code). Read by
-- MySQL.GetInverterConfigs (named columns) and Program.cs (select *, Rows[0][15] = UpdateFlag, reset
-- with UpdateLifeDays ... where id=...). The restart check needs Rows[0] to exist, so one row with
-- UpdateFlag '0' ships (Id 1, no device).
CREATE TABLE inverterconfig (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 设备类型 VARCHAR(255), IP地址 VARCHAR(255), 控制单元名称 VARCHAR(255), 整流单元名称 VARCHAR(255),
  逆变器1名称 VARCHAR(255), 逆变器2名称 VARCHAR(255), 逆变器3名称 VARCHAR(255),
  逆变器4名称 VARCHAR(255), 逆变器5名称 VARCHAR(255), 逆变器6名称 VARCHAR(255),
  预留1 VARCHAR(255), 预留2 VARCHAR(255), 预留3 VARCHAR(255), UpdateFlag VARCHAR(255) DEFAULT '0'
);
INSERT INTO inverterconfig (UpdateFlag) VALUES ('0');

-- inverterconfigfilter: the devices the service connects to, written by the configuration UI. Every
-- reader takes select * by index with 设备名称 at 0 (Program.Start.cs, Program.4.cs, Program.6.cs
-- CleanAesset, Program.ThreadStruct.cs AuxThread1 12/13/14/16 and ThreadCustomerDefined 2/3), so the
-- key is the LAST column here.
CREATE TABLE inverterconfigfilter (
  设备名称 VARCHAR(255), 设备类型 VARCHAR(255), IP地址 VARCHAR(255), 控制单元名称 VARCHAR(255), 整流单元名称 VARCHAR(255),
  逆变器1名称 VARCHAR(255), 逆变器2名称 VARCHAR(255), 逆变器3名称 VARCHAR(255),
  逆变器4名称 VARCHAR(255), 逆变器5名称 VARCHAR(255), 逆变器6名称 VARCHAR(255),
  服务请求 VARCHAR(255), trace1轴名称 VARCHAR(255), trace2轴名称 VARCHAR(255), trace2速度 VARCHAR(255),
  预留 VARCHAR(255), trace切换 VARCHAR(255),
  Id INT AUTO_INCREMENT PRIMARY KEY
);

-- userdataconfig: user-defined recording setup, written by the UI; read by ThreadCustomerDefined
-- (Program.ThreadStruct.cs: Rows[h][1,2,5,6,7,8,9,11] and ToTable("设备名称","变频器名称")).
CREATE TABLE userdataconfig (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  设备名称 VARCHAR(255), 变频器名称 VARCHAR(255), 参数名称 VARCHAR(255), 参数描述 VARCHAR(255),
  控制单元名称 VARCHAR(255), 驱动对象号 VARCHAR(255), 参数号 VARCHAR(255), 参数索引 VARCHAR(255),
  数据类型 VARCHAR(255), 单位 VARCHAR(255), 位 VARCHAR(255)
);

-- protocoloptions: hand-on settings, row 0 = HTTP, row 1 = MQTT (Communicate.cs GetBackFromProtocol /
-- WriteToPost, DataToMQTT.cs, Program.7.cs, Program.6.cs, AuxThread4 reads Rows[1][2] unguarded).
-- Columns by index: 2 enabled "1", 3 period ("30s"/"5m"/"2h"), 4 URL or broker host, 5 broker port
-- (row 0: device id / second URL), 6 user, 7 password. Both rows ship disabled.
CREATE TABLE protocoloptions (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  协议名称 VARCHAR(255), 是否启用 VARCHAR(255), 发送周期 VARCHAR(255), 地址 VARCHAR(255),
  端口 VARCHAR(255), 用户名 VARCHAR(255), 密码 VARCHAR(255)
);
INSERT INTO protocoloptions (协议名称, 是否启用, 发送周期, 地址, 端口, 用户名, 密码) VALUES
  ('HTTP', '0', '1m', '', '', '', ''),
  ('MQTT', '0', '1m', '', '1883', '', '');

-- protocolpost: variables handed on by HTTP POST, read by WriteToPost (Communicate.cs) and Program.6.cs:
-- Rows[i][3] name, [4] group (KPI/MOMO/ALM/BLM/SLM), [5] "1" = send.
CREATE TABLE protocolpost (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  变量名称 VARCHAR(255), 变量描述 VARCHAR(255), 发送名称 VARCHAR(255), 数据分组 VARCHAR(255), 是否发送 VARCHAR(255)
);

-- eventidinfo: status event texts, read by Eventr2 (Program.2.cs): Rows[i][1] code E02xx, [3], [5], [6],
-- [7], [8], [9], [10]. Ships one row per code of the switch in Eventr2, with its Chinese and English text
-- (事件等级 0 for a state, 事件类型 装置状态 / Device Status).
CREATE TABLE eventidinfo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  事件ID VARCHAR(255), 事件名称 VARCHAR(255), 事件等级 VARCHAR(255), 事件分类 VARCHAR(255),
  事件类型 VARCHAR(255), 事件类型EN VARCHAR(255), 事件描述 TEXT, 事件描述EN TEXT, 解决方法 TEXT, 解决方法EN TEXT
);
INSERT INTO eventidinfo (事件ID,事件名称,事件等级,事件分类,事件类型,事件类型EN,事件描述,事件描述EN,解决方法,解决方法EN) VALUES
('E0200','运行','0','-','装置状态','Device Status','运行','Running','-','-'),
('E0248','脉冲封锁','0','-','装置状态','Device Status','脉冲封锁','Inhabit','-','-'),
('E0249','准备就绪','0','-','装置状态','Device Status','准备就绪','Ready','-','-'),
('E0201','运行就绪','0','-','装置状态','Device Status','运行就绪','Ready','-','-'),
('E0202','运行-将“使能设定值”设置为“1” (p1142-p1152)','0','-','装置状态','Device Status','运行-将“使能设定值”设置为“1” (p1142-p1152)','Operation - set (enable  setpoint) = 1 (p1142-p1152)','-','-'),
('E0203','运行-将“使能速度控制”设置为“1” (p0856)','0','-','装置状态','Device Status','运行-将“使能速度控制”设置为“1” (p0856)','Operation - set (enable speed controller) = 1 (p0856)','-','-'),
('E0204','运行-冻结斜波发生器-将“斜波发生器启动”设为“1” (p1141)','0','-','装置状态','Device Status','运行-冻结斜波发生器-将“斜波发生器启动”设为“1” (p1141)','Operation RFG frozen set (RFG start) = 1 (p1141)','-','-'),
('E0205','运行-将“使能斜波发生器”设置为“1” (p1140)','0','-','装置状态','Device Status','运行-将“使能斜波发生器”设置为“1” (p1140)','Operation - set (enable RFG) = 1 (p1140)','-','-'),
('E0206','运行-MotID-励磁或制动开启-SS2-STOP-C','0','-','装置状态','Device Status','运行-MotID-励磁或制动开启-SS2-STOP-C','Oper. - MotID excit running and/or  brake opens SS2 STOP C','-','-'),
('E0207','运行-打开制动(p1215)','0','-','装置状态','Device Status','运行-打开制动(p1215)','Operation - open brake (p1215)','-','-'),
('E0208','运行-通过信号将(ON/OFF1)=1 取消(OFF1)制动','0','-','装置状态','Device Status','运行-通过信号将(ON/OFF1)=1 取消(OFF1)制动','Operation - withdraw braking with OFF1 using (ON/OFF1) = 1','-','-'),
('E0209','运行-只能通过OFF2中断OFF3制动','0','-','装置状态','Device Status','运行-只能通过OFF2中断OFF3制动','Operation - braking with OFF3 can only be interrupted with OFF2','-','-'),
('E0210','运行-在故障时制动-消除故障原因-应答故障','0','-','装置状态','Device Status','运行-在故障时制动-消除故障原因-应答故障','Operation - brake on fault -remove fault- acknowledge','-','-'),
('E0211','运行-电枢短路/直流制动生效(p1230,p1231)','0','-','装置状态','Device Status','运行-电枢短路/直流制动生效(p1230,p1231)','Operation - armature short-circ./DC brake act. (p1230, p1231)','-','-'),
('E0212','等待启动','0','-','装置状态','Device Status','等待启动','Wait for run-up','-','-'),
('E0213','运行就绪- 设置“使能运行” = “1” (p0852)','0','-','装置状态','Device Status','运行就绪- 设置“使能运行” = “1” (p0852)','Ready for operation - set (Enable operation) = 1 (p0852)','-','-'),
('E0214','运行就绪- 正在去磁(p0347)','0','-','装置状态','Device Status','运行就绪- 正在去磁(p0347)','Ready for operation - de-magnetizing running (p0347)','-','-'),
('E0215','运行就绪- 设置“供电运行” = “1” (p0864)','0','-','装置状态','Device Status','运行就绪- 设置“供电运行” = “1” (p0864)','Ready for operation - set (Infeed operation)=1 (p0864)','-','-'),
('E0216','等待 Drive-CliQ 组件自动进行固件升级','0','-','装置状态','Device Status','等待 Drive-CliQ 组件自动进行固件升级','Wait for automatic FW update of DRIVE-CLiQ components','-','-'),
('E0217','结束调试','0','-','装置状态','Device Status','结束调试','Commissioning tool download active','-','-'),
('E0218','接通就绪-预充电正在进行(p0857)','0','-','装置状态','Device Status','接通就绪-预充电正在进行(p0857)','Ready for switching on - precharging running (p0857)','-','-'),
('E0219','接通就绪-设置(ON/OFF1) = “0/1” (p0840)','0','-','装置状态','Device Status','接通就绪-设置(ON/OFF1) = “0/1” (p0840)','Ready for switching on - set (ON/OFF1) =0/1 (p0840)','-','-'),
('E0220',' 接通就绪-设置(ON/OFF1) = “0/1” (p0840)','0','-','装置状态','Device Status',' 接通就绪-设置(ON/OFF1) = “0/1” (p0840)','Ready for switching on - set (ON/OFF1）=0/1 (p0840)','-','-'),
('E0221',' 移除-复位拓扑结构的错误','0','-','装置状态','Device Status',' 移除-复位拓扑结构的错误','Remove/acknowledge topology error','-','-'),
('E0222','执行初步调试','0','-','装置状态','Device Status','执行初步调试','Carry out first commissioning','-','-'),
('E0223','接通禁止-执行初步调试(p0010)','0','-','装置状态','Device Status','接通禁止-执行初步调试(p0010)','Switching on inhibited - carry out first commissioning (p0010)','-','-'),
('E0224','接通禁止-设置(ON/OFF1) = “0” (p0840)','0','-','装置状态','Device Status','接通禁止-设置(ON/OFF1) = “0” (p0840)',' Switching on inhibited - set （ON/OFF1 ）=0  (p0840)','-','-'),
('E0225','接通禁止-设置(ON/OFF2) = “0” (p0844-p0845)','0','-','装置状态','Device Status','接通禁止-设置(ON/OFF2) = “0” (p0844-p0845)','Switching on inhibited - set (ON/OFF2)=1  (p0844-p0845)','-','-'),
('E0226','接通禁止-设置(ON/OFF3) = “0” (p0848-p0849)','0','-','装置状态','Device Status','接通禁止-设置(ON/OFF3) = “0” (p0848-p0849)','Switching on inhibited - set (OC/OFF3)=1 (p0848-p0849)','-','-'),
('E0227','接通禁止-给端子EP提供24V电压(硬件)','0','-','装置状态','Device Status','接通禁止-给端子EP提供24V电压(硬件)','Switching on inhibited - connect 24 V to terminal EP (hardware)','-','-'),
('E0228','接通禁止-给STO端子提供24V电压(硬件)','0','-','装置状态','Device Status','接通禁止-给STO端子提供24V电压(硬件)','Switching on inhibited - supply STO terminal w/ 24 V (hardware)','-','-'),
('E0229','接通禁止-消除故障原因-应答故障','0','-','装置状态','Device Status','接通禁止-消除故障原因-应答故障','Switching on inhibited - remove fault cause-acknowledge fault','-','-'),
('E0230','接通禁止-结束调试模式(p0009-p0010)','0','-','装置状态','Device Status','接通禁止-结束调试模式(p0009-p0010)','Switching on inhibited - exit commissioning mode (p0009-p0010)','-','-'),
('E0231','整流单元禁用/不可运行','0','-','装置状态','Device Status','整流单元禁用/不可运行','Infeed deactivated/not operational','-','-'),
('E0232','驱动对象禁用 / 不可运行','0','-','装置状态','Device Status','驱动对象禁用 / 不可运行','Drive object deactivated/not operational','-','-'),
('E0233','初始化','0','-','装置状态','Device Status','初始化','Initialization','-','-'),
('E0234','准备就绪','0','-','装置状态','Device Status','准备就绪','Ready','-','-'),
('E0235','正在复位','0','-','装置状态','Device Status','正在复位','Reset active','-','-'),
('E0236','软件内部错误','0','-','装置状态','Device Status','软件内部错误','Internal software error','-','-'),
('E0237','设定拓扑结构','0','-','装置状态','Device Status','设定拓扑结构','Specify topology','-','-'),
('E0238','插入传动对象','0','-','装置状态','Device Status','插入传动对象','Insert drive object','-','-'),
('E0239','删除传动对象','0','-','装置状态','Device Status','删除传动对象','Delete drive object','-','-'),
('E0240','修改传动对象号','0','-','装置状态','Device Status','修改传动对象号','Change drive object number','-','-'),
('E0241','修改组件号','0','-','装置状态','Device Status','修改组件号','Change component number','-','-'),
('E0242','执行参数下载','0','-','装置状态','Device Status','执行参数下载','Run parameter download','-','-'),
('E0243','删除组件','0','-','装置状态','Device Status','删除组件','Delete component','-','-'),
('E0244','等待启动/子系统启动','0','-','装置状态','Device Status','等待启动/子系统启动','Wait for booting/partial booting','-','-'),
('E0245','设备报告拓扑结构错误','0','-','装置状态','Device Status','设备报告拓扑结构错误',' Device signals a topology error','-','-'),
('E0246','无法识别装置状态请查看r2','0','-','装置状态','Device Status','无法识别装置状态请查看r2','Unable to identify device status- please check r2','-','-');

-- faultsolution (Chinese) / faultsolution_en (English): fault and alarm texts, read by EventFault and
-- EventAlarm (Program.2.cs): Rows[i][1] code, [2] name, [4] explanation. Ship empty.
CREATE TABLE faultsolution (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  故障代码 VARCHAR(255), 故障名称 TEXT, 故障类别 VARCHAR(255), 原因及处理 TEXT
);
CREATE TABLE faultsolution_en LIKE faultsolution;

-- licensekey: read by CheckLicenceFromMySQL / CUnumbers (Program.6.cs, Rows[0][1] = encrypted key),
-- which update CUnumber, lifedays, isvalidate where id=1. Ships EMPTY (no key).
CREATE TABLE licensekey (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  licensekey TEXT, CUnumber VARCHAR(255), lifedays VARCHAR(255), isvalidate VARCHAR(255)
);

-- licensekeyculifeday: inserted by CheckLicenceFromMySQL (3 values: "CUlifedays", CU operating time,
-- date), read Rows[0][2] (start time) and Rows[0][3] (date), updated "day" where id=1. Ships EMPTY.
CREATE TABLE licensekeyculifeday (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(255), starttime VARCHAR(255), day VARCHAR(255)
);

-- trylicense: the program's own trial. Read Rows[0][1] flag ("1" active) and Rows[0][2] count
-- (Program.Start.cs, AuxThreadTry, AuxTry); UpdateTryDataToMysql sets both where Id=1. Ships EMPTY.
CREATE TABLE trylicense (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  tryflag VARCHAR(255), trycount VARCHAR(255)
);
