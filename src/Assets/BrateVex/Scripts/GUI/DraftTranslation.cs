/*
 * Fills the UILabel on the same GameObject with the text Language.Get returns for DraftKey,
 * whenever the component is enabled or UpdateTranslation is called, then applies the chosen case
 * style.
 */
using System;

namespace Assets.BrateVex.Scripts.GUI {

    using UnityEngine;

    public class DraftTranslation : MonoBehaviour {

        public const string GameWorksheet = "General";

        public string DraftKey;

        public TextStyles TextStyle = TextStyles.Normal;

        // <summary>
        // Available styles to use with the translated text
        // </summary>
        public enum TextStyles {
            Normal,
            Uppercase,
            Lowercase
        }

        // <summary>
        // Reference to the UILabel component when creating draft
        // </summary>
        private UILabel _uiLabel;

        public void OnEnable() {
            UpdateTranslation();
        }

        public void UpdateTranslation()
        {
            // A UILabel must be on this GameObject; it is looked up on first use and then cached.
            if (_uiLabel == null) {
                _uiLabel = GetComponent<UILabel>();
            }

            _uiLabel.text = Language.Get(DraftKey);

            // Normal matches no case, so the looked-up text stays as it is.
            switch(TextStyle) {
                case TextStyles.Uppercase:
                    _uiLabel.text = _uiLabel.text.ToUpper();
                    break;

                case TextStyles.Lowercase:
                    _uiLabel.text = _uiLabel.text.ToLower();
                    break;    
            }
        }
    }
}
