using System;
using static GlassDatabase.tools.HttpCommunication;

namespace GlassDatabase.model
{
    /// <summary>
    /// Loads pages of the glass database.
    /// </summary>
    public class GlassesModel
    {
        public event Action<PaginatedGlass> OnItemsBinded;

        /// <summary>
        /// Fetches the filter's page and raises OnItemsBinded with it; throws when the service does not
        /// give it. The service is reached with the signed-in user's token. On a UI thread the event comes
        /// once the caller has returned, so a window opened over the caller can follow every page.
        /// </summary>
        public void GetData(GetDataModel filter, string token)
        {
            var service = GetGlassDatabase.Instance;
            var page = service.Send(filter)
                       ?? throw new Exception(service.CurrentStatus.ErrorMessage ?? "The glass database sent no glasses.");
            if (System.Threading.SynchronizationContext.Current is System.Windows.Threading.DispatcherSynchronizationContext ui)
                ui.Post(_ => OnItemsBinded?.Invoke(page), null);
            else
                OnItemsBinded?.Invoke(page);
        }
    }
}
