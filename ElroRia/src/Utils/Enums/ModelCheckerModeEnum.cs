/*
 * Modes the model checker can run in; None is 0 and the default.
 */
namespace ElroRia.Utils.Enums
{
    /// <summary>
    /// Defines possible modes for Model Checker
    /// </summary>
    public enum ModelCheckerModeEnum
    {
        None,

        WizardMode,

        WarningsMode
    }
}
