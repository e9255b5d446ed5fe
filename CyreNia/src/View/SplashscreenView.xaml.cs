/*
 * Startup window that registers itself as the program's main view and closes when its view model
 * reports success or asks to close. Closing is always marshalled through the Dispatcher, so the
 * view model can signal from any thread.
 */
using DorneVex;
using DorneVex.Base;
using CyreNia.ViewModel;
using NLog;
using System.Windows;

namespace CyreNia.View;

public class SplashscreenView : WindowBase
{
    private SplashscreenVM MyDataContext => DataContext as SplashscreenVM;

    public SplashscreenView()
    {
        StaticInit.MainView = this;

        DataContextChanged += SplashscreenView_DataContextChanged;
    }

    private void SplashscreenView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext == null) return;

        // Both hooks are attached on every change to a non-null data context.
        MyDataContext.ProcessDone += OnProcessDone;
        MyDataContext.OnSplashscreenClose = () => Dispatcher.BeginInvoke(Close);
    }

    private void OnProcessDone(bool success)
    {
        // The handler unsubscribes itself inside the Dispatcher call, so it runs once. A failed
        // result leaves the window open.
        Dispatcher.BeginInvoke(() =>
        {
            MyDataContext.ProcessDone -= OnProcessDone;
            if (success)
            {
                Close();
            }
        });
    }
}
