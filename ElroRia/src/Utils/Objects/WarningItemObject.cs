/*
 * A warning entry that lists the ids of the elements it affects and tracks whether the view has it
 * selected.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ElroRia.Utils.Objects;

public class WarningItemObject : WarningItemObjectBase, INotifyPropertyChanged
{
    private bool _isSelected;

    public List<Id> AffectedElementsId { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
        }
    }

    /// <summary>
    /// Hides the base type's member of the same name. IsSelected changes are raised only through
    /// this event.
    /// </summary>
    public new event PropertyChangedEventHandler? PropertyChanged;
}
