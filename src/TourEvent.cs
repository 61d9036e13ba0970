/*
 * Event data carrying one Tour, set once when constructed.
 */
using System;

public class TourEvent : EventArgs
{
    public TourEvent(Tour tour)
    {
        this.Tour = tour;
    }

    public Tour Tour
    {
        get;
        // Only the constructor assigns it, so handlers can read but not replace it.
        private set;
    }
}
