using DorneVex.Base;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;

namespace DorneVex.Model;

/// <summary>
/// Base of the models that are copied, e.g. as a backup that later edits must leave untouched.
/// </summary>
public class FPCloneableModel : BindableBase
{
    /// <summary>
    /// Copies this object and the objects it holds down to <paramref name="depth"/> levels (lists,
    /// arrays and dictionaries are copied with their items and count no level); deeper objects,
    /// framework and WPF objects are shared with the original. An object met twice is copied once,
    /// so the copy keeps the original's shape. Handlers and callbacks are not copied.
    /// </summary>
    public T Clone<T>(int depth) => (T)Copy(this, depth, new ConditionalWeakTable<object, object>());

    static object Copy(object source, int depth, ConditionalWeakTable<object, object> copies)
    {
        if (source == null)
            return null;
        if (copies.TryGetValue(source, out var done))
            return done;
        if (depth <= 0 || !IsCopied(source.GetType()))
            return source;

        var type = source.GetType();
        if (source is Array array)
        {
            var items = (Array)array.Clone();
            copies.Add(source, items);
            for (var i = 0; i < items.Length; i++)
                items.SetValue(Copy(array.GetValue(i), depth, copies), i);
            return items;
        }
        if (source is IDictionary dictionary)
        {
            var entries = (IDictionary)Activator.CreateInstance(type);
            copies.Add(source, entries);
            foreach (DictionaryEntry entry in dictionary)
                entries.Add(entry.Key, Copy(entry.Value, depth, copies));
            return entries;
        }
        if (source is IList list)
        {
            var items = (IList)Activator.CreateInstance(type);
            copies.Add(source, items);
            foreach (var item in list)
                items.Add(Copy(item, depth, copies));
            return items;
        }

        var copy = FormatterServices.GetUninitializedObject(type);
        copies.Add(source, copy);
        for (var t = type; t != null; t = t.BaseType)
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                field.SetValue(copy, typeof(Delegate).IsAssignableFrom(field.FieldType) ? null : Copy(field.GetValue(source), depth - 1, copies));
        return copy;
    }

    static bool IsCopied(Type type)
    {
        if (type.IsArray)
            return type.GetArrayRank() == 1;
        if (!type.IsClass || typeof(Delegate).IsAssignableFrom(type) || typeof(DependencyObject).IsAssignableFrom(type))
            return false;
        if (type.Namespace?.StartsWith("System") != true)
            return true;
        return type.IsGenericType && (typeof(IList).IsAssignableFrom(type) || typeof(IDictionary).IsAssignableFrom(type))
            && type.GetConstructor(Type.EmptyTypes) != null;
    }
}
