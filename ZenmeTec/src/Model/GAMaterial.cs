/*
 * Holds a material's user-assigned thermal data (category, R and U values, glazing properties) and
 * raises change notifications for data binding. Category drives IsGlazed and MarkedAsFrame through
 * SetCategory. Setting Category, R_Value, U_Value or a different AnalyticalProperty saves the
 * material through PersistenceUtils.SaveMaterial and raises MaterialAssigned, but only when the
 * model name is non-null. The TempMaterial constructor restores saved state through private
 * helpers that bypass saving, so loading never writes back. Public R and U accessors pass the
 * stored fields through SetOrGetR_Value or SetOrGetU_Value, while the _Metric properties expose
 * the raw fields with no conversion, saving or notification.
 */
using DorneVex.Model;
using ZenmeTec.Persistance;
using ZenmeTec.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using static ZenmeTec.Persistance.PersistenceUtils;

namespace ZenmeTec.Model
{
    public class GAMaterial : INotifyPropertyChanged
    {
        /// <summary>
        /// Suffix appended to display text when the material is marked as frame; the empty constant
        /// is used otherwise.
        /// </summary>
        private const string MARKED_AS_FRAME = " (Frame)";
        private const string NOT_MARKED_AS_FRAME = "";

        private string _modelName = string.Empty;
        private Constants.MaterialCategory _category;
        private GlassModel _glazing = new GlassModel();

        private bool _isGlazed;

        private double _r_value;
        private double _u_value;

        public event PropertyChangedEventHandler? PropertyChanged;
        public event MaterialAssignedHandler MaterialAssigned;


        /// <summary>
        /// Leaves Id, Name and category at their defaults; _modelName stays at its empty-string
        /// initialiser, so setters still save.
        /// </summary>
        public GAMaterial()
        {
            _glazing = new GlassModel();
        }

        /// <summary>
        /// Assigns _category directly without SetCategory, so IsGlazed keeps its default false and
        /// no notifications are raised.
        /// </summary>
        public GAMaterial(int id, string name, string modelName)
        {
            Id = id;
            Name = name;
            _glazing = new GlassModel();
            _category = Constants.MaterialCategory.None; 
            MarkedAsExcluded = false;
            MarkedAsFrame = false;
            _modelName = modelName;
        }
        public GAMaterial(ZenmeTec.Persistance.TempMaterial m)
        {
            Id = m.Id;
            Name = m.Name;
            // A missing glazing model is replaced so SHG and AnalyticalProperty never read a null
            // _glazing.
            _glazing = m.GlazingProperties ?? new GlassModel();
            _modelName = m.ModelName;

            // Uses private helpers so restoring a saved material neither saves again nor raises
            // MaterialAssigned; SetCategory still raises IsGlazed and IsSolid notifications.
            SetCategory(m.Category);
            SetR_andU_Values(m.R_Value, m.U_Value);          
        }

        public GlassModel AnalyticalProperty
        {
            get { return _glazing; }
            set
            {
                // Null is ignored, and a model with the same _id as the current one is a no-op. A
                // new model copies its uv straight into _u_value, bypassing the U_Value setter,
                // then saves once.
                if(value is not null && value._id != _glazing._id)
                {
                    _glazing = value;
                    _u_value = _glazing.uv;
                    SaveToCache();
                    OnPropertyChanged(nameof(AnalyticalProperty));
                    OnPropertyChanged(nameof(U_Value));
                    OnPropertyChanged(nameof(SHG));
                }
            }
        }

        /// <summary>
        /// Derived from the glazing model, so LiteDB doesn't store it.
        /// </summary>
        [LiteDB.BsonIgnore]
        public double SHG
        {
            get
            {
                if(_glazing.shgc is null)
                {
                    return 0.0D;
                }
                // Mean of the shgc values; an empty but non-null list makes Average throw
                // InvalidOperationException.
                return _glazing.shgc.Average(v=>v.value); 
            }
        }

        public string ModelName { get => _modelName; set => _modelName = value; }

        public int Id { get; private set; }


        /// <summary>
        /// The name serves as the LiteDB document id.
        /// </summary>
        [LiteDB.BsonId]
        public string Name { get; private set; }

