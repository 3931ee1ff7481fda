/*
 * Animates a combo label that moves up 0.2 local units and loses 0.015 alpha on each fixed step,
 * then destroys itself 1.6 seconds after Start.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class ComboPresentation : MonoBehaviour
{
	public TextMeshPro TitleText;
	public TextMeshPro ValueText;

	float alphaSub = 0;

	// Use this for initialization
	void Start()
	{
		alphaSub = 0.015f;

		StartCoroutine(DoAction(1.6f));
	}
	
	// Update is called once per frame
	void Update()
	{

	}

	void FixedUpdate()
	{
		Vector3 scale = gameObject.transform.localPosition;
		scale.y += 0.2f;
		gameObject.transform.localPosition = scale;

		// Fade out.
		TitleText.color = DoTextFade(TitleText.color);
		ValueText.color = DoTextFade(ValueText.color);
	}

	Color DoTextFade(Color color)
	{
		// Clamps to zero so alpha never goes negative after the last step.
		if (color.a > alphaSub)
			color.a -= alphaSub;
		else
			color.a = 0;

		return color;
	}

	public void SetValue(int value)
	{
		// A value of 3 shows as "x3".
		ValueText.text = "x" + value;
	}

	IEnumerator DoAction(float wait)
	{
		yield return new WaitForSeconds(wait);

		Destroy(gameObject);
	}
}
