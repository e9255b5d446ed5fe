/*
 * Runs every public method of a derived class that carries WarningSubCategoryAttribute and
 * collects the FPElementTestModel values those methods return. WarningCategoryAttribute holds a
 * category and an index for a class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorneVex.Extensions;
using ElroRia.Model;
using ElroRia.Utils.Enums;

namespace ElroRia.Utils.BuildingTests
{
    public abstract class TestBase
    {
        public List<FPElementTestModel> Tests { get; protected set; }

        public void Test()
        {
            // Tests is rebuilt on each call, so results from an earlier run are dropped.
            Tests = new List<FPElementTestModel>();
            var testMethods = GetType().GetMethods()
                .Where(i => i.GetCustomAttributes(false).OfType<WarningSubCategoryAttribute>().Any());

            foreach (var method in testMethods)
            {
                // The methods are invoked with no arguments, so marked methods must take no
                // parameters. A returned null or a value of another type is skipped.
                var result = method.Invoke(this, null);
                if (result is FPElementTestModel test)
                    Tests.Add(test);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class WarningCategoryAttribute : Attribute
    {
        public WarningCategoryEnum WarningCategory { get; set; }

        public int Index { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class WarningSubCategoryAttribute : Attribute
    {
    }
}
