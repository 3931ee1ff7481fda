/*
 * Drives a bar whose width follows Current out of Max, linked to a UI Slider that works on a 0 to
 * 1 fraction. OnSliderChanged and SetValue convert between that fraction and Current. Changes
 * raise valueChangedEvent, and releasing the slider raises sliderReleasedEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SliderBar : MonoBehaviour
{
	public RectTransform SliderTransform;
	public Slider Slider;
	
	public event Action valueChangedEvent;
	public event Action sliderReleasedEvent;
	
	float SliderMax;
	private float _current	= 0;
	private bool changed = false;
	public float Max {get;set;}
	public float Current { 
		get{return _current;}
		set{
			// Values are clamped to 0..Max, and the event only fires when the stored value
			// actually changes. With Max 100, setting 150 stores 100.
			float newValue = Mathf.Clamp(value, 0, Max);
			if(_current != newValue)
			{
				_current = value > Max ? Max : newValue;
				SetBarSlider();
				if(valueChangedEvent != null)
					valueChangedEvent();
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
    	float ratio = Current / (float)Max;
    	Vector2 pos = SliderTransform.sizeDelta;
    	// The width is the full width recorded in Awake, scaled by the ratio: a full width of 200
    	// with 25 of 100 gives 50.
    	pos.x = SliderMax * ratio;
    	SliderTransform.sizeDelta = pos;

    	//handle images on top of the ui bar
    	Vector3 newPos = imagePos;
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

    void Update () {
		if(changed)
		{
			changed = false;
		}

	}

    public void OnSliderChanged()
    {
    	Current = Slider.value * Max;

    }

    public void OnSliderReleased()
    {
    	if(sliderReleasedEvent != null)
    		sliderReleasedEvent();
    }

    public void SetValue(float value)
    {
		Current = value;
		// With Max 100, SetValue(40) stores 40 and moves the slider to 0.4.
		Slider.value = value / Max;
    }
}
