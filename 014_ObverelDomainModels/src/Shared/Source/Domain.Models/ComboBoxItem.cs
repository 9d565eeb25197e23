using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models;

/// <summary>Combo box item</summary>
[Obsolete("Use the Obverel.Website.Mvc.Models.OptionItem class instead.")]
public class ComboBoxItem
{
    /// <summary>Initializes a new instance of the <see cref="ComboBoxItem"/> class.</summary>
    /// <param name="value">The value.</param>
    /// <param name="displayText">The display text.</param>
    public ComboBoxItem(string value, string displayText)
    {
        Value = value;
        DisplayText = displayText;
    }

    /// <summary>Initializes a new instance of the <see cref="ComboBoxItem"/> class.</summary>
    /// <param name="value">The value.</param>
    /// <param name="displayText">The display text.</param>
    public ComboBoxItem(int value, string displayText)
    {
        // The number is formatted with the current culture.
        Value = value.ToString();
        DisplayText = displayText;
    }

    /// <summary>Gets the value.</summary>
    /// <value>The value.</value>
    public string Value { get; }

    /// <summary>Gets the display text.</summary>
    /// <value>The display text.</value>
    public string DisplayText { get; }
}

/// <summary>Comparer for ordering combo box items</summary>
public class ComboBoxItemComparer : IComparer<ComboBoxItem>
{
    /// <summary>
    /// Nulls sort first. The same instance, or two nulls, compare equal.
    /// </summary>
    public int Compare(ComboBoxItem? comboBoxItemA, ComboBoxItem? comboBoxItemB)
    {
        if (ReferenceEquals(comboBoxItemA, comboBoxItemB))
        {
            return 0;
        }

        if (comboBoxItemB == null)
        {
            return 1;
        }

        if (comboBoxItemA == null)
        {
            return -1;
        }

        // Ordinal, so numbers stored as text sort by character: "10" comes before "9".
        var result = string.Compare(comboBoxItemA.Value, comboBoxItemB.Value, StringComparison.Ordinal);
        if (result != 0)
        {
            return result;
        }

        // DisplayText only breaks ties between equal Values, and is also ordinal and
        // case-sensitive.
        return string.Compare(comboBoxItemA.DisplayText, comboBoxItemB.DisplayText, StringComparison.Ordinal);
    }
}
