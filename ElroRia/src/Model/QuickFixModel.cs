/*
 * One family type in the quick fix list: the type, the analytical properties it has (or a "none"
 * text), the elements of that type, and whether it is selected and fixed.
 */
using System.Collections.Generic;
using DorneVex.Base;

namespace ElroRia.Model
{
    public class QuickFixModel : BindableBase
    {
        private string _analyticalPropertyName;
        private bool _isSelected;
        private bool _isFixed;

        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public List<int> ElementsIds { get; set; }

        public string AnalyticalPropertyName
        {
            get => _analyticalPropertyName;
            set { _analyticalPropertyName = value; OnPropertyChanged(() => AnalyticalPropertyName); }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
        }

        public bool IsFixed
        {
            get => _isFixed;
            set { _isFixed = value; OnPropertyChanged(() => IsFixed); }
        }
    }
}
