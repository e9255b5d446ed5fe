/*
 * Holds one wizard entry for binding. Done and IsHidden call OnPropertyChanged on every set, even
 * when the value is unchanged, while Index, Name and Guidance raise no notification.
 */
using System.Linq.Expressions;
using DorneVex.Base;

namespace ElroRia.Utils.Objects;

public class WizardItemObject: BindableBase
{
    private bool _done;
    private bool _isHidden;

    public double Index { get; set; }
    public string? Name { get; set; }

    public bool Done
    {
        get => _done; set
        {
            _done = value;
            OnPropertyChanged(() => Done);
        }
    }

    public bool IsHidden
    {
        get => _isHidden; set
        {
            _isHidden = value;
            OnPropertyChanged(() => IsHidden);
        }
    }

    public WizardGuidanceObject? Guidance { get; set; }
}
