using NLog;

namespace DorneVex.Base;

/// <summary>
/// Base of every view model. A navigated view model is disposed when its window closes: Dispose
/// runs the OnDisposed hook once and then raises Disposed; later calls do nothing. OnDisposed
/// itself only releases what the subclass holds, so it may also be called on its own.
/// </summary>
public class ViewModelBase : BindableBase, IDisposable
{
    private bool _isDisposed;

    public ViewModelBase()
    {
        Logger = LogManager.GetLogger(GetType().FullName);
    }

    public Logger Logger { get; }

    public event Action Disposed;

    public virtual void OnDisposed()
    {
    }

    public virtual void Dispose()
    {
        if (_isDisposed) return;
        _isDisposed = true;

        OnDisposed();
        Disposed?.Invoke();
    }
}
