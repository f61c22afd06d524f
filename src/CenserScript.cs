/*
 * Runs the player's weapon, whose shots draw from an ammo gauge between 0 and 1, in a fixed order
 * each Update. After the character dies it only hides effects. Otherwise it samples device shake
 * and updates the glow and aim cue. It then holds the gauge frozen after depletion, refills it at
 * the depleted rate until full, or regenerates it normally. Finally it fires if shot input is set
 * and the cooldown has passed. A shot from a full gauge adds two flame projectiles at ±10 degrees;
 * Frenzy keeps the gauge full, and RefillAmmoGauge fills it and lifts depletion.
 */
using Assets.aaaGame.Scripts;
using Assets.aaaGame.Scripts.Infra;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

public class CenserScript : MonoBehaviour {		
	[Tooltip("This is the sprite render which will glow when Powerup is active!")]
	public SpriteRenderer SpriteRenderer;
	public ParticleSystem GaugeFullParticleSystem;
	private bool _isDepleted;
	public bool ExplosiveActive;
	[SerializeField]
	private Transform _censerShotOrigin;
	
	public bool IsDepleted { get { return _isDepleted; } }
    private float _lastFreezeTime = -1;
    private float _lastShot = -1;
	public float CurrentShotSpeed = 5;
	/// <summary>
	/// Starts full, so the first shot is a flame shot.
	/// </summary>
	private float _currentAmmoGaugeValue = 1;
	public bool BounceActive { get { return Game.Instance.CurrentActivePowerup != null && Game.Instance.CurrentActivePowerup.PowerupObject.CurrentPowerupKind == PowerupObject.PowerupKind.Bounce; } }
	public bool FrenzyActive { get { return Game.Instance.CurrentActivePowerup != null && Game.Instance.CurrentActivePowerup.PowerupObject.CurrentPowerupKind == PowerupObject.PowerupKind.Frenzy; } }
	/// <summary>
	/// A full gauge, within float tolerance, turns the next shot into a three-projectile flame
	/// shot.
	/// </summary>
	public bool FlameActive { get { return Mathf.Approximately(_currentAmmoGaugeValue, 1); } }
	public float CurrentAmmoGaugeValue { get { return _currentAmmoGaugeValue; } }

	public void RefillAmmoGauge() {
		_currentAmmoGaugeValue = 1;
		// Lifting depletion here lets shooting resume right away rather than after the depleted
		// refill.
		if (_isDepleted) {
			ReenableShots();
		}
	}

	public SpriteRenderer ShotDirectionCueSpriteRenderer;
	private float _lastShotDirectionCueFadeIn;

	// Use this for initialization
	protected void Start() {
		// OR-ed in, so the configuration can force explosive shots on but cannot turn off an
		// inspector setting.
		ExplosiveActive |= Game.Instance.GameConfiguration.ForceExplosiveShot;
		InputManager.Instance.ShotInput = false;
		CurrentShotSpeed = Game.Instance.GameConfiguration.ShotSpeed;
		if (_censerShotOrigin == null) {
			_censerShotOrigin = transform;
		}
		// Preloads the pools for both prefabs that ShootProjectile draws from.
		ObjectPoolController.Preload(Game.Instance.GameConfiguration.DefaultShotPrefab);
		ObjectPoolController.Preload(Game.Instance.GameConfiguration.DefaultFlamePrefab);
	}
    void ReenableShots() {
		_isDepleted = false;
	}

	/// <summary>
	/// True for AmmoGaugeFreezeTimeOnDepletion seconds after CenserDepleted; a full gauge, from a
	/// refill or from frenzy, ends it early.
	/// </summary>
	bool IsFrozen { get { return _currentAmmoGaugeValue < 1 && Time.time < _lastFreezeTime + Game.Instance.GameConfiguration.AmmoGaugeFreezeTimeOnDepletion; } }

