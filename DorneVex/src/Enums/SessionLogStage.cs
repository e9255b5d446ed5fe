namespace DorneVex.Enums;

/// <summary>
/// Stage of a session log update. The main view model reports its creation and disposal, which
/// are the start and the end of the logged session.
/// </summary>
public enum SessionLogStage
{
    Initialize,
    Finish,
    InstanceCreateionStart = Initialize,
    InstanceDispose = Finish
}
