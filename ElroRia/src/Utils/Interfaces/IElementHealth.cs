/*
 * Contract for objects exposing a settable list of WarningItemObjectBase warnings about
 * themselves.
 */
using System.Collections.Generic;
using ElroRia.Utils.Objects;

namespace ElroRia.Utils.Interfaces
{
    public interface IElementHealth
    {
        List<WarningItemObjectBase> Warnings { get; set; }
    }
}
