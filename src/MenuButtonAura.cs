using UnityEngine;

/// <summary>
/// Glow behind a menu button, taken from the "objects/menu_button_aura" pool by its owner, which
/// places, scales and fades it. Init picks the idle animation: a slow turn, a pulse of the scale and
/// a blink. It runs in Update, so it goes on when the owner hides the aura and shows it again.
/// </summary>
public class MenuButtonAura : MonoBehaviour
{
	private float menuButtonAuraRotationSpeed = 40.0f;
	private float menuButtonAuraPulsePeriod = 1.2f;
	private float menuButtonAuraPulseScale = 0.08f;
	private float menuButtonAuraBlinkPeriod = 0.8f;

	private bool rotate;
	private bool pulse;
	private bool blink;
	private float time;
	private Vector3 baseScale;
	private Vector3 lastScale;

	public void Init(bool rotateIn, bool pulseIn, bool blinkIn = false)
	{
		rotate = rotateIn;
		pulse = pulseIn;
		blink = blinkIn;
		time = 0;
		// A pooled aura keeps the angle it had when it was returned.
		transform.localEulerAngles = Vector3.zero;
		GetComponent<SpriteRenderer>().enabled = true;
	}

	void Update()
	{
		time += Time.deltaTime;

		if (rotate)
			transform.Rotate(0, 0, -menuButtonAuraRotationSpeed * Time.deltaTime);

		if (pulse)
		{
			// A scale set by the owner since the last frame becomes the size the pulse swings around.
			if (transform.localScale != lastScale)
				baseScale = transform.localScale;
			float factor = 1 + menuButtonAuraPulseScale * Mathf.Sin(time * 2 * Mathf.PI / menuButtonAuraPulsePeriod);
			lastScale = transform.localScale = new Vector3(baseScale.x * factor, baseScale.y * factor, baseScale.z);
		}

		// Blinks by hiding the sprite, so the opacity the owner gave the aura is kept.
		if (blink)
			GetComponent<SpriteRenderer>().enabled = Mathf.Repeat(time, menuButtonAuraBlinkPeriod) < menuButtonAuraBlinkPeriod / 2;
	}
}
