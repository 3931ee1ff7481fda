/*
 * Sizes a bar's width to Current out of Max, clamping Current to 0..Max, with no events and no
 * slider input.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatBar : MonoBehaviour
{
	public RectTransform SliderTransform;
	
	float SliderMax;
	private float _current	= 0;
	public float Max {get;set;}
	public float Current { 
		get{return _current;}
		set{
			float newValue = Mathf.Clamp(value, 0, Max);
			if(_current != newValue)
			{
				_current = value > Max ? Max : newValue;
				SetBarSlider();
			}
			
		}
	}

	RectTransform imageTransform;
	Vector3 imagePos;
	float zAdjust = 0;
    void Awake()
    {
    	SliderMax = SliderTransform.sizeDelta.x;
        Max = 100;
        Current = 0;
        imageTransform = GetComponentInChildren<RectTransform>();
        imagePos = imageTransform.localPosition;

        zAdjust = 0;
        SetBarSlider();
    }

    void SetBarSlider()
    {
    	// Until Awake has found the image transform, a change to Current is stored but the bar is
    	// not resized.
    	if(imageTransform == null)
    		return;

    	float ratio = Current / (float)Max;

    	Vector2 pos = SliderTransform.sizeDelta;
    	pos.x = SliderMax * ratio;
    	SliderTransform.sizeDelta = pos;

    	//handle images on top of the ui bar
    	Vector3 newPos = imagePos;
    	// Each call alternates the child image's z offset between +0.2 and +0.1 from its starting
    	// position.
    	if(zAdjust > 0)
    	{
    		newPos.z += 0.1f;
    		zAdjust = 0;
    	}else{
    		newPos.z += 0.2f;
    		zAdjust = 1;
    	}
		imageTransform.localPosition = newPos;
    }

}
