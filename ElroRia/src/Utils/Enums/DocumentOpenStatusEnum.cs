/*
 * Possible outcomes of opening a document; SplashscreenClosed is 0 and the default value.
 */
namespace ElroRia.Utils.Enums
{
    public enum DocumentOpenStatusEnum
    {
        SplashscreenClosed,
        DocumentOpened,
        NotSupportedFormat,
        CanNotReadDocument,
        // Names the desktop program uses for the same outcomes.
        Closed = SplashscreenClosed,
        CloseAppOpenProject = SplashscreenClosed,
        Open = DocumentOpened,
        OpenMainWindow = DocumentOpened,
        NotSupported = NotSupportedFormat
    }
}
