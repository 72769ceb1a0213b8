using Newtonsoft.Json;


/// <summary>
/// Its JSON form is hashed into the fingerprint, so adding, removing or renaming a property changes
/// that value.
/// </summary>
[JsonObject]
[WmiClass("Win32_BaseBoard")]
internal sealed class BaseboardInfo : WmiObjectBase
{
    #region Public Properties
    [JsonProperty]
    public string Manufacturer { get; private set; }


    [JsonProperty]
    public string Model { get; private set; }


    [JsonProperty]
    public string Name { get; private set; }


    [JsonProperty]
    public string SerialNumber { get; private set; }
    #endregion
}
