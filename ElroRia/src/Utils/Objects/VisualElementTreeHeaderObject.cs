/*
 * Adds a visibility flag, which raises change notifications, to a tree header. Because it is a
 * SurfaceTreeHeaderObject, the header and warnings tree selectors treat it as a header.
 */
namespace ElroRia.Utils.Objects
{
    public class VisualElementTreeHeaderObject : SurfaceTreeHeaderObject
    {
        //FIELDS=========================
        private bool _isElementVisible;

        public bool IsElementVisible
        {
            get
            {
                return _isElementVisible;
            }
            set
            {
                _isElementVisible = value;
                OnPropertyChanged(() => IsElementVisible);
            }
        }
    }
}
