/*
 * Plain property holders: InverterConfig keeps one device's name, type and address and the names
 * of its units, and AssetRecord keeps one asset row with an integer Id.
 */
namespace InverterEdgeV32netcore
{
    /// <summary>
    /// 一行inverterconfig配置（MySQL.GetInverterConfigs）
    /// </summary>
    public class InverterConfig
    {
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string IpAddress { get; set; }
        public string ControlUnitName { get; set; }
        public string RectifierUnitName { get; set; }
        /// <summary>
        /// No list is created here, so InverterNames stays null until a caller assigns one.
        /// </summary>
        public List<string> InverterNames { get; set; }
    }

    /// <summary>
    /// 一行assetrecord资产记录（MySQL.GetAssetRecords / DeleteAssetRecords）
    /// </summary>
    public class AssetRecord
    {
        public int Id { get; set; }
        public string DeviceName { get; set; }
        public string InverterName { get; set; }
        public string IpAddress { get; set; }
    }
}
