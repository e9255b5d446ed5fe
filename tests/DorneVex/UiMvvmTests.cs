/*
 * Checks the MVVM base types: how BindableBase names properties in change notifications, that
 * SetProperty notifies even on an unchanged value, that ViewModelBase disposal runs its hook and
 * event once, and that DelegateCommand takes actions with or without a parameter. Record
 * subscribes to an object's PropertyChanged and returns the live list the handler appends to, so
 * later assignments show up in it.
 */
using System.ComponentModel;
using DorneVex.Base;
using DorneVex.Utils.Command;
using Xunit;

namespace Tests.DorneVex;

public class UiMvvmTests
{
    class Sample : BindableBase
    {
        private int _count;
        private string _name;

        public int Count
        {
            get => _count;
            set => SetProperty(ref _count, value);
        }

        public string Name
        {
            get => _name;
            set
            {
                // One set raises four notifications: a lambda naming this property, a lambda with
                // an explicit this naming another, a plain string, and the parameterless overload,
                // which is expected to use the caller's name, Name.
                _name = value;
                OnPropertyChanged(() => Name);
                OnPropertyChanged(() => this.Count);
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged();
            }
        }

        public string Title => _name;
    }

    class SampleVM : ViewModelBase
    {
        public List<string> Calls { get; } = new();

        public override void OnDisposed()
        {
            base.OnDisposed();
            Calls.Add(nameof(OnDisposed));
        }
    }

    private static List<string> Record(INotifyPropertyChanged source)
    {
        var names = new List<string>();
        source.PropertyChanged += (_, e) => names.Add(e.PropertyName);
        return names;
    }

    [Fact]
    public void PropertyChangedNamesThePropertyOfTheLambdaOrTheGivenOrCallingName()
    {
        var sample = new Sample();
        var names = Record(sample);

        sample.Name = "a";

        Assert.Equal(new[] { "Name", "Count", "Title", "Name" }, names);
    }

    [Fact]
    public void SetPropertyStoresAndNotifiesAlsoWhenTheValueIsUnchanged()
    {
        var sample = new Sample();
        var names = Record(sample);

        // The second assignment stores the same value and is still expected to raise Count.
        sample.Count = 3;
        sample.Count = 3;

        Assert.Equal(3, sample.Count);
        Assert.Equal(new[] { "Count", "Count" }, names);
    }

    [Fact]
    public void DisposeRunsOnDisposedThenRaisesDisposedOnlyOnce()
    {
        var viewModel = new SampleVM();
        viewModel.Disposed += () => viewModel.Calls.Add("Disposed");

        // Calling Dispose twice must run OnDisposed and then the Disposed event, each for the
        // first call only.
        viewModel.Dispose();
        viewModel.Dispose();

        Assert.Equal(new[] { "OnDisposed", "Disposed" }, viewModel.Calls);
        Assert.Equal(typeof(SampleVM).FullName, viewModel.Logger.Name);
    }

    [Fact]
    public void DelegateCommandRunsItsActionWithOrWithoutTheParameter()
    {
        object received = null;
        var ran = false;
        var withParameter = new DelegateCommand(p => received = p);
        var withoutParameter = new DelegateCommand(() => ran = true);

        withParameter.Execute(7);
        // The parameterless action ignores whatever is passed to Execute.
        withoutParameter.Execute("ignored");

        Assert.Equal(7, received);
        Assert.True(ran);
        // With no predicate given, the command is executable even for a null parameter.
        Assert.True(withParameter.CanExecute(null));
    }
}