    /// <summary>
    /// Clears the input flag so a press made while blocked does not fire later; the cooldown sound
    /// plays only when depleted.
    /// </summary>
    void ConsumeShotInput() {
        if(_isDepleted && InputManager.Instance.ShotInput) {
            AudioController.Play("BarOnCooldown");
        }
        InputManager.Instance.ShotInput = false;
    }

    //Device Shake powerup
    private const float DeviceShakeTimeTolerance = 0.1f;
    /// <summary>
    /// True for 0.1 seconds after the last strong enough shake, bridging frames where the
    /// acceleration reading does not change.
    /// </summary>
    public bool IsShakingDevice {
        get { return Time.time < _lastDeviceShakeTime + DeviceShakeTimeTolerance; }
    }
    public float CurrentShakePowerupBonus { get; set; }

    private Vector3 _lastInputAcceleration;
    private float _deltaAccelerationMagnitude;
    private float _lastDeviceShakeTime = -1;
	public void Update() {
	    if (Game.Instance.CurrentCharacterController && Game.Instance.CurrentCharacterController.IsDead) {
            //Game Over
            if (GaugeFullParticleSystem.isPlaying) {
			    GaugeFullParticleSystem.Stop(true);
	     	}
            if (ShotDirectionCueSpriteRenderer.enabled) {
                ShotDirectionCueSpriteRenderer.enabled = false;
            }
            return;
        }

        var currentSpeedMultiplier = 1f;
        // Acceleration is sampled only while a shake bonus exists; a change in reading larger than
        // ShakeRequiredToActivatePowerup counts as a shake.
        if (CurrentShakePowerupBonus > 0) {
            Vector3 inputAcceleration = Input.acceleration;
            if (!inputAcceleration.Equals(_lastInputAcceleration)) {
                var deviceMotion = (inputAcceleration - _lastInputAcceleration);
                _deltaAccelerationMagnitude = deviceMotion.magnitude;
                if (_deltaAccelerationMagnitude > Game.Instance.ProductsConfiguration.ShakeRequiredToActivatePowerup) {
                    _lastDeviceShakeTime = Time.time;
                }
                _lastInputAcceleration = inputAcceleration;
            }
        }
        // While shaking, gauge refill speeds up by the bonus (e.g. a bonus of 0.5 gives 1.5
        // times), but shooting is refused further down.
        currentSpeedMultiplier += IsShakingDevice ? CurrentShakePowerupBonus : 0;

        UpdatePowerupGlow();
        UpdateShotDirectionCue();

        if (FrenzyActive) {
            // Set before the freeze check, so frenzy also ends any freeze, since IsFrozen needs a
            // gauge below 1.
            _currentAmmoGaugeValue = 1;
        }

		if (IsFrozen) {
			ConsumeShotInput();
			return;
		}

        if (_isDepleted) {
            // The rate is the multiplier over the replenish time, e.g. 2 seconds at multiplier 1
            // gives 0.5 per second, so an empty gauge fills in 2 seconds after the freeze.
            var ammoBarOvercharge = currentSpeedMultiplier *  1/Game.Instance.GameConfiguration.AmmoGaugeReplenishTimeSecondsOnDepletion;
            _currentAmmoGaugeValue = Mathf.Clamp01(_currentAmmoGaugeValue + (ammoBarOvercharge * Time.deltaTime));
            if (_currentAmmoGaugeValue < 1) {
		        ConsumeShotInput();
		        return;
		    }
            // Only a full gauge ends depletion; the code then falls through to the normal path,
            // where the full gauge starts the particle.
            ReenableShots();
        }
		if (_currentAmmoGaugeValue < 1) {
			var ammoBarRegeneration = currentSpeedMultiplier * 1 / Game.Instance.GameConfiguration.AmmoGaugeReplenishTimeSeconds;
            _currentAmmoGaugeValue = Mathf.Clamp01(_currentAmmoGaugeValue + (ammoBarRegeneration * Time.deltaTime));
            if (_currentAmmoGaugeValue < 1) { // can be 1 if just refilled with powerup
	            if (GaugeFullParticleSystem.isPlaying) {
				    GaugeFullParticleSystem.Stop(true);
			     }
            }
        }
        else if (!GaugeFullParticleSystem.isPlaying) {
            GaugeFullParticleSystem.Play(true);
        }
        
		if (InputManager.Instance.ShotInput) {
            ConsumeShotInput();
            // The input is consumed even when the cooldown blocks the shot, so early presses are
            // dropped rather than queued.
            if (!Game.Instance.CurrentCharacterController.IsDead && Time.time > _lastShot + Game.Instance.GameConfiguration.ShootCooldownTime) {
                if (!_isDepleted && !IsShakingDevice) {
				    Shoot();
				    // Each shot costs 1/ShotsPerAmmoGauge, e.g. 4 gives 0.25, so four shots empty
				    // a full gauge; the Approximately check catches float residue left by the
				    // subtraction.
				    _currentAmmoGaugeValue = Mathf.Max(0, _currentAmmoGaugeValue - AmmoGaugeRequiredToShoot);
				    if (Mathf.Approximately(0, _currentAmmoGaugeValue)) {
						CenserDepleted();
				    }
                } else {
					AudioController.Play("BarOnCooldown");
                }
            }
        }

	}

