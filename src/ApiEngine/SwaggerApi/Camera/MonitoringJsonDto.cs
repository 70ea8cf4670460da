namespace ApiEngine.SwaggerApi.Camera
{
    /// <summary>
    /// Данные мониторинга устройства
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.19.0 (Newtonsoft.Json v12.0.0.0)")]
    internal class MonitoringJsonDto 
    {

        /// <summary>
        /// Версия агента
        /// </summary>
        [Newtonsoft.Json.JsonProperty("agent_version", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Agent_version { get; set; }

        /// <summary>
        /// Версия прошивки
        /// </summary>
        [Newtonsoft.Json.JsonProperty("firmware_version", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Firmware_version { get; set; }

        /// <summary>
        /// Серийный номер
        /// </summary>
        [Newtonsoft.Json.JsonProperty("serial_number", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Serial_number { get; set; }

        /// <summary>
        /// Производитель
        /// </summary>
        [Newtonsoft.Json.JsonProperty("vendor", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Vendor { get; set; }

        /// <summary>
        /// Модель
        /// </summary>
        [Newtonsoft.Json.JsonProperty("model", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model { get; set; }

        /// <summary>
        /// MAC-адрес
        /// </summary>
        [Newtonsoft.Json.JsonProperty("mac_address", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Mac_address { get; set; }

        public VmsInstaller.DeviceMonitoringInfo Deserialize()
        {
            return new VmsInstaller.DeviceMonitoringInfo(Agent_version, Firmware_version, Serial_number, Vendor, Model, Mac_address);
        }

    }

}