        public bool MarkedAsFrame { get; set; }
        public string MarkedAsFrameText
        {
            get
            {
                if (!MarkedAsFrame)
                {
                    return NOT_MARKED_AS_FRAME;
                }

                return MARKED_AS_FRAME;
            }
        }
        public bool MarkedAsExcluded { get; set; }
        public bool IsGlazed
        {
            get
            {
                return _isGlazed;
            }
            set
            {
                _isGlazed = value;

                OnPropertyChanged(nameof(IsGlazed));
                OnPropertyChanged(nameof(IsSolid));
            }
        }
        public bool IsSolid => !IsGlazed;
        public Constants.MaterialCategory Category
        {
            get { return _category; }
            // No equality check, so reassigning the same category still saves and raises
            // MaterialAssigned; no PropertyChanged is raised for Category itself.
            set
            {
                _category = value;
                SetCategory();
                SaveToCache();
            }
        }
        public List<Constants.MaterialCategory> Categories => Enum.GetValues(typeof(Constants.MaterialCategory)).Cast<Constants.MaterialCategory>().ToList();
        public double R_Value
        {
            get
            {
                return _r_value.SetOrGetR_Value(getString: false);
            }
            set
            {
                // Converts the incoming value with SetOrGetR_Value and getString true, compares
                // that with the stored field and stores it; the getter applies it with
                // getString false.
                var converted = value.SetOrGetR_Value(getString: true);
                if (_r_value != converted)
                {
                    _r_value = converted;
                    SaveToCache();
                    OnPropertyChanged(nameof(R_Value));
                }
            }
        }
        public double U_Value
        {
            get
            {
                return _u_value.SetOrGetU_Value(getString: false);

            }
            set
            {
                // Same pattern as R_Value: convert with SetOrGetU_Value and getString true,
                // compare, store, save, notify.
                var converted = value.SetOrGetU_Value(getString: true);
                if (_u_value != converted)
                {
                    _u_value = converted;
                    SaveToCache();
                    OnPropertyChanged(nameof(U_Value));
                }
            }
        }
        /// <summary>
        /// Excluded counts as assigned whatever its values, None never does, and every other
        /// category needs a non-zero U or R as returned by the converting getters.
        /// </summary>
        public bool IsAssigned
        {
            get
            {
                var hasValue = false;

                if(Category == Constants.MaterialCategory.Excluded)
                {
                    hasValue = true;
                }else if(Category == Constants.MaterialCategory.None)
                {
                }else if(U_Value != 0.0D || R_Value != 0.0D)
                {
                    hasValue = true;
                }

                return hasValue;
            }
        }
        public double U_Value_Metric
        {
            get { return _u_value; }
            set { _u_value = value; }
        }
        public double R_Value_Metric
        {
            get { return _r_value; }
            set { _r_value = value; }
        }

        private void SetCategory(Constants.MaterialCategory category)
        {
            _category = category;
            SetCategory();
        }
        private void SetR_andU_Values(double r_value, double u_value)
        {
            _r_value = r_value;
            _u_value = u_value;
        }
        /// <summary>
        /// Frame, Divider, Transom and Mullion set MarkedAsFrame; only GlazedUnit sets IsGlazed.
        /// MarkedAsFrame is a plain auto-property, so changing it raises no notification.
        /// </summary>
        private void SetCategory()
        {
            switch (_category)
            {
                case Constants.MaterialCategory.None:
                    IsGlazed = false;
                    MarkedAsFrame = false;
                    break;
                case Constants.MaterialCategory.GlazedUnit:
                    IsGlazed = true;
                    MarkedAsFrame = false;
                    break;
                case Constants.MaterialCategory.SolidUnit:
                    IsGlazed = false;
                    MarkedAsFrame = false;
                    break;
                case Constants.MaterialCategory.Frame:
                    IsGlazed = false;
                    MarkedAsFrame = true;
                    break;
                case Constants.MaterialCategory.Divider:
                    IsGlazed = false;
                    MarkedAsFrame = true;
                    break;
                case Constants.MaterialCategory.Transom:
                    IsGlazed = false;
                    MarkedAsFrame = true;
                    break;
                case Constants.MaterialCategory.Mullion:
                    IsGlazed = false;
                    MarkedAsFrame = true;
                    break;
                case Constants.MaterialCategory.Excluded:
                    IsGlazed = false;
                    MarkedAsFrame = false;
                    break;
            }
        }
        private void OnPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
        private void SaveToCache()
        {
            // A null model name, possible when a TempMaterial carried none, skips both the save
            // and the MaterialAssigned event.
            if (_modelName is not null)
            {
                PersistenceUtils.SaveMaterial(this);
                MaterialAssigned?.Invoke(this, new EventArgs());
            }; 
        }
        /// <summary>
        /// Signature of the MaterialAssigned event, passing the material that was saved.
        /// </summary>
        public delegate void MaterialAssignedHandler(GAMaterial m, EventArgs e);
    }
}