	/// <summary>
	/// Records when the freeze starts and marks the censer depleted; an analytics event is sent
	/// each time.
	/// </summary>
	private void CenserDepleted() {
		AudioController.Play("BarOnCooldown");
		_lastFreezeTime = Time.time;
		_isDepleted = true;
		AnalyticsController.Instance.TrackDesignEvent("BarDepleted");
	}

	/// <summary>
	/// One shot's share of the gauge; a float division, as ShotsPerAmmoGauge is an int.
	/// </summary>
	float AmmoGaugeRequiredToShoot { get { return 1f/Game.Instance.GameConfiguration.ShotsPerAmmoGauge; } }

	public void Shoot() {
		AudioController.Play("PopeShoots");
		var baseShotRotation = Quaternion.FromToRotation(Vector3.up, InputManager.Instance.ShotinputVector);

		_lastShot = Time.time;
		var baseShot = ShootProjectile(baseShotRotation);
		// Tested before Update deducts the cost, so the shot that leaves a full gauge is the flame
		// shot.
		if (FlameActive) {
			var leftFlame = ShootProjectile(baseShotRotation, -10);
			var rightFlame = ShootProjectile(baseShotRotation, 10);
			
			// Each of the three shots holds the other two in its group.
			baseShot.ShotScriptGroup.Add(leftFlame);
			baseShot.ShotScriptGroup.Add(rightFlame);
			
			leftFlame.ShotScriptGroup.Add(baseShot);
			leftFlame.ShotScriptGroup.Add(rightFlame);

			rightFlame.ShotScriptGroup.Add(leftFlame);
			rightFlame.ShotScriptGroup.Add(baseShot);
		}
	}

	private ShotScript ShootProjectile(Quaternion baseRotation, float angleFromCenser = 0) {
		GameObject shot;
		// The centre shot is the only one at angle 0: it uses the default prefab and is the only
		// one that may bounce or explode, while the side shots use the flame prefab.
		if (Mathf.Approximately(0, angleFromCenser)) {
			shot = ObjectPoolController.Instantiate(Game.Instance.GameConfiguration.DefaultShotPrefab, _censerShotOrigin.position, baseRotation);
		}
		else {
			shot = ObjectPoolController.Instantiate(Game.Instance.GameConfiguration.DefaultFlamePrefab, _censerShotOrigin.position, baseRotation);
			shot.transform.Rotate(0, 0, angleFromCenser);
		}

		var shotScript = shot.GetComponent<ShotScript>();
		shotScript.ShotSpeed = CurrentShotSpeed;
		// Frenzy speed is the extra multiplier plus one, e.g. 0.5 gives 1.5 times.
		shotScript.ShotSpeedMultiplier = FrenzyActive ? Game.Instance.GameConfiguration.PowerupFrenzyExtraSpeedMultiplier + 1 : 1;
		shotScript.FlameActive = !Mathf.Approximately(0, angleFromCenser);
		shotScript.BounceActive = BounceActive && Mathf.Approximately(0, angleFromCenser);
		shotScript.ExplosiveActive = ExplosiveActive && Mathf.Approximately(0, angleFromCenser);

		if (Mathf.Approximately(0, angleFromCenser)) {
			// Both renderers are set explicitly, so a reused shot does not keep the look of its
			// previous use.
			shotScript.DefaultShotSpriteRenderer.enabled = !BounceActive;
			shotScript.BounceShotSpriteRenderer.enabled = BounceActive;
		}
		return shotScript;
	}


