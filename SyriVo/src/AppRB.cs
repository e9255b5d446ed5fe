/*
 * Registers a Revit external application that adds a ribbon tab with one analysis panel holding
 * four push buttons, each launching a command class from its own assembly. The constructor hooks
 * assembly resolution so that dependencies are loaded from this assembly's folder. OnStartup
 * configures logging first, then builds every assembly and icon path from one bundle folder under
 * common application data. It then creates the tab and panel and adds the buttons through
 * AddButton. AddButton finds the panel again by TabName and RibbonPanelName, so those two values
 * must stay the same between creating the panel and adding the buttons.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using DorneVex.Utils;
using NLog;

#endregion

namespace SyriVo
{
    public class AppRB : IExternalApplication
    {
        /// <summary>
        /// Null until ConfigureLogger runs in OnStartup, so logging before that point would throw a
        /// NullReferenceException.
        /// </summary>
        private Logger _logger;
        private Uri _xUriLargeImage;
        private Uri _gaUriLargeImage;
        private Uri _caUriLargeImage;
        private string _pltAssemblyPath;
        private Uri _pltImageUri;

        /// <summary>
        /// Used as the URL target of the contextual help attached to every button.
        /// </summary>
        public string HelpLink { get; set; } = "https://support.elroria.example";
        /// <summary>
        /// TabName and RibbonPanelName are used both to create the panel and to find it again in
        /// AddButton.
        /// </summary>
        public string TabName { get; set; } = "ElroRia";
        public string RibbonPanelName { get; set; } = "Analysis";

        /// <summary>
        /// Empty until OnStartup builds the full path; each button group pairs an assembly path
        /// with a start class that Revit instantiates from that assembly when the button is
        /// clicked.
        /// </summary>
        private string _xAssemblyPath = string.Empty;
        private string _xBtnName = "btnElsaFen";
        private string _xBtnDescription = "Detailed Design";
        private string _xStartClass = "ElsaFen.Main";
        private string _xToolTipText = "Starts the ElroRia Add-In for Detailed model analysis.";
        private string _xToolTipLongDescriptionText = "Please ensure that you have set up a Detailed model with enough detail to successfully create an Energy Model via the Analysis tab. i.e. Rooms enclosed by room-bounding elements.";

        private string _gaAssemblyPath = string.Empty;
        private string _gaBtnName = "btnGlazingAnalysis";
        private string _gaBtnDescription = "Thermal Analysis";
        private string _gaStartClass = "ZenmeTec.Main";
        private string _gaToolTipText = "Starts the ElroRia Glazing Analysis Add-In.";
        private string _gaToolTipLongDescriptionText = "Analyze windows and curtain walls in the model to determine an overall U-Factor,\npercentage frame, percentage glazed etc. for the glazed units.";

        private string _caAssemblyPath = string.Empty;
        private string _caBtnName = "btnCarbonAnalysis";
        private string _caBtnDescription = "Carbon Design";
        private string _caStartClass = "ElroRia_CA.Main";
        private string _caToolTipText = "Starts the ElroRia Carbon Design Add-In.";
        private string _caToolTipLongDescriptionText = "Analyze a 'Rooms and Spaces' Energy Model to gain insights into Embodied and Operational Carbon values for the model.";

        private string _pltBtnName = "btnPlatform";
        private string _pltBtnDescription = "Web Platform";
        private string _pltStartClass = "ObnoNix.Main";
        private string _pltToolTipText = "Opens the ElroRia online platform";
        private string _pltToolTipLongDescriptionText = "Opens the ElroRia online platform to review and share projects, reports etc.";

        /// <summary>
        /// Subscribing here, before OnStartup runs, puts the handler in place before any add-in
        /// code needs the bundled dependencies.
        /// </summary>
        public AppRB()
        {
            // Register the assembly resolve handler
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
        }

        public virtual Result OnStartup(UIControlledApplication application)
        {
            // Must come first, because every later statement in this method that logs uses
            // _logger.
            ConfigureLogger();

            // The fragment below starts and ends with a backslash, so plain concatenation gives
            // paths such as commonAppDataPath followed by the fragment and "ElsaFen.dll" without
            // needing Path.Combine.
            string commonAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // Dir for PRODUCTION
            string bundleLocationFragment = "\\Autodesk\\ApplicationPlugins\\ElroRiaPremium.bundle\\Contents\\Source\\";

            _xAssemblyPath = commonAppDataPath + bundleLocationFragment + "ElsaFen.dll";
            // An absolute path becomes a file URI that BitmapImage loads when AddButton sets the
            // large image.
            _xUriLargeImage = new Uri(commonAppDataPath + bundleLocationFragment + "Detailed.ico");

            _gaAssemblyPath = commonAppDataPath + bundleLocationFragment + "ZenmeTec.dll";
            _gaUriLargeImage = new Uri(commonAppDataPath + bundleLocationFragment + "Thermal.ico");

            _caAssemblyPath = commonAppDataPath + bundleLocationFragment + "ElroRia_CA.dll";
            _caUriLargeImage = new Uri(commonAppDataPath + bundleLocationFragment + "FP Carbon Design.ico");

            _pltAssemblyPath = commonAppDataPath + bundleLocationFragment + "ObnoNix.dll";
            _pltImageUri = new Uri(commonAppDataPath + bundleLocationFragment + "Platform.ico");

            _logger.Debug("Button paths set for PRODUCTION:");
            _logger.Debug("X Assembly path: " + _xAssemblyPath);
            _logger.Debug($"X Image path: {_xUriLargeImage}");

            _logger.Debug("GA Assembly path: " + _gaAssemblyPath);
            _logger.Debug($"GA Image path: {_gaUriLargeImage}");

            _logger.Info("Setting up Ribbon Tab, Panel and Buttons...");

            application.CreateRibbonTab(TabName);

            // This reference is kept only to add the separator; AddButton looks up the same panel
            // by name.
            RibbonPanel ribbonPanelAnalysis = application.CreateRibbonPanel(TabName, RibbonPanelName);

            //add the key buttons - f, ga etc.
            AddButton(application, _xAssemblyPath, _xUriLargeImage, _xBtnName, _xBtnDescription, _xStartClass, _xToolTipText, _xToolTipLongDescriptionText);
            // Call order sets the left-to-right order of the buttons on the panel.
            AddButton(application, _gaAssemblyPath, _gaUriLargeImage, _gaBtnName, _gaBtnDescription, _gaStartClass, _gaToolTipText, _gaToolTipLongDescriptionText);
            // The separator added after this call splits the three design buttons from the
            // platform button.
            AddButton(application, _caAssemblyPath, _caUriLargeImage, _caBtnName, _caBtnDescription, _caStartClass, _caToolTipText, _caToolTipLongDescriptionText);

            //add a divider between the main design buttons and the platform
            ribbonPanelAnalysis.AddSeparator();

            //add the platform button
            AddButton(application, _pltAssemblyPath, _pltImageUri, _pltBtnName, _pltBtnDescription, _pltStartClass, _pltToolTipText, _pltToolTipLongDescriptionText);

            _logger.Info("Ribbon button set up: Success\n\n\n");
            // Any exception thrown before this point leaves the add-in without a reported result.
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Nothing is released on shutdown, and the assembly resolve handler stays subscribed.
            return Result.Succeeded;
        }

        #region Protected methods
        protected void AddButton(
            UIControlledApplication application,
            string assemblyPath,
            Uri uriLargeImage,
            string buttonName,
            string buttonDescription,
            string startClass,
            string tooltipText,
            string longDescription)
        {
            // Takes the first panel on the tab whose name matches. If none is found, it creates
            // one, so AddButton also works when the panel was not made beforehand.
            RibbonPanel ribbonPanel = application.GetRibbonPanels(TabName).FirstOrDefault(i => i.Name == RibbonPanelName);

            if (ribbonPanel == null)
            {
                ribbonPanel = application.CreateRibbonPanel(TabName, RibbonPanelName);
            }

            PushButtonData buttonData = new PushButtonData(buttonName, buttonDescription, assemblyPath, startClass);
            // AddItem returns a RibbonItem, and the cast gives null when it is not a PushButton.
            // In that case the tooltip, help and icon are left unset.
            var pushButton = ribbonPanel.AddItem(buttonData) as PushButton;

            if (pushButton == null)
                return;
            pushButton.ToolTip = tooltipText;

            pushButton.LongDescription = longDescription;

            var contextHelp = new ContextualHelp(ContextualHelpType.Url, HelpLink);
            pushButton.SetContextualHelp(contextHelp);

            // The icon is set last, after the tooltip and help are already in place.
            pushButton.LargeImage = new BitmapImage(uriLargeImage);
        }
        #endregion

        private void ConfigureLogger()
        {
            var assemblies = new List<Assembly>
            {
                Assembly.GetAssembly(GetType()),
            };
            // Passes this add-in's own assembly, at debug level, so that GetCurrentClassLogger
            // below returns a logger covered by that configuration.
            Logging.Configure("ElroRia_Performance", "FenestraPlugin", LogLevel.Debug, assemblies);
            _logger = LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// The runtime calls this when normal probing fails to find an assembly. The two named
        /// libraries are matched by substring of the full display name, for example
        /// "System.Text.Json, Version=..., Culture=neutral". They are then loaded from this
        /// assembly's folder, whatever version was asked for.
        /// </summary>
        private Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            // Get the directory where the executing assembly is located
            var assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Explicitly handle the resolution of System.Text.Json.dll and System.Runtime.CompilerServices.Unsafe.dll
            if (args.Name.Contains("System.Text.Json"))
            {
                // Revit may hold its own copy of these libraries, so loading from this add-in's
                // folder pins the copy shipped beside it.
                var assemblyPath = Path.Combine(assemblyDirectory, "System.Text.Json.dll");

                return Assembly.LoadFrom(assemblyPath);
            }

            if (args.Name.Contains("System.Runtime.CompilerServices.Unsafe"))
            {
                var assemblyPath = Path.Combine(assemblyDirectory, "System.Runtime.CompilerServices.Unsafe.dll");

                return Assembly.LoadFrom(assemblyPath);
            }

            // Fallback mechanism if specific assemblies are not handled / not available
            var fallbackAssemblyPath = Path.Combine(assemblyDirectory, new AssemblyName(args.Name).Name + ".dll");
            if (File.Exists(fallbackAssemblyPath))
            {
                return Assembly.LoadFrom(fallbackAssemblyPath);
            }

            // Returning null lets other handlers or the runtime's own failure handling take over.
            return null; // Allow default resolution to occur
        }
    }
}
