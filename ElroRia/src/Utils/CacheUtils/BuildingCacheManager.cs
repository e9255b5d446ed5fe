/*
 * Keeps the exported building (ModelDX) of a document and energy model in a .tornevio file. A
 * document opened from a file (AppInit.OpenedDocumentName) is read from and written to that file.
 */
namespace ElroRia.Utils.CacheUtils
{
    using System.Linq;
    using DorneVex;
    using DorneVex.Base;
    using ElroRia.Model.DX;

    public class BuildingCacheManager : CacheBase<BuildingCacheManager, ModelDX>
    {
        private const string Extension = ".tornevio";

        public override string CacheFileName => string.IsNullOrEmpty(AppInit.Instance.OpenedDocumentName)
            ? $"{AppInit.Instance.CachePath}\\{StaticInit.DocumentTitle}-{StaticInit.EnergyModelID}{Extension}"
            : AppInit.Instance.OpenedDocumentName;

        /// <summary>
        /// Deletes the exports of the current document that belong to other energy models, as
        /// TemporaryCacheManager.CleanUpCache does for its files. Returns true when the cache folder
        /// is missing or at least one file was deleted, false when a delete fails.
        /// </summary>
        public bool CleanUpCache()
        {
            if (!System.IO.Directory.Exists(AppInit.Instance.CachePath))
            {
                return true;
            }

            var removableFiles = System.IO.Directory.GetFiles(AppInit.Instance.CachePath)
                .Where(i => System.IO.Path.GetExtension(i) == Extension && System.IO.Path.GetFileNameWithoutExtension(i) == $"{StaticInit.DocumentTitle}-{i.GetEnergyModelFromFileName()}")
                .Where(i => !i.Contains(StaticInit.EnergyModelID.ToString()))
                .ToList();

            try
            {
                foreach (var item in removableFiles)
                {
                    System.IO.File.Delete(item);
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return removableFiles.Any();
        }
    }
}