	public void OnDisable() {
		if (ShotDirectionCueSpriteRenderer.enabled) {
			ShotDirectionCueSpriteRenderer.enabled = false;
		}
	}

	void UpdateShotDirectionCue() {
		// Hidden while not aiming, or when the aim vector is zero and has no direction to show.
		if (!InputManager.Instance.IsShooting || InputManager.Instance.CurrentShotinputVector.Equals(Vector2.zero)) {
			if (ShotDirectionCueSpriteRenderer.enabled) {
				ShotDirectionCueSpriteRenderer.enabled = false;
			}
			return;
		}
		if (!ShotDirectionCueSpriteRenderer.enabled) {
			// Records when the cue appears so it fades in from that moment.
			_lastShotDirectionCueFadeIn = Time.time;
			ShotDirectionCueSpriteRenderer.enabled = true;
		}

		// Alpha rises from 0 to 1 over DirectionCueFadeInTime, e.g. 0.1 seconds into a 0.2 second
		// fade gives 0.5.
		ShotDirectionCueSpriteRenderer.color = new Color(1, 1, 1, Mathf.InverseLerp(_lastShotDirectionCueFadeIn, _lastShotDirectionCueFadeIn + Game.Instance.GameConfiguration.DirectionCueFadeInTime, Time.time));
		// Placed DirectionCueDistance from the censer along the aim direction.
		ShotDirectionCueSpriteRenderer.transform.position = (Vector2)transform.position + InputManager.Instance.CurrentShotinputVector.normalized * Game.Instance.GameConfiguration.DirectionCueDistance;
		ShotDirectionCueSpriteRenderer.transform.rotation = Quaternion.FromToRotation (Vector3.up, InputManager.Instance.CurrentShotinputVector);
	}

	public void UpdatePowerupGlow() {
		if (!FrenzyActive && !BounceActive && !IsShakingDevice) {
			// Clears the highlight only when it is not already zero, so the material is not
			// written every frame.
			if (!Mathf.Approximately(SpriteRenderer.material.GetFloat("_HighlightAlpha"), 0)) {
				SpriteRenderer.material.SetFloat("_HighlightAlpha", 0);
			}	
			return;
		}
		var blinksPerSecond = Game.Instance.GameConfiguration.AmmoGaugeBarBlinkAmount/Game.Instance.GameConfiguration.AmmoGaugeBarBlinkDuration;
		// The blink phase follows Time.time, not the moment the powerup started.
		var alpha = Mathf.Clamp01(Game.Instance.GameConfiguration.AmmoGaugeBlinkMaxAlpha * Mathf.Abs(Mathf.Sin(Mathf.PI * blinksPerSecond * Time.time)));
		var color = Color.red;
		// Frenzy takes precedence over bounce, and bounce over shake.
		if (FrenzyActive)
			color = Color.red;
		else if (BounceActive)
			color = Color.blue;
	    else if (IsShakingDevice)
	        color = Color.green;

		SpriteRenderer.material.SetFloat("_HighlightAlpha", alpha);
		SpriteRenderer.material.SetColor("_HighlightColor", color);
	}


}
