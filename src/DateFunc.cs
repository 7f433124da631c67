using System;
using UnityEngine;

/// <summary>
/// Date arithmetic. Game time is an int YYYYMMDDtt with 100 ticks a day, on GameTimer's calendar
/// (months of 31/30 days, February 29 days when year%4==0, else 28). Server time is a long
/// YYYYMMDDhhmmss.
/// </summary>
public static class DateFunc
{
    static int getMonthDays(int year, int month)
    {
        if (month == 2)
            return (year % 4 == 0) ? 29 : 28;
        if (month == 4 || month == 6 || month == 9 || month == 11)
            return 30;
        return 31;
    }

    // Ticks since day 1 of year 0.
    static long toTicks(int date)
    {
        int year = date / 1000000;
        int month = (date % 1000000) / 10000;
        int day = (date % 10000) / 100;

        long days = year * 365L + (year + 3) / 4;
        for (int m = 1; m < month; m++)
            days += getMonthDays(year, m);
        days += day - 1;

        return days * 100 + date % 100;
    }

    static int fromTicks(long ticks)
    {
        int days = (int)(ticks / 100);
        int year = days / 366;
        while (days >= toTicks((year + 1) * 1000000 + 10100) / 100)
            year++;
        days -= (int)(toTicks(year * 1000000 + 10100) / 100);

        int month = 1;
        while (days >= getMonthDays(year, month))
        {
            days -= getMonthDays(year, month);
            month++;
        }
        return year * 1000000 + month * 10000 + (days + 1) * 100 + (int)(ticks % 100);
    }

    public static int addSecToDate(int date, int ticks)
    {
        return fromTicks(toTicks(date) + ticks);
    }

    public static int getDateSince(int date, float days)
    {
        return addSecToDate(date, Mathf.RoundToInt(days * 100));
    }

    /// <summary>
    /// Days from "from" to "to", with the ticks as a fraction; negative when "to" comes first.
    /// </summary>
    public static float getDayInterval(int from, int to)
    {
        return (toTicks(to) - toTicks(from)) / 100f;
    }

    // The day is cut to the length of the month reached (Jan 31 + 1 month = Feb 28 or 29).
    public static int addMonthToDate(int date, int months)
    {
        int months_total = (date / 1000000) * 12 + (date % 1000000) / 10000 - 1 + months;
        int year = months_total / 12;
        int month = months_total % 12 + 1;
        int day = Math.Min((date % 10000) / 100, getMonthDays(year, month));

        return year * 1000000 + month * 10000 + day * 100 + date % 100;
    }

    public static int addYearToDate(int date, int years)
    {
        return addMonthToDate(date, years * 12);
    }

    static DateTime toDateTime(long time)
    {
        return new DateTime((int)(time / 10000000000), (int)(time / 100000000 % 100), (int)(time / 1000000 % 100),
            (int)(time / 10000 % 100), (int)(time / 100 % 100), (int)(time % 100));
    }

    public static long getTimeSince(long time, int sec)
    {
        DateTime t = toDateTime(time).AddSeconds(sec);
        return t.Year * 10000000000L + t.Month * 100000000L + t.Day * 1000000L + t.Hour * 10000L + t.Minute * 100L + t.Second;
    }

    /// <summary>
    /// Seconds from "from" to "to".
    /// </summary>
    public static long getTimeInterval(long from, long to)
    {
        return (long)(toDateTime(to) - toDateTime(from)).TotalSeconds;
    }
}
