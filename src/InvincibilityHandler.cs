/*
 * Gives a newly spawned car temporary invincibility: its colliders are disabled and its sprites
 * are drawn at a reduced alpha. During the final part of the duration that alpha flickers back
 * toward full opacity. When time runs out, or when invincibility does not apply, endInvincibility
 * restores full alpha, re-enables the colliders and removes the component. Timing values come from
 * playerVars and replace the field defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvincibilityHandler : MonoBehaviour {

    float invincibilityDuration = 3f;
    float invincibilityAlpha = .5f;
    float invincibilityFlickerDuration = 1f;
    float invincibilityFlickerSpeed = .3f;

    float diffAlpha;
    List<SpriteRenderer> renderers = new List<SpriteRenderer>();

	float totalTime;
    float currentTime;

    bool increase = true;

    Player p;
    
    public void Start () {
        p = GameManager.Instance.roomManager.getPlayerFromGameObject(gameObject);
        // Outside Playing there is no invincibility; renderers is still empty here, so only the
        // colliders are affected.
        if (GameManager.Instance.gameStatus != GameStatus.Playing) {
            endInvincibility();
            return;
        }

        // Stays -1 when the local player or its object is missing, which sends a bot to the else
        // branch below.
        var dist = -1f;
        if (transform != null && GameManager.Instance.player != null && GameManager.Instance.player.obj != null && GameManager.Instance.player.obj.transform != null) {
            dist = Vector3.Distance(transform.position, GameManager.Instance.player.obj.transform.position);
        }

        if (p.isBot) {
            // A bot spawning within 1.5 times maxCrownDistance of the local player gets
            // invincibility and has its score reset to zero; a bot farther away skips it.
            if (dist >= 0f && dist <= GameManager.Instance.roomManager.maxCrownDistance * 1.5f) {
                p.increaseScore(-p.score);
            }
            else {
                endInvincibility();
                return;
            }
        }

        var playerVars = GameManager.Instance.playerVars;
        invincibilityDuration = playerVars.invincibilityDuration;
        invincibilityAlpha = playerVars.invincibilityAlpha;
        invincibilityFlickerDuration = playerVars.invincibilityFlickerDuration; 
        invincibilityFlickerSpeed = playerVars.invincibilityFlickerSpeed;

        diffAlpha = 1f - invincibilityAlpha;

        
		initList();
		setInvis();
        enableColliders(false);

    }

	void initList () {
		renderers.Add(p.obj.GetComponent<SpriteRenderer>());

		renderers.Add(p.bumper.GetComponent<SpriteRenderer>());

		var wheelPos = Tools.getChildWithName(p.obj, "WheelsPos");
        renderers.Add(p.tireBackLeft.GetComponent<SpriteRenderer>());
		renderers.Add(p.tireBackRight.GetComponent<SpriteRenderer>());

		var frontLeft = Tools.getChildWithName(wheelPos, "FrontLeft");
		var frontLeftTire = Tools.getChildWithName(frontLeft, "Tire");
        if (frontLeftTire != null) {
            // Because first car doesn't have front tires
            renderers.Add(frontLeftTire.GetComponent<SpriteRenderer>());

            var frontRight = Tools.getChildWithName(wheelPos, "FrontRight");
            renderers.Add(Tools.getChildWithName(frontRight, "Tire").GetComponent<SpriteRenderer>());
        }
		

		var windowsPos = Tools.getChildWithName(p.obj, "WindowsPos");
        if (windowsPos != null) {
            var window = Tools.getChildWithName(windowsPos, "Windows");
            renderers.Add(window.GetComponent<SpriteRenderer>());
        }

		var reactorPos = Tools.getChildWithName(p.obj, "ReactorPos");
		var reactor = Tools.getChildWithName(reactorPos, "Reactor");
		renderers.Add(reactor.GetComponent<SpriteRenderer>());
	}

	public void Update () {

		// This is checked before deltaTime is added, so the frame after totalTime reaches the
		// duration ends invincibility.
		if (totalTime >= invincibilityDuration) {
			endInvincibility();
			return;
		}

		totalTime += Time.deltaTime;

		// Example with duration 3, flicker 1, speed 0.3 and alpha 0.5: alpha stays 0.5 until
		// totalTime passes 2, then ramps between 0.5 and 1 every 0.3 seconds.
		if (totalTime > invincibilityDuration - invincibilityFlickerDuration) {

			// Clamping keeps currentTime / invincibilityFlickerSpeed within 0 to 1 in setInvis.
			currentTime = Mathf.Min(invincibilityFlickerSpeed, currentTime + Time.deltaTime);

			if (currentTime >= invincibilityFlickerSpeed) {
				currentTime = 0;
				// Flipping together with the reset to 0 keeps alpha continuous: a rising ramp ends
				// at 1, and the falling ramp starts from diff = 1 - 0 = 1.
				increase = !increase;
			}
			setInvis();
		}
	}

	void setInvis () {
		if (totalTime < invincibilityDuration - invincibilityFlickerDuration) {
			subSetInvis(invincibilityAlpha);
		} else {
			float diff = currentTime / invincibilityFlickerSpeed;
			if (!increase) {
				diff = 1f - diff;
			}
			subSetInvis(invincibilityAlpha + diff * diffAlpha);
		}
	}

	void subSetInvis (float a) {
		foreach (var r in renderers) {
			var c = r.color;
			c.a = a;
            r.color = c;
		}
	}

	void endInvincibility () {
		subSetInvis(1f);
		enableColliders(true);
		Destroy(this);
	}

    void enableColliders (bool b) {
        var bodyCol = GetComponent<Collider2D>();
        var bumperCol = p.bumperCollider;
        bodyCol.enabled = b;
        bumperCol.enabled = b;
    }
}
