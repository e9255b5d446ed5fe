namespace DorneVex.Utils.SessionLogging;

/// <summary>
/// Base of an add-in's session logging: records the user's operations in the session log.
/// </summary>
public class SessionLoggingUtils
{
    public void AddSessionOperation(string operation) => SessionLog.Instance?.AddOperation(operation);

    public void AddSessionOperation(Enum operation) => AddSessionOperation(operation.ToString());
}
