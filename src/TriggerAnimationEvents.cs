/*
 * Makes a sprite object react to a single-finger tap. Each frame it casts a ray from the main
 * camera through a finished touch, and if the ray hits this object's collider within 100 units, it
 * plays an optional sound and fires an Animator trigger. Other code can fire any trigger the same
 * way. Disabling the object restores the sprite and animator state recorded at Start.
 */
using UnityEngine;

public class TriggerAnimationEvents : MonoBehaviour {

    [SerializeField]
    private Animator _animator;

    private SpriteRenderer _spriteRenderer;

    private Sprite _defaultSprite;
    private int _defaultStateNameHash;

    private bool _canReset;
    public string AudioOnClick;

    public bool EnableClickEvents = true;
    public string OnClickTrigger = "Clicked";


    public Animator Animator {
        get {
            if (_animator == null) {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    // Use this for initialization
    public void Start() {
        _spriteRenderer = GetComponent<SpriteRenderer>();

        if (_animator == null) {
            _animator = GetComponent<Animator>();
        }

        // Layer 0's state at Start becomes the default that Reset returns to, along with the
        // starting sprite.
        _defaultStateNameHash = _animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        _defaultSprite = _spriteRenderer.sprite;
        _canReset = true;
    }

    public void OnDisable() {
        Reset();
    }

    public void Reset() {
        // Set only in Start, so a disable before Start skips Reset.
        if (!_canReset) {
            return;
        }

        _spriteRenderer.sprite = _defaultSprite;
        _animator.Play(_defaultStateNameHash);
    }

    private void TriggerClick() {
        if (!string.IsNullOrEmpty(AudioOnClick)) {
            AudioController.Play(AudioOnClick);
        }

        _animator.SetTrigger(OnClickTrigger);
    }

    public void TriggerAnimatorEvent(string eventTrigger, string audioToPlay = null) {
        if (!string.IsNullOrEmpty(audioToPlay)) {
            AudioController.Play(audioToPlay);
        }

        _animator.ResetTrigger(eventTrigger);
        _animator.SetTrigger(eventTrigger);
    }

    public void Update() {
        DetectTouch();
    }

    public void DetectTouch() {
        if (!Camera.main) {
            return;
        }

        // Only a single-finger touch counts, and only on release.
        if (Input.touchCount == 1) {
            if (Input.GetTouch(0).phase == TouchPhase.Ended) {
                var ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                var hit = new RaycastHit();
                // Collider.Raycast tests this collider alone, so other objects in front do not
                // block the tap.
                if (EnableClickEvents && GetComponent<Collider>() && GetComponent<Collider>().Raycast(ray, out hit, 100.0f)) {
                    //the object identified by hit.transform was clicked
                    TriggerClick();
                }
            }
        }
    }
}
