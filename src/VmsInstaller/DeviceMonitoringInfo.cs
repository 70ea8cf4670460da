/*
 * Read-only device identity values produced by deserializing the monitoring response in
 * GetMonitoringJsonOperation; every property is get-only, so the constructor is the only place
 * they are set, and arguments, including nulls, are stored unchanged.
 */
namespace VmsInstaller
{
    public class DeviceMonitoringInfo
    {
        public DeviceMonitoringInfo(string agentVersion, string firmwareVersion, string serialNumber, string vendor, string model, string macAddress)
        {
            AgentVersion = agentVersion;
            FirmwareVersion = firmwareVersion;
            SerialNumber = serialNumber;
            Vendor = vendor;
            Model = model;
            MacAddress = macAddress;
        }

        public string AgentVersion { get; }

        public string FirmwareVersion { get; }

        public string SerialNumber { get; }

        public string Vendor { get; }

        public string Model { get; }

        public string MacAddress { get; }
    }
}
