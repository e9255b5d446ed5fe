#pragma warning disable CS1591

using System.Linq;

namespace GlassDatabase.View {
    
    
    /// <summary>
    /// GlassDetailsView
    /// </summary>
    public partial class GlassDetailsView : DorneVex.Base.WindowBase {
        public static readonly System.Windows.DependencyProperty GlassProperty = 
            System.Windows.DependencyProperty.Register(nameof(Glass), typeof(DorneVex.Model.GlassModel), typeof(GlassDetailsView));
        
        public static readonly System.Windows.DependencyProperty AllRegionsProperty = 
            System.Windows.DependencyProperty.Register(nameof(AllRegions), typeof(System.Collections.Generic.List<string>), typeof(GlassDetailsView));
        
        public static readonly System.Windows.DependencyProperty ProductRegionsProperty = 
            System.Windows.DependencyProperty.Register(nameof(ProductRegions), typeof(System.Collections.Generic.List<string>), typeof(GlassDetailsView));

        public static readonly System.Windows.DependencyProperty PerformanceUnitProperty = 
            System.Windows.DependencyProperty.Register(nameof(PerformanceUnit), typeof(string), typeof(GlassDetailsView));

        /// <summary>
        /// Glass
        /// </summary>
        public DorneVex.Model.GlassModel Glass
        {
            get
            {
                return ((DorneVex.Model.GlassModel)(this.GetValue(GlassProperty)));
            }
            set
            {
                this.SetValue(GlassProperty, value);
            }
        }

        public System.Collections.Generic.List<string> AllRegions
        {
            get
            {
                return ((System.Collections.Generic.List<string>)(this.GetValue(AllRegionsProperty)));
            }
            set
            {
                this.SetValue(AllRegionsProperty, value);
            }
        }

        public System.Collections.Generic.List<string> ProductRegions
        {
            get
            {
                return ((System.Collections.Generic.List<string>)(this.GetValue(ProductRegionsProperty)));
            }
            set
            {
                this.SetValue(ProductRegionsProperty, value);
            }
        }

        public string PerformanceUnit {
            get
            {
                return (string)(this.GetValue(PerformanceUnitProperty));
            }
            set
            {
                this.SetValue(PerformanceUnitProperty, value);
            }
        }

        public GlassDetailsView() {
            this.InitializeComponent();
            Loaded += GlassDetailsView_Loaded;
            Owner = DorneVex.StaticInit.MainView;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            PerformanceUnit = DorneVex.Utils.FPConvert.IsMetric ? "W/(m²K)" : "BTU/ft² hr";
        }

        private void GlassDetailsView_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (AllRegions == null) {
                AllRegions = new System.Collections.Generic.List<string>();
            }

            var productRegions = new System.Collections.Generic.List<string>();
            foreach (var region in AllRegions) {
                if (Glass.regions.Any(i => region.Contains(i))) {
                    productRegions.Add(region);
                }
            }
            ProductRegions = productRegions;
        }

        private void ButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e) {
            Close();
        }

        private void ContactInfoTxt_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            OpenLink(Glass?.contact_info);
        }

        private void ProductUrlTxt_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (sender is System.Windows.FrameworkElement element) {
                if (element.DataContext is DorneVex.Model.ProductUrl productUrl) {
                    OpenLink(productUrl.url);
                }
            }
        }

        private static void OpenLink(string link) {
            if (!System.Uri.TryCreate(link?.Trim(), System.UriKind.Absolute, out var uri)) {
                return;
            }
            if (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps && uri.Scheme != System.Uri.UriSchemeMailto) {
                return;
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo() { FileName = uri.AbsoluteUri, UseShellExecute = true });
        }
    }
}

#pragma warning restore CS1591
