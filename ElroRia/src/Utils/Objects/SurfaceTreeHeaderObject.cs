/*
 * Carries the data for a surfaces tree header: its text, warning level and warning text, plus
 * IsMainNode, which TreeViewHeaderTemplateSelector uses to pick the main or sub node template.
 */
using DorneVex.Base;
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.Objects
{
    public class SurfaceTreeHeaderObject : BindableBase
    {
        //PROPERTIES=========================
        public string HeaderText { get; set; }

        public bool IsMainNode { get; set; } = false;

        private WarningLevelEnum _warningLevel;
        /// <summary>
        /// WarningLevel is the only property that raises a change notification. Later changes to
        /// HeaderText, IsMainNode or WarningText do not notify bindings.
        /// </summary>
        public WarningLevelEnum WarningLevel
        {
            get
            {
                return _warningLevel;
            }
            set
            {
                _warningLevel = value;
                OnPropertyChanged(() => WarningLevel);
            }
        }

        public string WarningText { get; set; }
    }
}
