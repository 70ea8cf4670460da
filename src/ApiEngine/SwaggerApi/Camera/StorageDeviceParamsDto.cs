namespace ApiEngine.SwaggerApi.Camera
{
    /// <summary>
    /// Параметры устройства хранения
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.19.0 (Newtonsoft.Json v12.0.0.0)")]
    internal class StorageDeviceParamsDto 
    {

        /// <summary>
        /// Путь к хранилищу записей
        /// </summary>
        [Newtonsoft.Json.JsonProperty("storage_path", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Storage_path { get; set; }

    }

}
