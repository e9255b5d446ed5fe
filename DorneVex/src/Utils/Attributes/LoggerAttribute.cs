namespace DorneVex.Utils.Attributes;

/// <summary>
/// Marks a class that writes to the add-in's log.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class LoggerAttribute : Attribute
{
}
