/*
 * Classes that XmlSerializer maps to and from gbXML construction data. The root reads a mixed
 * sequence of constructions, layers, materials and window types, and the nested classes supply
 * their child elements, attributes and text values. Properties marked XmlAttribute become
 * attributes, XmlText properties become the element's text, and unmarked public read-write
 * properties become child elements named after the property. A separate set of plain classes
 * below, with no serializer attributes, describes window types under a Data root and shares no
 * code with the nested set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Common_Revit.Model.ConstructionsModel
{
    /// <summary>
    /// The XML types are nested here, so the nested root is named ConstructionsXml.gbXML and is a
    /// different class from the top-level gbXML further down.
    /// </summary>
    public class ConstructionsXml
    {
        /// <summary>
        /// Tells which element each entry of gbXMLMaterial.Items came from; its values must line up
        /// with the element names listed on Items, and IncludeInSchema = false keeps the enum out
        /// of any generated schema.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema = false)]
        public enum ItemsChoiceType
        {

            /// <summary>
            /// Each value is matched to an element name, not to its position, so the order of the
            /// values has no effect on the XML.
            /// </summary>
            Conductivity,

            Density,

            Description,

            Name,

            /// <summary>
            /// The element name contains a hyphen, which is not valid in a C# identifier, so
            /// XmlEnum maps it to Rvalue.
            /// </summary>
            [System.Xml.Serialization.XmlEnumAttribute("R-value")]
            Rvalue,

            SpecificHeat,

            Thickness,
        }


        [System.Xml.Serialization.XmlRootAttribute("gbXML")]
        public partial class gbXML
        {

            /// <summary>
            /// On read, each Construction, Layer, Material or WindowType child becomes an instance
            /// of the class named beside it, kept in document order in one object array, so callers
            /// must type-test each entry; child elements with other names are not bound to this
            /// array.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("Construction", typeof(gbXMLConstruction))]
            [System.Xml.Serialization.XmlElementAttribute("Layer", typeof(gbXMLLayer))]
            [System.Xml.Serialization.XmlElementAttribute("Material", typeof(gbXMLMaterial))]
            [System.Xml.Serialization.XmlElementAttribute("WindowType", typeof(gbXMLWindowType))]
            [System.Xml.Serialization.XmlElementAttribute("Items")]
            public object[] Items { get; set; }
        }

        public partial class gbXMLConstruction
        {

            /// <summary>
            /// Name, Description, Absorptance, Roughness, Cost, LayerId and U-value are child
            /// elements, while id and surfaceType are attributes.
            /// </summary>
            private string nameField;

            private string descriptionField;

            private gbXMLConstructionAbsorptance absorptanceField;

            private gbXMLConstructionRoughness roughnessField;

            private gbXMLConstructionCost costField;

            /// <summary>
            /// Holds a single layer reference whose layerIdRef names a Layer by its id; the id is
            /// only stored here, not resolved to a layer.
            /// </summary>
            private gbXMLConstructionLayerId layerIdField;

            private gbXMLConstructionUvalue uvalueField;

            private string idField;

            private string surfaceTypeField;

            public string Name
            {
                get
                {
                    return nameField;
                }
                set
                {
                    nameField = value;
                }
            }

            public string Description
            {
                get
                {
                    return descriptionField;
                }
                set
                {
                    descriptionField = value;
                }
            }

            public gbXMLConstructionAbsorptance Absorptance
            {
                get
                {
                    return absorptanceField;
                }
                set
                {
                    absorptanceField = value;
                }
            }

            public gbXMLConstructionRoughness Roughness
            {
                get
                {
                    return roughnessField;
                }
                set
                {
                    roughnessField = value;
                }
            }

            public gbXMLConstructionCost Cost
            {
                get
                {
                    return costField;
                }
                set
                {
                    costField = value;
                }
            }

            public gbXMLConstructionLayerId LayerId
            {
                get
                {
                    return layerIdField;
                }
                set
                {
                    layerIdField = value;
                }
            }

            /// <summary>
            /// Binds to the element named U-value, because a C# property name cannot contain the
            /// hyphen.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("U-value")]
            public gbXMLConstructionUvalue Uvalue
            {
                get
                {
                    return uvalueField;
                }
                set
                {
                    uvalueField = value;
                }
            }

            /// <summary>
            /// Other items refer to this construction by this string; nothing here checks that ids
            /// are unique.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string id
            {
                get
                {
                    return idField;
                }
                set
                {
                    idField = value;
                }
            }

            /// <summary>
            /// Kept as free text; no set of surface types is enforced.
            /// </summary>
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string surfaceType
            {
                get
                {
                    return surfaceTypeField;
                }
                set
                {
                    surfaceTypeField = value;
                }
            }
        }

        public partial class gbXMLConstructionAbsorptance
        {

            /// <summary>
            /// type and unit are attributes, and the number is the element's text; text that does
            /// not parse as a double makes deserialization throw.
            /// </summary>
            private string typeField;

            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string type
            {
                get
                {
                    return typeField;
                }
                set
                {
                    typeField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLConstructionRoughness
        {

            /// <summary>
            /// Roughness carries its value in an attribute named value, not as element text.
            /// </summary>
            private string valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLConstructionCost
        {

            private double valueField;

            private string costTypeField;

            /// <summary>
            /// The amount is the element text, and costType is an attribute on the same element.
            /// </summary>
            [System.Xml.Serialization.XmlTextAttribute()]
            public double CostValue
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string costType
            {
                get
                {
                    return costTypeField;
                }
                set
                {
                    costTypeField = value;
                }
            }
        }

        public partial class gbXMLConstructionLayerId
        {

            /// <summary>
            /// Names the id of a Layer element elsewhere in the document.
            /// </summary>
            private string layerIdRefField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string layerIdRef
            {
                get
                {
                    return layerIdRefField;
                }
                set
                {
                    layerIdRefField = value;
                }
            }
        }

        public partial class gbXMLConstructionUvalue
        {

            /// <summary>
            /// The unit is an attribute and the number is the element text, as in the other
            /// measured values.
            /// </summary>
            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLLayer
        {

            /// <summary>
            /// XmlElement on the array writes each entry as a MaterialId child directly under
            /// Layer, with no wrapping element, in array order.
            /// </summary>
            private gbXMLLayerMaterialId[] materialIdField;

            private string idField;

            [System.Xml.Serialization.XmlElementAttribute("MaterialId")]
            public gbXMLLayerMaterialId[] MaterialId
            {
                get
                {
                    return materialIdField;
                }
                set
                {
                    materialIdField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string id
            {
                get
                {
                    return idField;
                }
                set
                {
                    idField = value;
                }
            }
        }

        public partial class gbXMLLayerMaterialId
        {

            private string materialIdRefField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string materialIdRef
            {
                get
                {
                    return materialIdRefField;
                }
                set
                {
                    materialIdRefField = value;
                }
            }
        }

        public partial class gbXMLMaterial
        {

            /// <summary>
            /// Items and ItemsElementName are parallel arrays: ItemsElementName[i] names the
            /// element that Items[i] was read from. This is needed because Name and Description are
            /// both strings, so the type alone cannot tell them apart; on write both arrays must
            /// have the same length and order.
            /// </summary>
            private object[] itemsField;

            private ItemsChoiceType[] itemsElementNameField;

            private string idField;

            /// <summary>
            /// Name and Description come back as plain strings; the other elements come back as the
            /// measured-value classes below.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("Conductivity", typeof(gbXMLMaterialConductivity))]
            [System.Xml.Serialization.XmlElementAttribute("Density", typeof(gbXMLMaterialDensity))]
            [System.Xml.Serialization.XmlElementAttribute("Description", typeof(string))]
            [System.Xml.Serialization.XmlElementAttribute("Name", typeof(string))]
            [System.Xml.Serialization.XmlElementAttribute("R-value", typeof(gbXMLMaterialRvalue))]
            [System.Xml.Serialization.XmlElementAttribute("SpecificHeat", typeof(gbXMLMaterialSpecificHeat))]
            [System.Xml.Serialization.XmlElementAttribute("Thickness", typeof(gbXMLMaterialThickness))]
            [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
            public object[] Items
            {
                get
                {
                    return itemsField;
                }
                set
                {
                    itemsField = value;
                }
            }

            /// <summary>
            /// XmlIgnore keeps this array out of the XML itself; the serializer fills it and reads
            /// it only through the choice identifier on Items.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public ItemsChoiceType[] ItemsElementName
            {
                get
                {
                    return itemsElementNameField;
                }
                set
                {
                    itemsElementNameField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string id
            {
                get
                {
                    return idField;
                }
                set
                {
                    idField = value;
                }
            }
        }

        public partial class gbXMLMaterialConductivity
        {

            /// <summary>
            /// Conductivity, density, R-value, specific heat and thickness all share this
            /// unit-attribute plus double-text shape and differ only in the element they bind to.
            /// </summary>
            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLMaterialDensity
        {

            /// <summary>
            /// Same shape as conductivity: a unit attribute and the number as text.
            /// </summary>
            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLMaterialRvalue
        {

            /// <summary>
            /// Bound through the R-value element name and the Rvalue choice value.
            /// </summary>
            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLMaterialSpecificHeat
        {

            /// <summary>
            /// Same unit-attribute plus text shape as the other material values.
            /// </summary>
            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLMaterialThickness
        {

            /// <summary>
            /// Same unit-attribute plus text shape as the other material values.
            /// </summary>
            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLWindowType
        {

            /// <summary>
            /// Name, Description, U-value, the solar heat gain coefficients and Transmittance are
            /// child elements, while id and openingType are attributes.
            /// </summary>
            private string nameField;

            private string descriptionField;

            private gbXMLWindowTypeUvalue uvalueField;

            private gbXMLWindowTypeSolarHeatGainCoeff[] solarHeatGainCoeffField;

            private gbXMLWindowTypeTransmittance transmittanceField;

            private string idField;

            private string openingTypeField;

            public string Name
            {
                get
                {
                    return nameField;
                }
                set
                {
                    nameField = value;
                }
            }

            public string Description
            {
                get
                {
                    return descriptionField;
                }
                set
                {
                    descriptionField = value;
                }
            }

            [System.Xml.Serialization.XmlElementAttribute("U-value")]
            public gbXMLWindowTypeUvalue Uvalue
            {
                get
                {
                    return uvalueField;
                }
                set
                {
                    uvalueField = value;
                }
            }

            /// <summary>
            /// Each coefficient is its own SolarHeatGainCoeff child directly under WindowType, so
            /// one window type can list several values, for instance at different incident angles.
            /// </summary>
            [System.Xml.Serialization.XmlElementAttribute("SolarHeatGainCoeff")]
            public gbXMLWindowTypeSolarHeatGainCoeff[] SolarHeatGainCoeff
            {
                get
                {
                    return solarHeatGainCoeffField;
                }
                set
                {
                    solarHeatGainCoeffField = value;
                }
            }

            /// <summary>
            /// This property is read-only, so XmlSerializer neither writes nor reads it. It is the
            /// plain mean of the values, ignoring angle and unit: [0.4, 0.6] gives 0.5, and a null
            /// or empty array gives 0.
            /// </summary>
            public double AverageSolarHeatGainCoeff => SolarHeatGainCoeff?.Length > 0 ? SolarHeatGainCoeff.Average(x => x.Value) : 0;

            public gbXMLWindowTypeTransmittance Transmittance
            {
                get
                {
                    return transmittanceField;
                }
                set
                {
                    transmittanceField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string id
            {
                get
                {
                    return idField;
                }
                set
                {
                    idField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string openingType
            {
                get
                {
                    return openingTypeField;
                }
                set
                {
                    openingTypeField = value;
                }
            }
        }

        public partial class gbXMLWindowTypeUvalue
        {

            private string unitField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLWindowTypeSolarHeatGainCoeff
        {

            private string unitField;

            /// <summary>
            /// Written only when solarIncidentAngleSpecified is true; see below.
            /// </summary>
            private double solarIncidentAngleField;

            /// <summary>
            /// Starts false, so a coefficient built in code omits the angle attribute unless the
            /// flag is set.
            /// </summary>
            private bool solarIncidentAngleFieldSpecified=false;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public double solarIncidentAngle
            {
                get
                {
                    return solarIncidentAngleField;
                }
                set
                {
                    solarIncidentAngleField = value;
                }
            }

            /// <summary>
            /// XmlSerializer treats a property named after a member plus Specified as its presence
            /// flag: on write the angle attribute is emitted only when this is true, and on read it
            /// is set to true when the attribute is present.
            /// </summary>
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool solarIncidentAngleSpecified
            {
                get
                {
                    return solarIncidentAngleFieldSpecified;
                }
                set
                {
                    solarIncidentAngleFieldSpecified = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }

        public partial class gbXMLWindowTypeTransmittance
        {

            /// <summary>
            /// unit and type are attributes, and the number is the element text.
            /// </summary>
            private string unitField;

            private string typeField;

            private double valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string unit
            {
                get
                {
                    return unitField;
                }
                set
                {
                    unitField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string type
            {
                get
                {
                    return typeField;
                }
                set
                {
                    typeField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public double Value
            {
                get
                {
                    return valueField;
                }
                set
                {
                    valueField = value;
                }
            }
        }


    }

    /// <summary>
    /// Root of the plain window-type classes; its gbXML property is the top-level class below, not
    /// the nested XML root.
    /// </summary>
    public class Data
    {
        public gbXML gbXML  { get; set; }
    }

    /// <summary>
    /// Holds only a list of window types, unlike the nested root, which reads every kind of item.
    /// </summary>
    public class gbXML
    {
        public List<WindowType> WindowType { get; set; }
    }

    /// <summary>
    /// The incident angle is a float here, while the XML class uses a double.
    /// </summary>
    public class SolarHeatgainCoeff
    {
        public string unit { get; set; }
        public double value { get; set; }
        /// <summary>
        /// There is no presence flag, so a missing angle cannot be told apart from 0.
        /// </summary>
        public float solarIncidentAngle { get; set; }
    }

    public class Transmittance
    {
        public string unit { get; set; }
        public double value { get; set; }
        public string type { get; set; }
    }

    public class Uvalue
    {
        public string unit { get; set; }
        public double value { get; set; }
    }

    /// <summary>
    /// Mirrors gbXMLWindowType's fields, with plain U-value and transmittance classes and a list of
    /// coefficients; this code has no conversion between the two shapes.
    /// </summary>
    public class WindowType
    {
        public string id { get; set; }
        public string openingType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Uvalue Uvalue { get; set; }
        public Transmittance Transmittance { get; set; }
        public List<SolarHeatgainCoeff> SolarHeatGainCoeff { get; set; }
    }
}
