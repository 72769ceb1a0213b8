using System;


/// <summary>
/// Marks a property that takes a WMI value as its ToString() text, whatever the value's type.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
internal sealed class StringifyAttribute : Attribute
{
}
