/*
 * Holds four button color strings: background, hover background, border and text. Three
 * constructors build it from explicit values, from empty strings, or as a copy of another
 * instance.
 */
using System.Diagnostics.CodeAnalysis;

namespace Obverel.Domain.Models.AuthenticationProvider;

[ExcludeFromCodeCoverage]
public class ButtonColors
{
    public ButtonColors(string background, string hoverBackground, string border, string text)
    {
        Background = background;
        HoverBackground = hoverBackground;
        Border = border;
        Text = text;
    }

    /// <summary>
    /// Sets every color to an empty string, so no property is null after default construction.
    /// </summary>
    public ButtonColors()
    {
        Background = "";
        HoverBackground = "";
        Border = "";
        Text = "";
    }

    /// <summary>
    /// Copies the four strings from the given instance; passing null throws a
    /// NullReferenceException on the first property read.
    /// </summary>
    public ButtonColors(ButtonColors buttonColors)
    {
        Background = buttonColors.Background;
        HoverBackground = buttonColors.HoverBackground;
        Border = buttonColors.Border;
        Text = buttonColors.Text;
    }

    public string Background { get; set; }
    public string HoverBackground { get; set; }
    public string Border { get; set; }
    public string Text { get; set; }
}
