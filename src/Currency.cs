using System.Globalization;

/// <summary>
/// Number texts with thousands grouping ("1,234,567"). Callers add units ("t", "nm", "K") around
/// them; the money forms (S) carry the dollar sign themselves.
/// </summary>
public static class Currency
{
    public static string currency(long value)
    {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }

    // Money: "$1,234", "-$1,234".
    public static string currencyS(int value)
    {
        return currencyLS(value);
    }

    public static string currencyL(long value)
    {
        return currency(value);
    }

    // In thousands for graph labels: 25000 gives "25K".
    public static string currencyLK(long value)
    {
        return currency(value / 1000) + "K";
    }

    // Money as currencyS, for long values.
    public static string currencyLS(long value)
    {
        if (value < 0)
            return "-$" + currency(-value);
        return "$" + currency(value);
    }
}
