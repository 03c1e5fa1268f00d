namespace MelsaBex.Types
{
    /// <summary>
    /// One monitor as listed by PeripheralModel: its serial, its name and its kind.
    /// </summary>
    public class PeripheralInformation
    {
        public string SerialNumber { get; set; } = string.Empty;
        /// <summary>
        /// Null when WMI gives no name for the monitor.
        /// </summary>
        public string? Name { get; set; }
        public PeripheralType DeviceType { get; set; }
    }
}
