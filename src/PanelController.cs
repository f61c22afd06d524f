using System;
using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

/// <summary>
/// Scene-wide singleton that creates dialogs, modal windows and panels under UICamera. It also
/// reports the depth range that panels are sorted against.
/// </summary>
public sealed class PanelController : SingletonMonoBehaviour<PanelController> {

    // <summary>
    // Parent UICamera GameObject.
    // </summary>
    public GameObject UICamera;

    // <summary>
    // Reference to the Dialog template GameObject.
    // </summary>
    public GameObject[] BaseUIDialogTemplate;

    // <summary>
    // FadeController GameObject.
    // </summary>
    public FadeController FadeController;

    // <summary>
    // LoadingController GameObject.
    // </summary>
    public LoadingController LoadingController;
     
    // <summary>
    // The available modal GUI.
    // <summary>
    [SerializeField]
    private ModalGUIController[] _availableModalGUI;

    private void Start() {
        // Without an assigned FadeController, the first one among the children is used.
        if (!FadeController) {
            FadeController = GetComponentInChildren<FadeController>();
        }
    }

    // <summary>
    // Shows a new dialog like the base one.
    // </summary>
    // <param name="contentText">Text in the body of the dialog.</param>
    // <param name="confirmMsg">Text of the OK button.</param>
    // <param name="cancelMsg">Text of Cancel button.</param>
    // <param name="otherMessages">Others buttons (if have).</param>
    // <returns>Returns the Future responsible for the dialog.</returns>
    public Future<int> ShowDialog(string contentText, string confirmMsg, string cancelMsg = "", string[] otherMessages = null)
    {
        // Template 0 is the default dialog. An index beyond BaseUIDialogTemplate throws.
        return ShowDialog(0, contentText, confirmMsg, cancelMsg, otherMessages);
    }

    // <summary>
    // Shows a new dialog.
    // </summary>
    // <param name="templateIndex">Template prefab to use.</param>
    // <param name="contentText">Text in the body of the dialog.</param>
    // <param name="confirmMsg">Text of the OK button.</param>
    // <param name="cancelMsg">Text of Cancel button.</param>
    // <param name="otherMessages">Others buttons (if have).</param>
    // <returns>Returns the Future responsible for the dialog.</returns>
    public Future<int> ShowDialog(int templateIndex, string contentText, string confirmMsg, string cancelMsg = "", string[] otherMessages = null)
    {
        // Instantiating dialog object,
        var dialogGO = CreatePanelGameObject(BaseUIDialogTemplate[templateIndex]);

        // Initialize Dialog object
        var dialogController = dialogGO.GetComponent<DialogGUIController>();

        // Configuring dialog controller and retrieving future object
        return dialogController.InitDialog(contentText, confirmMsg, cancelMsg, otherMessages);
    }

    /// <summary>
    /// Show modal window of a certain type already defined.
    /// <summary>
    public Future ShowModalWindow(Type modalType) {
      // The created controller is discarded; only the future is returned.
      return ShowModalWindow(modalType, out _);
    }

    /// <summary>
    /// Show modal window of a certain type already defined.
    /// Also returns the instantiated modal window.
    /// <summary>
    public Future ShowModalWindow(Type modalType, out ModalGUIController modalGUIController) {

        // Getting modal window, using the type.
        ModalGUIController modalForShowing = null;
        for(int i = 0; i < _availableModalGUI.Length; i++) {
          // The type must match exactly, so subclasses of modalType are skipped and the first
          // exact match wins. With no match, modalForShowing stays null and the next access
          // throws.
          if(_availableModalGUI[i].GetType() != modalType) {
            continue;
          }

          modalForShowing = _availableModalGUI[i];
          break;
        }

        // Instantiating dialog object.
        var modalGO = CreatePanelGameObject(modalForShowing.gameObject);

        // Initialize Dialog object.
        modalGUIController = modalGO.GetComponent<ModalGUIController>();

        // Configuring dialog controller and retrieving future object.
        var modalFuture =  modalGUIController.InitModalWindow();

        return modalFuture;
    }

    // <summary>
    // Instantiates a new panel.
    // </summary>
    // <param name="panelPrefab">Prefab to use.</param>
    // <returns>GameObject containing the panel instigated.</returns>
    public GameObject InstantiatePanel(GameObject panelPrefab)
    {
        // Instantiating dialog object,
        var panelGO = CreatePanelGameObject(panelPrefab);

        // This returns the new panel without calling SendToFront or any other setup.
        return panelGO;
    }

    // <summary>
    // Creates a new panel from a prefab.
    // </summary>
    // <param name="panelPrefab">Panel prefab to use.</param>
    // <returns>Returns a new panel GameObject.</returns>
    private GameObject CreatePanelGameObject(GameObject panelPrefab)
    {
        // Instantiating dialog
        var panelGO = Instantiate(panelPrefab, UICamera.transform.position, UICamera.transform.rotation);

        // Make panel as a UI child and reset things
        panelGO.transform.parent = UICamera.transform;
        // Reparenting through transform.parent keeps world scale, so the local scale is reset to 1
        // afterwards.
        panelGO.transform.localScale = Vector3.one;

        return panelGO;
    }

    // <summary>
    // Get the highest panel depth.
    // </summary>
    // <returns>returns the highest panel depth.</returns>
    public int GetHighestPanelDepth()
    {
        // Only UIPanels under this GameObject are counted, inactive ones excluded.
        var panels = GetComponentsInChildren<UIPanel>();

        // stating with offset.
        var highestDepth = -10;

        // With panels at depths 0 and 3 the result is 3. With no panels, or all of them below -10,
        // the result is -10.
        for (var i = 0; i < panels.Length; i++)
        {
            highestDepth = Mathf.Max(highestDepth, panels[i].depth);
        }

        return highestDepth;
    }

    // <summary>
    // Get the lowest panel depth.
    // </summary>
    // <returns>returns the lowest panel depth.</returns>
    public int GetLowestPanelDepth()
    {
        // Only UIPanels under this GameObject are counted, inactive ones excluded.
        var panels = GetComponentsInChildren<UIPanel>();

        // stating with offset.
        var lowestDepth = 10;

        // With panels at 2 and 5 the result is 2. Depths above 10 never raise it past 10, so an
        // empty scene gives 10 and SendToBack gets -40.
        for (var i = 0; i < panels.Length; i++)
        {
            lowestDepth = Mathf.Min(lowestDepth, panels[i].depth);
        }

        return lowestDepth;
    }
}
