using System;


/// <summary>
/// Names the WMI class whose first instance WmiObjectBase.PopulateFromWmi copies into the type.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
internal sealed class WmiClassAttribute : Attribute
{
    private readonly string className;

    public WmiClassAttribute(string className)
    {
        this.className = className;
    }

    public string GetClassName()
    {
        return className;
    }
}
