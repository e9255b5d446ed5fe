/*
 * Decides whether the active document may be used under the current licence. No licence data
 * refuses, a non-trial licence allows, and a trial licence allows only documents whose marker Guid
 * is among the licence's test-model Guids. A refused trial user is offered the sample-model
 * download before the refusal is logged.
 */
using NLog;
using Autodesk.Revit.DB;
using DorneVex.UserManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Common_Revit.Utils.TrialLicence
{
    public class Trial
    {
        /// <summary>
        /// Asks whether to download the sample models; the trial refuses the model whatever the answer.
        /// </summary>
        public static Func<bool> OfferSampleModels { get; set; } = () =>
            MessageBox.Show("Trial License is limited to the Sample Models provided. Do you wish to download the sample models?", "Download Sample Models", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;

        public static bool CheckForTrial(Logger log)
        {
            if (UserInfoUtility.Instance.LicenseData == null)
            {
                return false;
            }
            bool isTrial = UserInfoUtility.Instance.LicenseData.trial;
            log.Debug(isTrial ? "User logged as TRIAL" : "User logged as NOT TRIAL");
            if (!isTrial) { return true; }
            List<string> trialModelGuids = UserInfoUtility.Instance.LicenseData.test_models.guids;
            // Reads the marker without writing one, so an unmarked document gives Guid.Empty.
            Guid guidFromDoc = ProjectMarker.Get(Guid.Empty);
            // Guid.Parse throws FormatException on a malformed list entry, and nothing here
            // catches it.
            if (trialModelGuids.Select(s => Guid.Parse(s)).Any(guid => guidFromDoc.Equals(guid)))
            {
                return true;
            }
            else
            {
                if (OfferSampleModels())
                {
                    // UseShellExecute opens the link with the system's default handler.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = UserInfoUtility.Instance.LicenseData.test_models.download_link, UseShellExecute = true });
                }
                log.Error($"Trial version.The project Guid is {guidFromDoc}");
                return false;
            }
        }

    }
}
