/*
 * Formats signed differences with a leading '+' for positive values, and picks green or red from
 * the sign.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIFormatUtils
{
    private static readonly Color k_goodCol = new Color(0.550f, 0.8f, 0.165f);
    private static readonly Color k_badCol = new Color(0.8f, 0.240f, 0.240f);

    public static string ToDiffString<T>(T in_value) where T : System.IComparable
    {
        char symbol = ' ';

        // Compares against default(T), which is zero for numeric types. Negative values already
        // carry their own '-', so 5 gives "+5" and -3 gives " -3".
        if(in_value.CompareTo(default(T)) > 0)
        {
            symbol = '+';
        }       

        return string.Format("{0}{1}", symbol, in_value);
    }

    public static string ToDiffPercentageString(float in_value)
    {
        char symbol = ' ';

        if(in_value > 0.0f)
        {
            symbol = '+';
        }

        // Turns a fraction into a whole percentage, e.g. 0.256 gives "+26%".
        return string.Format("{0}{1}%", symbol, Mathf.RoundToInt(in_value * 100.0f));
    }

    /// <summary>
    /// positiveGood swaps which sign counts as good. A value equal to default(T) gives white.
    /// </summary>
    public static Color ToDiffColour<T>(T in_value, bool positiveGood) where T : System.IComparable
    {
        if(in_value.CompareTo(default(T)) > 0)
        {
            return(positiveGood ? k_goodCol : k_badCol);
        }
        else if(in_value.CompareTo(default(T)) < 0)
        {
            return(positiveGood ? k_badCol : k_goodCol);
        }
        else
        {
            return(Color.white);
        }
    }
}
