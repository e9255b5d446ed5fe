/*
 * Marks a method with a numeric WizardIndex passed to the constructor. AttributeUsage limits it to
 * methods.
 */
using System;

namespace ElroRia.Utils
{
    [AttributeUsage(AttributeTargets.Method)]
    public class WizardMethodAttribute : System.Attribute
    {
        public double WizardIndex { get; }

        public WizardMethodAttribute(double index)
        {
            WizardIndex = index;
        }
    }
}
