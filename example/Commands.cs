// The start's input: one tap a line, read from standard input, on the scene's bound view models.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// Every word is resolved by reflection against the view models GameScene registered under their
/// class names, so screen, property and command words must match declared names exactly. Bad input
/// surfaces as an exception, which the caller prints.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Runs one line: `X prop=value`, `X command`, `X List row command`, `X Slot command`, `show X`, `tap X`, `pause`, `resume`, or
    /// `X` alone, which returns the screen's print-out. Returns what to print.
    /// </summary>
    public static string Run(GameScene scene, string line)
    {
        // Empty entries are dropped, so repeated spaces do not create empty words. This also means
        // a value containing a space cannot be set.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        switch (words[0])
        {
            case "pause": Host.SendApplicationPause(true); return "";
            case "resume": Host.SendApplicationPause(false); return "";
            // ViewModel is called first only to check the name, so an unknown screen throws the
            // readable ArgumentException rather than a missing-key error from Views. Both tables
            // share the same keys.
            case "show" when words.Length == 2: ViewModel(scene, words[1]); scene.Views[words[1]].Show(); return "";
            case "tap" when words.Length == 2: scene.Tap(words[1]); return "";
        }
        // A "show" or "tap" with the wrong word count falls through to here and is looked up as a
        // screen name.
        object target = ViewModel(scene, words[0]);
        if (words.Length == 1) return Print(target);
        // The split happens at the first '=', so "Name=a=b" sets "a=b". Convert.ChangeType turns
        // the text into the property's type, for example "Level=3" on an int property gives 3.
        if (words.Length == 2 && words[1].Contains('='))
        {
            var parts = words[1].Split('=', 2);
            var property = Property(target, parts[0]);
            property.SetValue(target, Convert.ChangeType(parts[1], property.PropertyType));
            return "";
        }
        // Word two names a property. If its value is not enumerable, word three is a command on
        // that object. Otherwise word three is a row index, e.g. "X List 2" prints row 2 and "X
        // List 2 Buy" runs Buy on that row.
        if (words.Length >= 3)
        {
            var value = Property(target, words[1]).GetValue(target);
            if (!(value is IEnumerable)) return Execute(value, words[2]);
            target = Rows(value)[int.Parse(words[2])];
            if (words.Length == 3) return Print(target);
        }
        // Reached by the two-word "X command" form and by list lines of four or more words. In
        // both cases the last word is the command.
        return Execute(target, words[words.Length - 1]);
    }

    private static string Execute(object target, string name)
    {
        // The cast throws if the property is not an ICommand. A null value means the view model
        // has not created that command.
        var command = (ICommand)Property(target, name).GetValue(target);
        if (command == null) throw new InvalidOperationException(name + " 未绑定命令");
        command.Execute();
        return "";
    }

    private static MonoBehaviour ViewModel(GameScene scene, string name)
    {
        if (!scene.ViewModels.TryGetValue(name, out var viewModel)) throw new ArgumentException("没有这个界面: " + name);
        return viewModel;
    }

    private static PropertyInfo Property(object target, string name)
    {
        // GetProperty by name alone matches public members only, so private state cannot be read
        // or set from a line.
        return target.GetType().GetProperty(name) ?? throw new ArgumentException("没有这个绑定: " + name);
    }

    /// <summary>
    /// The screen's bound properties, then each list with its rows.
    /// </summary>
    public static string Print(object target)
    {
        var text = new StringBuilder();
        var type = target.GetType();
        text.AppendLine("== " + type.Name);
        foreach (var property in Bound(type))
        {
            var value = property.GetValue(target);
            // Strings and arrays print as a single value (a string[] as options joined by '|').
            // Any other enumerable is expanded, and its printed indices are the ones "X List i"
            // accepts.
            if (value is IEnumerable && !(value is string) && !(value is Array))
            {
                var rows = Rows(value);
                text.AppendLine($"{property.Name}: {rows.Count} 行");
                for (var i = 0; i < rows.Count; i++) text.AppendLine($"  [{i}] {Row(rows[i])}");
            }
            else
            {
                text.AppendLine($"{property.Name}: {Format(value)}");
            }
        }
        return text.ToString();
    }

    private static System.Collections.Generic.List<object> Rows(object list)
    {
        // The list is materialised so Count and indexing work. Enumeration order is kept, so Print
        // and Run number the rows the same way.
        return ((IEnumerable)list).Cast<object>().ToList();
    }

    private static string Row(object row)
    {
        // Rows show public fields first, then bound properties, as space-separated name=value
        // pairs.
        var fields = row.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => $"{f.Name}={Format(f.GetValue(row))}");
        var properties = Bound(row.GetType()).Select(p => $"{p.Name}={Format(p.GetValue(row))}");
        return string.Join(" ", fields.Concat(properties));
    }

    private static System.Collections.Generic.IEnumerable<PropertyInfo> Bound(Type type)
    {
        // Indexers are skipped because GetValue would need arguments. Properties declared on
        // Unity's component base classes are skipped, leaving only the view model's own bindings.
        return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(Component)
                        && p.DeclaringType != typeof(UnityEngine.Object) && p.DeclaringType != typeof(MonoBehaviour)
                        && p.DeclaringType != typeof(Behaviour));
    }

    private static string Format(object value)
    {
        switch (value)
        {
            case null: return "-";
            // Commands print as a marker instead of their type name.
            case ICommand _: return "[命令]";
            case string[] options: return string.Join("|", options);
            default: return value.ToString();
        }
    }
}
