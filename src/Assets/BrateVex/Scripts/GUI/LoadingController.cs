using System;
using UnityEngine;

namespace Assets.BrateVex.Scripts.GUI
{
public class LoadingController : BaseGUIController 
{
    // <summary>
    // If the loading sprite is rotating
    // </summary>
    [NonSerialized]
    public bool _isLoading;

    // <summary>
    // Loading Text UILabel.
    // </summary>
    public UILabel LoadingLabel;

    // <summary>
    // GameObject object of LoadingLabel.
    // </summary>
    private GameObject _loadingLabelGO;

    // <summary>
    // Speed of rotating the loading png
    // </summary>
    public float RotatingSpeed = 180.0f;

    // <summary>
    // Sprite containing the loading image
    // </summary>
    public UI2DSprite LoadingSprite;

    // <summary>
    // GameObject object of colliders.
    // </summary>
    public GameObject ColliderGO;

    // <summary>
    // Transform object of LoadingSprite.
    // </summary>
    private Transform _loadingSpriteTransform;

    // <summary>
    // GameObject object of LoadingSprite.
    // </summary>
    private GameObject _loadingSpriteGO;

    // <summary>
    // Background Texture.
    public UITexture BackgroundTexture;

    // <summary>
    // Current Texture object, used mainly by SetLoadingState method.
    // </summary>
    private Texture2D  _currentTextureObject;
    
    private float _lastAspectRatio;

    // <summary>
    // Enables / Disable the loading indicator.
    // </summary>
    public void SetLoadingState(bool state, string loadingText = null) {

    #if UNITY_IPHONE || UNITY_ANDROID
        if (state) {
            Handheld.StartActivityIndicator();
        }
        else {
            Handheld.StopActivityIndicator();
        }
    #endif

      _isLoading = state;

      if (LoadingLabel != null) {
          LoadingLabel.text = loadingText;
      }
    }

    public void UpdateCurrentTextureObject() {
        _currentTextureObject.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        _currentTextureObject.Apply();
    }

    private void Start() {

        // Initialize Transform members
        _loadingSpriteTransform = LoadingSprite.transform;
        
        // Initialize GameObject object references
        _loadingSpriteGO = LoadingSprite.gameObject;
        _loadingLabelGO  = LoadingLabel.gameObject;
        
        TryCreateBackgroundTexture();
    }

    private void TryCreateBackgroundTexture() {
        var newAspectRatio = Screen.width / (float)Screen.height;
        if (Mathf.Approximately(_lastAspectRatio, newAspectRatio) && _currentTextureObject.width == Screen.width && _currentTextureObject.height == Screen.height) 
        {
          return;
        }
        _lastAspectRatio = newAspectRatio;
       
        if (_currentTextureObject) {
            Destroy(_currentTextureObject);
        }

        _currentTextureObject = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        BackgroundTexture.mainTexture = _currentTextureObject;
    }

    public void Update() {

        TryCreateBackgroundTexture();

        // Check if Loading
        if (_isLoading) {

            if (!_loadingSpriteGO.activeSelf) {
                _loadingSpriteGO.SetActive(true);
                ColliderGO.SetActive(true);
                _loadingLabelGO.SetActive(true);

                // The Loading must be always to front
                SendToFront();
            }

            _loadingSpriteTransform.Rotate(-Vector3.forward * RotatingSpeed * Time.unscaledDeltaTime);
        } else {
          
            if (_loadingSpriteGO.activeSelf)
            {
                _loadingSpriteGO.SetActive(false);
                ColliderGO.SetActive(false);
                _loadingLabelGO.SetActive(false);
            }
        }

    }
}
}
