/*
 * Holds a fixed table of named tricks with score bonuses and display names, searched by name.
 */
using System;
using UnityEngine;

public static class Tricks
{
    public static Trick[] tricks = { 
        new Trick(200,"frontflip", "FRONTFLIP" ),
        new Trick(200,"sideflip", "SIDEFLIP" ),
                new Trick(200,"webster","WEBSTER"),
                 new Trick(200,"frontflip", "FRONTFLIP" ),
                new Trick(200,"speedvault","SPEED VAULT"),
                new Trick(200,"divekong","DIVE KONG"),
        new Trick(200,"doublekong","DOUBLE KONG"),
                
            };

    /// <summary>
    /// Returns the first entry whose name matches exactly. An unknown name logs a warning and
    /// returns a trick with 0 bonus and empty names instead of failing.
    /// </summary>
    public static Trick getTrick(string name)
    {

        foreach (Trick trick in tricks)
        {
            if (name.Equals(trick.name))
            {
                return trick;
            }
        }
        Debug.LogWarning("trick doesn't exist");
        return new Trick(0, string.Empty, string.Empty);

    }
}

public struct Trick
{
    public int bonus;
    public string name;
    public string showname;


    public Trick(int _bonus, string _name, string _showname)
    {
        bonus = _bonus;
        name = _name;
        showname = _showname;

    }
}
