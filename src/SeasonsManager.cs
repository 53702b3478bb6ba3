/*
 * Picks a seasonal theme from today's date and switches the style's season materials to match. The
 * season is worked out once, lazily, by the Season property or by Start, and cached in the season
 * field. ApplySeason reads that field, so Start has to determine the season first. DetermineSeason
 * yields Normal, Christmas or Halloween, and Halloween is checked last so it wins over Christmas.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using VoxelBusters.DesignPatterns;

public class SeasonsManager : SingletonPattern<SeasonsManager>
{
    /// <summary>
    /// Reading Season before Start runs fills the cached field as a side effect.
    /// </summary>
    public Seasons Season => season == Seasons.None ? DetermineSeason() : season;

    [Serializable]
    public struct DateRange
    {
        [HorizontalGroup("Date Range", 0.5f)] public DateTime from;
        [HorizontalGroup("Date Range", 0.5f)] public DateTime to;
    }

    private Seasons season = Seasons.None;
    /// <summary>
    /// Built from the year at load time; DetermineSeason derives last year's date from this value.
    /// </summary>
    private DateTime christmasDate = new DateTime(DateTime.Today.Year, 12, 25);

    [PropertyTooltip("How much days to celebrate Christmas")]
    public int christmasRange = 30;

    private DateTime halloweenDate = new DateTime(DateTime.Today.Year, 10, 31);

    [PropertyTooltip("How much days to celebrate Halloween")]
    public int halloweenRange = 14;

    private void Start()
    {
        if (season == Seasons.None)
        {
            DetermineSeason();
        }

        ApplySeason();
    }

    private void ApplySeason()
    {
        foreach (var material in Style.Instance.style.seasonsMaterialsToChange)
        {
            // Only Christmas turns the winter keyword on; every other season, Halloween included,
            // gets the off keyword.
            switch (season)
            {
                case Seasons.Christmas:
                    material.EnableKeyword("_WINTER_ON");
                    material.DisableKeyword("_WINTER_OFF");
                    break;
                case Seasons.None:
                case Seasons.Normal:
                case Seasons.Winter:
                default:
                    material.EnableKeyword("_WINTER_OFF");
                    material.DisableKeyword("_WINTER_ON");
                    break;
            }
        }
    }

    private Seasons DetermineSeason()
    {
        season = Seasons.Normal;
        // Testing last year's Christmas as well keeps early January inside the window: with a
        // range of 30, December 25 of the previous year reaches up to January 9.
        var lastYearChristmas = christmasDate;
        lastYearChristmas = lastYearChristmas.AddYears(-1);

        if (IsDateInRange(christmasDate, christmasRange) || IsDateInRange(lastYearChristmas, christmasRange))
        {
            season = Seasons.Christmas;
        }

        if (IsDateInRange(halloweenDate, halloweenRange))
        {
            season = Seasons.Halloween;
        }

        return season;
    }

    private bool IsDateInRange(DateTime date, int range)
    {
        DateTime min = date;
        // Integer halving gives 15 days each side for a range of 30, so Christmas runs from
        // December 10 to January 9 exclusive; 14 gives Halloween October 24 to November 7
        // exclusive; an odd range drops the remainder.
        min = min.AddDays(-range / 2);

        DateTime max = date;
        max = max.AddDays(range / 2);

        return DateTime.Today >= min && DateTime.Today < max;
    }
}
