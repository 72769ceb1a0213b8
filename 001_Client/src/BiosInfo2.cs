using Newtonsoft.Json;


/// <summary>
/// The SMBIOS system record. Property names match its WMI property names exactly; its JSON form is
/// the second part of the fingerprint.
/// </summary>
[WmiClass("Win32_ComputerSystemProduct")]
[JsonObject]
internal sealed class BiosInfo2 : WmiObjectBase
{
    #region Public Properties
    [JsonProperty]
    public string IdentifyingNumber { get; private set; }


    [JsonProperty]
    public string Name { get; private set; }


    [JsonProperty]
    public string UUID { get; private set; }


    [JsonProperty]
    public string Vendor { get; private set; }
    #endregion
}
