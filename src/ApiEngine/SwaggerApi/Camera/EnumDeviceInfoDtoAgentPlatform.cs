namespace ApiEngine.SwaggerApi.Camera
{
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.0.19.0 (Newtonsoft.Json v12.0.0.0)")]
    internal enum EnumDeviceInfoDtoAgentPlatform
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value = @"isapi")]
        Isapi = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value = @"isapi-dvr")]
        IsapiDvr = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value = @"vc-hal")]
        VcHal = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value = @"dahua")]
        Dahua = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value = @"vms")]
        Vms = 4,
    }
}
