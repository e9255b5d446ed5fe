/*
 * Shows one slider image that slides in from the right, stays for two seconds, then asks its owner
 * to remove it. Loaded starts the 500 ms slide, and the slide's completion starts the timer. The
 * timer's tick tears the control down and raises TimeToSayGoodby on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Timers;

namespace ElroRia.View.UserControls.ImageSlider;

/// <summary>
/// Interaction logic for SliderImageUC.xaml
/// </summary>
public partial class SliderImageUC : UserControl
{
    public delegate void GoodblyDelegate(SliderImageUC uc);
    public event GoodblyDelegate TimeToSayGoodby;
    private readonly DoubleAnimation _slideAnimation;
    private readonly TranslateTransform _translateTransform;
    private readonly System.Timers.Timer _timer;

    public SliderImageUC()
    {
        InitializeComponent();
        Loaded += SliderImageUC_Loaded;
        // A power-7 ease-out puts most of the motion early, so the image settles quickly.
        _slideAnimation = new DoubleAnimation()
        {
            Duration = TimeSpan.FromMilliseconds(500),
            EasingFunction = new PowerEase()
            {
                EasingMode = EasingMode.EaseOut,
                Power = 7
            }
        };
        _translateTransform = new TranslateTransform();
        RenderTransform = _translateTransform;
        _slideAnimation.Completed += _slideAnimation_Completed;
        _timer = new System.Timers.Timer(2000d);
        _timer.Elapsed += _timer_Elapsed;
    }

    private void SliderImageUC_Loaded(object? sender, RoutedEventArgs e)
    {
        Move();
    }

    public void Move()
    {
        // Starts one full width to the right and ends at its normal position.
        _slideAnimation.From = ActualWidth;
        _slideAnimation.To = 0;
        _translateTransform.BeginAnimation(TranslateTransform.XProperty, _slideAnimation);
    }

    private void _slideAnimation_Completed(object? sender, EventArgs e)
    {
        _timer.Start();
    }

    private void _timer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        //Run on UI thread
        Dispatcher.BeginInvoke(() =>
        {
            // Teardown comes before the event, so the timer cannot fire again while the owner
            // replaces this control.
            Dispose();
            Loaded -= SliderImageUC_Loaded;
            TimeToSayGoodby?.Invoke(this);
        });
    }

    public void Dispose()
    {
        // Unhooks both handlers and disposes the timer, so later animation completions or timer
        // ticks do nothing.
        _slideAnimation.Completed -= _slideAnimation_Completed;
        _timer.Elapsed -= _timer_Elapsed;
        _timer.Stop();
        _timer.Dispose();
    }
}
