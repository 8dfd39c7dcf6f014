/*
 * Button handlers for the debug screen: toggle its first child panel locally, and forward the
 * framerate and save-deletion actions to the DebugManager fetched from Managers.GameManagers in
 * Awake.
 */
using UnityEngine;

public class DebugScreenDef : MonoBehaviour
{
    private GameObject debugPanel;
    private DebugManager debugManager;

    #region shared
    
    private void Awake()
    {
        debugPanel = transform.GetChild(0).gameObject;
        debugManager = Managers.GameManagers.GetComponent<DebugManager>();
    }
    
    /*
    Public actions
    */
    public void SwitchDebugScreen()
    {
        debugPanel.SetActive(!debugPanel.gameObject.activeSelf);
    }
    
    public void SetTargetFramerateAction()
    {
        debugManager.SetTargetFramerate();
    }
     
    public void DeleteSaveAction()
    {
        debugManager.DeleteSave();
    }

    #endregion
}
