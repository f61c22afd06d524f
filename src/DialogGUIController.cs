using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

/// <summary>
/// Dialog with one OK button and any number of other option buttons. The chosen option index is
/// handed back through a Future&lt;int&gt;.
/// </summary>
public sealed class DialogGUIController : BaseGUIController {

    // <summary>
    // ContentLabel of Dialog.
    // </summary>
    public UILabel ContentLabel;

    // <summary>
    // Prefab of DialogButton.
    // </summary>
    public GameObject OptionSelectedButton;

    // <summary>
    // DialogButtonGrid of Dialog.
    // </summary>
    public UIGrid ButtonsGrid;

    // <summary>
    // Future object responsible for manage the current dialog and return it value assync.
    // </summary>
    private Future<int> _currentFuture;

    // <summary>
    // Color of ok button in the dialog.
    // </summary>
    public Color OkButtonColor = Color.red;

    // <summary>
    // Color of other (and cancel) buttons in the dialog.
    // </summary>
    public Color OtherButtonColor = Color.red;

    // <summary>
    // Initializes the dialog.
    // </summary>
    // <param name="contentText">Text in the body of the dialog.</param>
    // <param name="okMsg">Text of the OK button.</param>
    // <param name="cancelMsg">Text of Cancel button.</param>
    // <param name="otherMessages">Others buttons (if have).</param>
    // <returns>Returns the Future responsible for the dialog.</returns>
    public Future<int> InitDialog(string contentText, string okMsg, string cancelMsg = "", string[] otherMessages = null)
    {
        // This dialog should be always at front
        SendToFront();

        // Init future members
        _currentFuture = new Future<int>();

        // Setting content text
        ContentLabel.text = contentText;

        // Init other buttons firstly, including cancel
        if (!string.IsNullOrEmpty(cancelMsg))
        {
            // Option indices: OK is 0, cancel is 1, and entries of otherMessages are 2, 3 and so
            // on. ResolveDialog returns these same numbers.
            CreateDialogButton(cancelMsg, 1);
        }

        // A null or empty otherMessages adds no extra buttons. An empty cancelMsg adds no cancel
        // button.
        if (otherMessages != null)
        {
            for (var i = 0; i < otherMessages.Length; i++)
            {
                CreateDialogButton(otherMessages[i], i + 2);
            }
        }

        // The ok button will be the first button
        CreateDialogButton(okMsg, 0);

        // Enabling the dialog
        gameObject.SetActive(true);

        return _currentFuture;
    }

    private void CreateDialogButton(string optionMsg, int optionIndex)
    {
        // OK reuses the template object itself, while every other option is a clone added under
        // the grid. OK is created last so that clones are copied before the template is
        // relabelled, renamed and given a listener.
        var dialogButtonGO = optionIndex == 0 ? OptionSelectedButton : NGUITools.AddChild(ButtonsGrid.gameObject, OptionSelectedButton);
        var buttonBackground = dialogButtonGO.GetComponent<UI2DSprite>();
        var button = dialogButtonGO.GetComponent<UIButton>();
        // defaultColor is set as well as the sprite color, so the UIButton state tweens return to
        // the same tint.
        buttonBackground.color = button.defaultColor = optionIndex == 0 ? OkButtonColor : OtherButtonColor;

        // Setuping label
        var buttonLabel = dialogButtonGO.GetComponentsInChildren<UILabel>(true)[0];
        // The first UILabel found, inactive ones included, takes the text. A button prefab with no
        // label makes the [0] index throw.
        buttonLabel.text = optionMsg;

        // Setuping OnClick behaviour
        var buttonListener = dialogButtonGO.GetComponent<GUIEventListener>();
        if (buttonListener == null)
            buttonListener = dialogButtonGO.AddComponent<GUIEventListener>();
        // Clicking sends ResolveDialog to this dialog with the option index as a string.
        buttonListener.TargetGameObject = gameObject;
        buttonListener.OnClickMethodName = "ResolveDialog";
        buttonListener.OnClickParameter = optionIndex.ToString();

        // Prefix the name of the button with its option index
        dialogButtonGO.name = string.Format("{0}_{1}", optionIndex, dialogButtonGO.name);

        // Active button
        dialogButtonGO.SetActive(true);

        // This asks the grid to lay out its children again, so each new button is placed.
        ButtonsGrid.repositionNow = true;
    }

    public void ResolveDialog(string selectedValue)
    {
        // The text came from optionIndex.ToString(), so it always parses. The caller receives 0
        // for OK, 1 for cancel and 2 or more for others.
        _currentFuture.Value = System.Convert.ToInt32(selectedValue);

        Destroy(gameObject);
    }
}
