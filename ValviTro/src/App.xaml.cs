/*
 * Boots the desktop app. The constructor fills shared static settings, creates the cache folder,
 * sets up logging and an empty building model, and then the Startup handler shows a splash dialog
 * for picking a project. The splash view model reports its outcome through the DocumentOpened
 * callback, which can shut the app down, close the splash or show a message. Once the modal splash
 * returns, the main window gets a fresh MainVM and is shown, and its Loaded event closes the
 * splash. Constructor order matters because later steps read values that earlier steps set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using DorneVex;
using DorneVex.Utils;
using DorneVex.Utils.CacheUtils;
using ElroRia.Model;
using ElroRia.Utils.BuildingAnalyze;
using ElroRia.View;
using ValviTro.View;
using ValviTro.ViewModel;
using NLog;

namespace ValviTro
{
	public partial class App : Application
	{
		private SplashscreenView _splashScreen;
		private ElroRia.View.MainView _mainWindow;
		private static Logger _logger;
		private LicenseUtils LicenseUtils;
		public App()
		{
			// Must run first, because CachePath below and the logger's cache folder name are both
			// read from the AppInit.Instance created here.
			SetInit();
			// Must run before ConfigureLogger, which reads LocalAssembly to list the referenced
			// assemblies to log.
			SetNavigationAssemblies();
			if (!Directory.Exists(AppInit.Instance.CachePath)) Directory.CreateDirectory(AppInit.Instance.CachePath);
			ConfigureLogger();
			Startup += App_Startup;
			StaticBuildingData.Building = new FPBuildingModel();
		}

		private void App_Startup(object sender, StartupEventArgs e)
		{
			_mainWindow = new ElroRia.View.MainView { IsStandalone = true };
			Current.MainWindow = _mainWindow;
			var splashScreenVm = new SplashscreenVM();
			_splashScreen = new SplashscreenView
			{
				DataContext = splashScreenVm
			};
			// Any status other than the three named ones falls through to the error message.
			splashScreenVm.DocumentOpened = (success) =>
			{
				if (success == ElroRia.Utils.Enums.DocumentOpenStatusEnum.CloseAppOpenProject)
				{
					_mainWindow = null;
					Current.Shutdown();
				}
				else if (success == ElroRia.Utils.Enums.DocumentOpenStatusEnum.OpenMainWindow)
					_splashScreen.Close();
				else if (success == ElroRia.Utils.Enums.DocumentOpenStatusEnum.NotSupported)
					MessageBox.Show("The file format is not supported.", "Warning", MessageBoxButton.OK,
						MessageBoxImage.Warning);
				else
					MessageBox.Show("We can not open and extract the file.", "Please check your logs",
						MessageBoxButton.OK, MessageBoxImage.Error);
			};
			// ShowDialog blocks until the splash closes, so the main window is set up only after
			// that.
			_splashScreen.ShowDialog();
			if (_mainWindow == null) return;
			OpenMainWindow();
		}

		private void OpenMainWindow()
		{
			var mainVm = new MainVM();
			_mainWindow.DataContext = mainVm;
			mainVm.Initialize();
			_mainWindow.Loaded += Main_Loaded;
			_mainWindow.Show();
		}

		private void Main_Loaded(object sender, RoutedEventArgs e)
		{
			_splashScreen.Close();
		}

		#region Logger

		private void SetInit()
		{
			AppInit.Instance = new AppInit();
			NavigationService.Instance.VersionType = " beta";
			StaticInit.CurrentVendor = FPModelConstants.VendorNames.Teldevex.ToString();
		}

		private void SetNavigationAssemblies()
		{
			NavigationService.Instance.LocalAssembly = Assembly.GetAssembly(GetType());
			// If no referenced assembly is named ElroRia, GlobalAssembly is not assigned here and
			// OverallAssembly copies whatever it already holds.
			var baseAssembly = NavigationService.Instance.LocalAssembly?.GetReferencedAssemblies()
				.FirstOrDefault(i => i.Name == "ElroRia");
			if (baseAssembly != null)
				NavigationService.Instance.GlobalAssembly = Assembly.Load(baseAssembly);
			NavigationService.Instance.OverallAssembly = NavigationService.Instance.GlobalAssembly;
			// Because this runs after SetInit, it replaces the " beta" set there.
			NavigationService.Instance.VersionType = " RC";
			StaticInit.CurrentVendor = FPModelConstants.VendorNames.Teldevex.ToString();
			StaticInit.RevitApiVersion = 2023;
		}

		private void ConfigureLogger()
		{
			var entryAssemblyName = NavigationService.Instance.LocalAssembly.GetReferencedAssemblies()
				.Where(i => i.Name == "DorneVex" || i.Name == "DorneVex_22" || i.Name == "ElroRia" || i.Name == "GlassDatabase").ToList();
			// The app's own assembly is always included, and the named referenced assemblies are
			// loaded and added after it.
			List<Assembly> loggerAssemblies = new List<Assembly> {NavigationService.Instance.LocalAssembly};
			foreach (var assemblyName in entryAssemblyName) loggerAssemblies.Add(Assembly.Load(assemblyName));
			var appSettings = ApplicationSettingsCacheManager.Instance.GetCache();
			// Info is kept when no settings are cached, and any cached setting other than Debug
			// also maps to Info.
			LogLevel logLevel= LogLevel.Info;
			if (appSettings != null) logLevel = appSettings.LoggerSettings == DorneVex.Enums.LoggerSettingsEnum.Debug
				? LogLevel.Debug
				: LogLevel.Info;
			Logging.Configure(AppInit.Instance.CacheFolderName, "TeldevexPlugin", logLevel, loggerAssemblies);
			_logger = LogManager.GetCurrentClassLogger();
			_logger.Info("Logging config complete.");
		}
		#endregion
	}
}
