using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace DorneVex.Base;

/// <summary>
/// Base of the models and view models that notify bindings. Notifications are raised every time
/// they are asked for, also when the value did not change.
/// </summary>
public class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with the name of the member the lambda reads, e.g.
    /// OnPropertyChanged(() => Name) or OnPropertyChanged(() => this.Name).
    /// </summary>
    protected void OnPropertyChanged<T>(Expression<Func<T>> property)
    {
        var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
        if (body is not MemberExpression member)
            throw new ArgumentException("The expression must read a property, e.g. () => Name.", nameof(property));

        OnPropertyChanged(member.Member.Name);
    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Stores the value and raises PropertyChanged; returns whether the value differed.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        var changed = !EqualityComparer<T>.Default.Equals(field, value);
        field = value;
        OnPropertyChanged(propertyName);
        return changed;
    }
}
