using System;
using System.Collections.Generic;

public class SelectionUtility
{
    /// <summary>
    /// Each registered Action is a client that selectionChanged notifies.
    /// </summary>
    private static List<Action> SelectionChangeClients;

    static SelectionUtility()
    {
    }

    public static void Register(Action action)
    {
    }

    public static void Unregister(Action action)
    {
    }

    private static void selectionChanged()
    {
    }
}
