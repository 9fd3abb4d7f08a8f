using UnityEngine;

/// <summary>
/// While isActive is set, the button blinks: its CanvasGroup alpha swings between 1 and minAlpha
/// once a period, by unscaled time. Turned off, the alpha it had comes back.
/// </summary>
public class ButtonBlinker : MonoBehaviour
{
	//===========================================================================================
	public bool isActive;

	private const float period = 1.2f;
	private const float minAlpha = 0.4f;

	private CanvasGroup group;
	private bool blinking;
	private float baseAlpha;

	//===========================================================================================
	void Update()
	{
		if (isActive)
		{
			if (!blinking)
			{
				if (group == null) group = GetComponent<CanvasGroup>();
				if (group == null) group = gameObject.AddComponent<CanvasGroup>();
				baseAlpha = group.alpha;
				blinking = true;
			}

			// Starts bright, dims to minAlpha at half a period, and is bright again at its end.
			float t = (Mathf.Cos(Time.unscaledTime * 2f * Mathf.PI / period) + 1f) / 2f;
			group.alpha = Mathf.Lerp(minAlpha, 1f, t);
		}
		else if (blinking)
		{
			blinking = false;
			group.alpha = baseAlpha;
		}
	}
}
