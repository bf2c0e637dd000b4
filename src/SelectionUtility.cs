/*
 * Forwards the editor's selection-changed event to each registered action, in registration order.
 * The static constructor creates the list and subscribes once, on first use of the class.
 */
using System;
using System.Collections.Generic;

public class SelectionUtility
{
    private static List<Action> SelectionChangeClients;

    static SelectionUtility()
    {
        SelectionChangeClients = new List<Action>();
        UnityEditor.Selection.selectionChanged += selectionChanged;
    }

    public static void Register(Action action)
    {
        SelectionChangeClients.Add(action);
    }

    public static void Unregister(Action action)
    {
        SelectionChangeClients.Remove(action);
    }

    private static void selectionChanged()
    {
        foreach (Action client in SelectionChangeClients)
        {
            client();
        }
    }
}
