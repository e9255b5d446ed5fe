/*
 * Wraps a delegate as a WPF command that can always run. Each constructor stores one kind of
 * action, and Execute calls the parameter-taking one when set, otherwise the parameterless one.
 */
using System.Windows.Input;

namespace DorneVex.Utils.Command;

public class DelegateCommand : ICommand
{
    private readonly Action _action;
    private readonly Action<object> _actionWithParameter;

    public DelegateCommand(Action action)
    {
        _action = action;
    }

    public DelegateCommand(Action<object> action)
    {
        _actionWithParameter = action;
    }

    #region ICommand Members

    /// <summary>
    /// This class never raises the event, because CanExecute always returns true.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    public void Execute(object parameter)
    {
        if (_actionWithParameter != null)
        {
            _actionWithParameter.Invoke(parameter);
            return;
        }

        _action.Invoke();
    }

    public bool CanExecute(object parameter)
    {
        return true;
    }

    #endregion
}
