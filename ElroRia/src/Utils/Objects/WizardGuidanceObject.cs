/*
 * Holds the guidance content for a setup wizard step: a header, body text, and a list of captioned
 * images for an image slider.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace ElroRia.Utils.Objects
{
    public class WizardGuidanceObject
    {
        public string GuidanceHeader { get; set; }

        public List<WizardImageSliderObject> GuidanceImages { get; set; }

        public string GuidanceBody { get; set; }
    }

    /// <summary>
    /// Each slider image pairs a caption with a BitmapImage source.
    /// </summary>
    public class WizardImageSliderObject
    {
        public string Header { get; set; }

        public BitmapImage Source { get; set; }
    }
}
