/*
 * Message box kinds, numbered 0 to 3 in declared order.
 */
namespace DorneVex.Enums;

public enum CustomMessageBoxTypeEnum
{
    Info,
    Success,
    Warning,
    Error
}
