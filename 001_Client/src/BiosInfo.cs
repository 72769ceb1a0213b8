/*
 * Reads the first instance of the WMI class named by a type's WmiClass attribute and copies its
 * property values onto the type's same-named properties by reflection, then serializes the object
 * to JSON. BiosInfo declares the Win32_BIOS mapping and its string properties, while WmiObjectBase
 * does the lookup, copying and serialization for any such subclass. Callers create the object,
 * call PopulateFromWmi or PopulateFromWmiAsync, then ToJson. Properties stay null until a populate
 * call finds a matching value.
 */
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Newtonsoft.Json;

/// <summary>
/// Private setters keep these properties read-only to callers, leaving assignment to the reflection
/// in WmiObjectBase.
/// </summary>
[WmiClass("Win32_BIOS")]
[JsonObject]
internal sealed class BiosInfo : WmiObjectBase
{
    private string manufacturer;
    private string identificationCode;
    private string serialNumber;
    private string smbiosBiosVersion;
    private string releaseDate;
    private string version;

    public BiosInfo() { }
    [JsonProperty]
    public string Manufacturer
    {
        get
        {
            return manufacturer;
        }

        private set
        {
            manufacturer = value;
        }
    }

    /// <summary>
    /// With Stringify, a WMI value of any type can match this property and is stored as its
    /// ToString text.
    /// </summary>
    [JsonProperty]
    [Stringify]
    public string IdentificationCode
    {
        get
        {
            return identificationCode;
        }

        private set
        {
            identificationCode = value;
        }
    }

    /// <summary>
    /// Without Stringify, this property is set only when the WMI value's runtime type is assignable
    /// to string.
    /// </summary>
    [JsonProperty]
    public string SerialNumber
    {
        get
        {
            return serialNumber;
        }

        private set
        {
            serialNumber = value;
        }
    }

    [JsonProperty]
    [Stringify]
    public string SMBIOSBIOSVersion
    {
        get
        {
            return smbiosBiosVersion;
        }

        private set
        {
            smbiosBiosVersion = value;
        }
    }

    [JsonProperty]
    [Stringify]
    public string ReleaseDate
    {
        get
        {
            return releaseDate;
        }

        private set
        {
            releaseDate = value;
        }
    }

    [JsonProperty]
    [Stringify]
    public string Version
    {
        get
        {
            return version;
        }

        private set
        {
            version = value;
        }
    }
}

internal abstract class WmiObjectBase
{
    protected WmiObjectBase()
    {
    }

    /// <summary>
    /// Returns without changing any property if the type lacks WmiClass or the class has no
    /// instances. When several instances exist, only the first one enumerated is used.
    /// </summary>
    public void PopulateFromWmi()
    {
        var type = GetType();

        var classAttribute = type.GetCustomAttributes(typeof(WmiClassAttribute), false).OfType<WmiClassAttribute>().FirstOrDefault();
        if (classAttribute == null)
        {
            return;
        }

        var properties = type.GetProperties();

        var managementClass = new ManagementClass(classAttribute.GetClassName());
        if (managementClass == null)
        {
            return;
        }

        var managementObject = managementClass.GetInstances().Cast<ManagementObject>().FirstOrDefault();
        if (managementObject == null)
        {
            return;
        }

        foreach (var property in managementObject.Properties)
        {
            // A WMI property matches a public property with exactly the same case-sensitive name,
            // but only when its value is non-null. For example, a null SerialNumber is skipped and
            // the field keeps its previous value. A non-string value matches only when a Stringify
            // attribute is present.
            var propertyInfo = properties.Where(x => x.Name.Equals(property.Name) && property.Value != null && (x.PropertyType.IsAssignableFrom(property.Value.GetType()) || AttributeHelpers.Any<object>(x.GetCustomAttributes(typeof(StringifyAttribute), false)))).FirstOrDefault();
            if (propertyInfo != null)
            {
                // Stringify is checked again so a matched value is converted to text rather than
                // assigned raw, which would fail for non-string values.
                var convert = AttributeHelpers.Any<object>(propertyInfo.GetCustomAttributes(typeof(StringifyAttribute), false));
                if (convert)
                {
                    propertyInfo.SetValue(this, property.Value.ToString());
                }
                else
                {
                    propertyInfo.SetValue(this, property.Value);
                }
            }
        }

    }

    /// <summary>
    /// Same steps as PopulateFromWmi, but creating the management class and enumerating instances
    /// run on the thread pool, so the caller is not blocked by the WMI query.
    /// </summary>
    public async Task PopulateFromWmiAsync()
    {
        var type = GetType();

        var classAttribute = type.GetCustomAttributes(typeof(WmiClassAttribute), false).OfType<WmiClassAttribute>().FirstOrDefault();
        if (classAttribute == null)
        {
            return;
        }

        var properties = type.GetProperties();

        // Each WMI step is awaited in order because enumeration needs the class created first.
        var managementClass = await Task.Run(() => { return new ManagementClass(classAttribute.GetClassName()); });
        if (managementClass == null)
        {
            return;
        }

        var managementObject = await Task.Run(() => { return managementClass.GetInstances().Cast<ManagementObject>().FirstOrDefault(); });
        if (managementObject == null)
        {
            return;
        }

        foreach (var property in managementObject.Properties)
        {
            var propertyInfo = properties.Where(x => x.Name.Equals(property.Name) && property.Value != null && (x.PropertyType.IsAssignableFrom(property.Value.GetType()) || AttributeHelpers.Any<object>(x.GetCustomAttributes(typeof(StringifyAttribute), false)))).FirstOrDefault();
            if (propertyInfo != null)
            {
                var convert = AttributeHelpers.Any<object>(propertyInfo.GetCustomAttributes(typeof(StringifyAttribute), false));
                if (convert)
                {
                    propertyInfo.SetValue(this, property.Value.ToString());
                }
                else
                {
                    propertyInfo.SetValue(this, property.Value);
                }
            }
        }

    }

    /// <summary>
    /// With ignoreDefaults, properties still null, for example when populate found nothing, are
    /// left out of the JSON. Otherwise they are written as null.
    /// </summary>
    public string ToJson(bool ignoreDefaults, bool indented)
    {
        var JsonSerializerSettings1 = new JsonSerializerSettings();
        JsonSerializerSettings1.DefaultValueHandling = ignoreDefaults ? DefaultValueHandling.Ignore : DefaultValueHandling.Populate;
        JsonSerializerSettings1.Formatting = indented ? Formatting.Indented : Formatting.None;
        var JsonSerializerSettings = JsonSerializerSettings1;

        return JsonConvert.SerializeObject(this, JsonSerializerSettings);
    }
}
