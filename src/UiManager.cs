/*
 * Global UI input switch. PreventInteraction and AllowInteraction set a public flag and disable or
 * enable the EventSystem, which Awake copies from the inspector into a static field.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UiManager : MonoBehaviour
{
    public EventSystem eventSystemP;
    
    private static EventSystem eventSystem;
     
    public static bool areInteractionsAllowed = true;

    #region shared

    private void Awake()
    {
        eventSystem = eventSystemP;
    }

    public static void PreventInteraction()
    {
        areInteractionsAllowed = false;
        eventSystem.enabled = false;
    }

    public static void AllowInteraction()
    {
        areInteractionsAllowed = true;
        eventSystem.enabled = true;
    }

    #endregion
}
