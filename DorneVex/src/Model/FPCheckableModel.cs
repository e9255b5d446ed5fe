namespace DorneVex.Model;

/// <summary>
/// Base of the element models that can be checked in trees and lists; null means partly checked.
/// </summary>
public class FPCheckableModel : FPCloneableModel
{
    bool? _isChecked;

    public bool? IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            OnPropertyChanged(() => IsChecked);
        }
    }
}
