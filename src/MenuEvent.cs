/*
 * Event arguments carrying a Menus value set at construction.
 */
using System;

public class MenuEvent : EventArgs
{
    public MenuEvent(Menus menu)
    {
        Menu = menu;
    }

    public Menus Menu
    {
        get;
        private set;
    }
}
