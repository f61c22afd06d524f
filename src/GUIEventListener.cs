/*
 * Relays UI events received by this GameObject to TargetGameObject as SendMessage calls, with one
 * method name and one optional string parameter per event kind. An empty method name ignores that
 * event, and a disabled component ignores every event. Click, hover, activate and tooltip send
 * either the parameter or no argument. Press and slider send the event value, paired with the
 * parameter in a List<object> when a parameter is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIEventListener : MonoBehaviour {
    /// <summary>
    /// This object receives every relayed message, so it must be set whenever any method name is
    /// non-empty.
    /// </summary>
    public GameObject TargetGameObject;
    public string OnClickParameter = string.Empty;
    public string OnClickMethodName = string.Empty;
    public string OnPressParameter = string.Empty;
    public string OnPressMethodName = string.Empty;
    public string OnHoverInParameter = string.Empty;
    public string OnHoverInMethodName = string.Empty;
    public string OnHoverOutParameter = string.Empty;
    public string OnHoverOutMethodName = string.Empty;
    public string OnSliderChangeParameter = string.Empty;
    public string OnSliderChangeMethodName = string.Empty;
    public string OnActivateParameter = string.Empty;
    public string OnActivateMethodName = string.Empty;
    public string OnTooltipParameter = string.Empty;
    public string OnTooltipMethodName = string.Empty;

    private void OnClick() {
        if (!enabled) return;

        if (OnClickMethodName.Equals(string.Empty))
            return;

        if (OnClickParameter.Equals(string.Empty)) {
            TargetGameObject.SendMessage(OnClickMethodName);
        }
        else {
            TargetGameObject.SendMessage(OnClickMethodName, OnClickParameter);
        }
    }

    private void OnPress(bool isPressed) {
        if (!enabled) return;

        if (OnPressMethodName.Equals(string.Empty))
            return;

        if (OnPressParameter.Equals(string.Empty)) {
            TargetGameObject.SendMessage(OnPressMethodName, isPressed);
        }
        else {
            // The receiver gets a single List<object> argument: index 0 is the pressed state as a
            // boxed bool and index 1 is the parameter string. For example, a press with parameter
            // "a" sends [true, "a"].
            var pressParams = new List<object>
            {
                isPressed,
                OnPressParameter
            };

            TargetGameObject.SendMessage(OnPressMethodName, pressParams);
        }
    }

    private void OnHover(bool isHover) {
        if (!enabled) return;

        // Entering and leaving hover go to separate method names, each with its own parameter.
        if (isHover) {
            if (OnHoverInMethodName.Equals(string.Empty))
                return;

            if (OnHoverInParameter.Equals(string.Empty)) {
                TargetGameObject.SendMessage(OnHoverInMethodName);
            }
            else {
                TargetGameObject.SendMessage(OnHoverInMethodName, OnHoverInParameter);
            }
        }
        else {
            if (OnHoverOutMethodName.Equals(string.Empty))
                return;

            if (OnHoverOutParameter.Equals(string.Empty)) {
                TargetGameObject.SendMessage(OnHoverOutMethodName);
            }
            else {
                TargetGameObject.SendMessage(OnHoverOutMethodName, OnHoverOutParameter);
            }
        }
    }

    private void OnSliderChange(float sliderValue) {
        if (!enabled) return;

        if (OnSliderChangeMethodName.Equals(string.Empty))
            return;

        if (OnSliderChangeParameter.Equals(string.Empty)) {
            TargetGameObject.SendMessage(OnSliderChangeMethodName, sliderValue);
        }
        else {
            // This uses the same pairing as OnPress: index 0 holds the slider value as a boxed
            // float and index 1 holds the parameter.
            var sliderParams = new List<object>
            {
                sliderValue,
                OnSliderChangeParameter
            };

            TargetGameObject.SendMessage(OnSliderChangeMethodName, sliderParams);
        }
    }

    private void OnActivate(bool isActive) {
        if (!enabled) return;

        // Only activation is relayed; deactivation is dropped before the method name is checked.
        if (!isActive)
            return;

        if (OnActivateMethodName.Equals(string.Empty))
            return;

        if (OnActivateParameter.Equals(string.Empty)) {
            TargetGameObject.SendMessage(OnActivateMethodName);
        }
        else {
            TargetGameObject.SendMessage(OnActivateMethodName, OnActivateParameter);
        }
    }

    private void OnTooltip(bool show) {
        if (!enabled) return;

        // Hiding always clears the tooltip text through UITooltip, even when no tooltip method is
        // configured.
        if (!show) {
            UITooltip.ShowText(null);
            return;
        }

        if (OnTooltipMethodName.Equals(string.Empty))
            return;

        // A null parameter is treated like an empty one and sends the message with no argument.
        if (OnTooltipParameter == null || OnTooltipParameter.Equals(string.Empty)) {
            TargetGameObject.SendMessage(OnTooltipMethodName);
        }
        else {
            TargetGameObject.SendMessage(OnTooltipMethodName, OnTooltipParameter);
        }
    }
}
