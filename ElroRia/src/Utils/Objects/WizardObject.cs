/*
 * Groups a wizard step's number and name with its list of items.
 */
namespace ElroRia.Utils.Objects;

public class WizardObject
{
    public int WizardStep { get; set; }
    public string? StepName { get; set; }
    public List<WizardItemObject>? StepItems { get; set; }
}
