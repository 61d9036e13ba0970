/*
 * Event arguments carrying an in-game menu value set at construction.
 */
using System;

public class IngameMenuEvent : EventArgs
{
    public IngameMenuEvent(IngameMenus menu)
    {
        Menu = menu;
    }

    public IngameMenus Menu
    {
        get;
        private set;
    }
}
