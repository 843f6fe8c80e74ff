DROP DATABASE IF EXISTS motoredge_v1; CREATE DATABASE motoredge_v1 CHARACTER SET utf8mb4; USE motoredge_v1;

-- Vibration database, read by 001 CUDataController (WebConStr.GetConnStr_DT()); nothing in this
-- code writes it. 日期 is text yyyy/MM/dd and 时间 text (readDatesFromYM / readTimes take them with
-- Field<string>; DATE_FORMAT(日期,'%Y/%m/%d') accepts that text).

-- realdatacalcu: daily vibration values per line/device/machine type, read by readvRSM, readaRSM and
-- readDKW (channel columns aliased after asset.通道N名称, values taken with Convert.ToDouble).
CREATE TABLE realdatacalcu (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  产线名称 VARCHAR(255), 设备名称 VARCHAR(255), 机械类型 VARCHAR(255), 日期 VARCHAR(255), 时间 VARCHAR(255),
  振动速度最大值Channel1 DOUBLE, 振动速度平均值Channel1 DOUBLE, 振动速度最大值Channel2 DOUBLE, 振动速度平均值Channel2 DOUBLE,
  振动速度最大值Channel3 DOUBLE, 振动速度平均值Channel3 DOUBLE, 振动速度最大值Channel4 DOUBLE, 振动速度平均值Channel4 DOUBLE,
  振动加速度最大值Channel1 DOUBLE, 振动加速度平均值Channel1 DOUBLE, 振动加速度最大值Channel2 DOUBLE, 振动加速度平均值Channel2 DOUBLE,
  振动加速度最大值Channel3 DOUBLE, 振动加速度平均值Channel3 DOUBLE, 振动加速度最大值Channel4 DOUBLE, 振动加速度平均值Channel4 DOUBLE,
  轴承指标最大值Channel1 DOUBLE, 轴承指标平均值Channel1 DOUBLE, 轴承指标最大值Channel2 DOUBLE, 轴承指标平均值Channel2 DOUBLE,
  轴承指标最大值Channel3 DOUBLE, 轴承指标平均值Channel3 DOUBLE, 轴承指标最大值Channel4 DOUBLE, 轴承指标平均值Channel4 DOUBLE
);

-- asset: channel names per line/device/machine type, read by checkChannelName (select *, by column
-- name with Field<string>; a blank name means the channel is unused).
CREATE TABLE asset (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  产线名称 VARCHAR(255), 设备名称 VARCHAR(255), 机械类型 VARCHAR(255),
  通道1名称 VARCHAR(255), 通道2名称 VARCHAR(255), 通道3名称 VARCHAR(255), 通道4名称 VARCHAR(255)
);

-- Spectrum tables <prefix>yyyy_MM are made by whoever fills them; no base table ships, because
-- readYearMonth lists every table whose name starts with the prefix and parses its last 7 characters
-- as yyyy_MM (a bare <prefix> table would break it). readDatesFromYM, readTimes and readVAE need:
--   CREATE TABLE <prefix>yyyy_MM (
--     Id INT AUTO_INCREMENT PRIMARY KEY,
--     产线名称 VARCHAR(255), 设备名称 VARCHAR(255), 机械类型 VARCHAR(255),
--     日期 VARCHAR(255), 时间 VARCHAR(255),   -- text: yyyy/MM/dd and e.g. 12:00:00
--     X DOUBLE, Y DOUBLE                      -- one spectrum point per row
--   );
