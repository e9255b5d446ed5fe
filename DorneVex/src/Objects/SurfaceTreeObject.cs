using DorneVex.Base;
using DorneVex.Model;
using System.ComponentModel;

namespace DorneVex.Objects;

/// <summary>
/// A node of the surface tree. A node whose items can be checked (nodes or checkable models) is
/// checked when all of them are, unchecked when none is, and partly checked (null) otherwise;
/// checking or unchecking it does the same to all its items.
/// </summary>
public class SurfaceTreeObject : BindableBase
{
    object _header;
    bool? _isChecked;
    IEnumerable<object> _items;

    public object Header
    {
        get => _header;
        set
        {
            _header = value;
            OnPropertyChanged(() => Header);
        }
    }

    public IEnumerable<object> Items
    {
        get => _items;
        set
        {
            foreach (var item in (_items ?? []).OfType<INotifyPropertyChanged>())
                item.PropertyChanged -= Item_PropertyChanged;
            _items = value;
            foreach (var item in (_items ?? []).OfType<INotifyPropertyChanged>())
                item.PropertyChanged += Item_PropertyChanged;
            OnPropertyChanged(() => Items);
            OnPropertyChanged(() => IsChecked);
        }
    }

    public bool? IsChecked
    {
        get
        {
            var states = (_items ?? []).Where(i => i is SurfaceTreeObject or FPCheckableModel)
                .Select(i => i is SurfaceTreeObject node ? node.IsChecked : ((FPCheckableModel)i).IsChecked == true)
                .Distinct().ToList();
            return states.Count == 0 ? _isChecked : states.Count == 1 ? states[0] : null;
        }
        set
        {
            _isChecked = value;
            if (value.HasValue)
                foreach (var item in _items ?? [])
                {
                    if (item is SurfaceTreeObject node)
                        node.IsChecked = value;
                    else if (item is FPCheckableModel model)
                        model.IsChecked = value;
                }
            OnPropertyChanged(() => IsChecked);
        }
    }

    void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IsChecked))
            OnPropertyChanged(() => IsChecked);
    }
}
