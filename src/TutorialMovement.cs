/*
 * Sways a tutorial finger along a figure-eight path. t advances by a fixed amount each frame and
 * wraps at 2π.
 */
using UnityEngine;

public class TutorialMovement : MonoBehaviour
{
	[SerializeField]
	private RectTransform Finger;
	private float t = 0f;
	[SerializeField] float animationSpeed = 0.01f;

	// Sway width
	[SerializeField] float width = 180f;
	// amplitude of height
	[SerializeField] float height = 80f;

	private void Update()
	{
		t += animationSpeed;
		if (t > Mathf.PI * 2f)
		{
			t -= Mathf.PI * 2f;
		}

		float x = Mathf.Sin(t);
		// Multiplying by its own absolute value keeps the sign while squaring the sway. The
		// vertical term uses 2t, giving two vertical cycles per horizontal one.
		x *= Mathf.Abs(x);
		Finger.localPosition = new Vector3(
			x * width,
			Mathf.Sin(2f * t) * height,
			0f);
	}
}
