/*
 * Checks NavigationService's type lookup: creating the most derived class that replaces a
 * requested type, pairing a view model with its view by name, and navigation that builds the view
 * model from arguments. The namespaces after the test class are fixtures: Shared holds the
 * requested base types, AddIn and Special derive from them, and each View namespace holds views
 * named to pair with the view models, as ReportVM with ReportView.
 */
using DorneVex.Base;
using DorneVex.Utils;
using Tests.DorneVex.NavigationSamples.Shared.ViewModel;
using Xunit;
using AddIn = Tests.DorneVex.NavigationSamples.AddIn;

namespace Tests.DorneVex
{
    public class UiNavigationTests
    {
        /// <summary>
        /// NavigationService is a process-wide singleton, so each test resets the assemblies it
        /// searches: this test assembly as local, the service's own assembly as global and no
        /// overall assembly.
        /// </summary>
        private static NavigationService Service()
        {
            var service = NavigationService.Instance;
            service.LocalAssembly = typeof(UiNavigationTests).Assembly;
            service.GlobalAssembly = typeof(NavigationService).Assembly;
            service.OverallAssembly = null;
            return service;
        }

        [Fact]
        public void CreatesTheMostDerivedClassOfTheRequestedName()
        {
            var service = Service();

            // Special.Reader derives from AddIn.Reader, which derives from Shared.Reader, so the
            // deepest subclass is expected; an abstract Tool yields its concrete AddIn subclass,
            // and a type with no subclass is built as is.
            Assert.IsType<NavigationSamples.Special.ViewModel.Reader>(service.CreateLocalObjectInstance<Reader>());
            Assert.IsType<AddIn.ViewModel.Tool>(service.CreateLocalObjectInstance<Tool>());
            Assert.IsType<Unreplaced>(service.CreateLocalObjectInstance<Unreplaced>());
        }

        [Fact]
        public void FindsTheViewByNamePreferringTheMatchingViewNamespace()
        {
            var service = Service();

            // Shared.View also has a ReportView and AddIn.View a DetailsView; each view model must
            // pair with the view of its own side, and OrphanVM has no view at all.
            Assert.Equal(typeof(AddIn.View.ReportView), service.FindViewType(typeof(AddIn.ViewModel.ReportVM)));
            Assert.Equal(typeof(NavigationSamples.Shared.View.DetailsView), service.FindViewType(typeof(DetailsVM)));
            Assert.Null(service.FindViewType(typeof(OrphanVM)));
        }

        [Fact]
        public void NavigateBuildsTheReplacingViewModelWithTheArgumentsAndAppliesTheOptionsOnce()
        {
            var service = Service();
            object validated = null;
            service.Options.NavigateAsDialog = true;
            // The validation callback records the view model and returns false; the test then
            // expects no ReportView to have been built and both options to be reset after this one
            // navigation.
            service.Options.ShowValidationFunc = vm => { validated = vm; return false; };

            var report = service.Navigate<ReportVM>("north");

            var replaced = Assert.IsType<AddIn.ViewModel.ReportVM>(report);
            Assert.Equal("north", replaced.Argument);
            Assert.Same(report, validated);
            Assert.Equal(0, AddIn.View.ReportView.Created);
            Assert.False(service.Options.NavigateAsDialog);
            Assert.Null(service.Options.ShowValidationFunc);
        }

        [Fact]
        public void NavigateReturnsNullWhenTheViewModelHasNoView()
        {
            // The arguments 5 and true fit only the (int, bool) constructor, so LastCount becomes
            // 5 rather than -1, and the result is null because no view exists.
            Assert.Null(Service().Navigate<OrphanVM>(new object[] { 5, true }));
            Assert.Equal(5, OrphanVM.LastCount);
        }
    }
}

namespace Tests.DorneVex.NavigationSamples.Shared.ViewModel
{
    public class Reader { }

    public abstract class Tool { }

    public class Unreplaced { }

    public abstract class ReportVM : ViewModelBase
    {
        public string Argument { get; protected set; }
    }

    public class DetailsVM : ViewModelBase { }

    public class OrphanVM : ViewModelBase
    {
        /// <summary>
        /// Records which constructor ran, so the navigation test can see the overload chosen from
        /// the argument types.
        /// </summary>
        public static int LastCount;

        public OrphanVM(int count, bool flag) => LastCount = count;

        public OrphanVM(int count, string text) => LastCount = -1;
    }
}

namespace Tests.DorneVex.NavigationSamples.Shared.View
{
    public class ReportView { }

    public class DetailsView { }
}

namespace Tests.DorneVex.NavigationSamples.AddIn.ViewModel
{
    public class Reader : Shared.ViewModel.Reader { }

    public class Tool : Shared.ViewModel.Tool { }

    public class ReportVM : Shared.ViewModel.ReportVM
    {
        public ReportVM(string argument) => Argument = argument;
    }
}

namespace Tests.DorneVex.NavigationSamples.AddIn.View
{
    public class ReportView
    {
        /// <summary>
        /// Counts constructions so a test can assert that the view was never created.
        /// </summary>
        public static int Created;

        public ReportView() => Created++;
    }

    public class DetailsView { }
}

namespace Tests.DorneVex.NavigationSamples.Special.ViewModel
{
    public class Reader : AddIn.ViewModel.Reader { }
}
