/*
 * Event arguments carrying a Mode value set at construction.
 */
using System;

public class ModeEvent : EventArgs
{
    public ModeEvent(Mode mode)
    {
        this.Mode = mode;
    }

    public Mode Mode
    {
        get;
        private set;
    }
}
