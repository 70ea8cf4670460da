namespace ApiEngine.SwaggerApi.Camera
{
    /// <summary>
    /// Информация об очистке карты памяти
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.0.19.0 (Newtonsoft.Json v12.0.0.0)")]
    internal class CleanupResultDto 
    {

        /// <summary>
        /// Размер очищенного пространства
        /// </summary>
        [Newtonsoft.Json.JsonProperty("bytes_freed", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Bytes_freed { get; set; }

        /// <summary>
        /// Количество удаленных файлов
        /// </summary>
        [Newtonsoft.Json.JsonProperty("files_deleted", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Files_deleted { get; set; }

    }

}
