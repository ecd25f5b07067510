/*
 * Turns text of the form keyword(amount) into the current local date or time, shifted by the
 * amount and formatted. Any other text is returned unchanged.
 */
using System;

public sealed class RelativeDateParser
{
    public RelativeDateParser()
    {
    }

    public static string ResolveRelativeDate(string text)
    {
        if (!text.StartsWith(StringTable.biy(276901807)))
        {
            return text;
        }
        if (!text.Contains(StringTable.biy(276901463)))
        {
            return text;
        }
        // The keyword is everything before the first '(' and the amount is the rest with ')'
        // removed. An amount that does not parse stays 0 and gives the current time unshifted; a
        // negative amount shifts back in time.
        string keyword = text.Split(new char[] { '(' })[0];
        string amountText = text.Split(new char[] { '(' })[1].Replace(')', ' ').Trim();
        int amount = 0;
        int.TryParse(amountText, out amount);
        DateTime date;
        string lowered = keyword.ToLower();
        // The keyword is compared in lower case. One keyword shifts by days and the other by
        // hours, and each uses its own format string.
        if (lowered == StringTable.biy(276907947))
        {
            date = DateTime.Now;
            if (amount != 0)
            {
                date = date.AddDays(amount);
            }
            return date.ToString(StringTable.biy(276903918));
        }
        if (lowered == StringTable.biy(276907614))
        {
            date = DateTime.Now;
            if (amount != 0)
            {
                date = date.AddHours(amount);
            }
            return date.ToString(StringTable.biy(276903839));
        }
        return text;
    }
}
