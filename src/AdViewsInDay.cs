/*
 * A day paired with the number of ads left for it.
 */
using System;

public class AdViewsInDay
{
    public DateTime Day;
    public int AdsLeft;
}
