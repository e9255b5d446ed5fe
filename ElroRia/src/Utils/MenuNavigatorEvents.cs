/*
 * Holds two settable callbacks for menu navigation, each taking a Type.
 */
using System;

namespace ElroRia.Utils
{
    public class MenuNavigatorEvents
    {
        public Action<Type> StartNavigating { get; set; }
        public Action<Type> Navigated { get; set; }
    }
}
