/*
 * Animates a UISprite's fillAmount toward a target percentage (0 to 100), one step per fixed
 * update. AddAutoNumber reuses or attaches the component and sets the target; FixedUpdate moves by
 * about a fifteenth of the remaining gap, at least 1, and snaps to the target once within 1 point.
 */
using UnityEngine;

public class AutoIncreaseSlider : MonoBehaviour
{
	private UISprite _slider;
	private int _step = 0;
	/// <summary>
	/// -1 means idle; FixedUpdate does nothing until Run sets a target.
	/// </summary>
	private double _target = -1;
	
	
	public static void AddAutoNumber (UISprite slider, double target)
	{
		var autonum = ((slider.gameObject).GetComponent<AutoIncreaseSlider> () ?? (slider.gameObject).AddComponent<AutoIncreaseSlider> ());
		autonum.Run (slider, target);
	}
	
	
	public void Run (UISprite slider, double target)
	{
		_target = target;
		_slider = slider;
		
	}
	
	void FixedUpdate ()
	{				
		if (!_target.Equals(-1)) {
			float currentSlider = _slider.fillAmount *100;
			if (_step == 0) {
				// Example: fill 0.2 (20) and target 80 give a gap of 60 and a step of 4, so the
				// next fill is 0.24.
				if (_target - currentSlider >= 15)
					_step = (int)(_target - currentSlider) / 15;
				else
					_step = 1;
			}
			if (System.Math.Abs (_target - currentSlider) >= 1) {
				if (_target > currentSlider) {	
					
					if (currentSlider + _step <= _target)
                    {
						if (_target - currentSlider >= 15)
							_step = (int)(_target - currentSlider) / 15;
                        else
                            _step = 1;
                    }
						
					_slider.fillAmount =(currentSlider +_step)/100;
					
				} else {					
					if (currentSlider - _step >= _target) {
						if (currentSlider - _target >= 15)
							_step = (int)(currentSlider - _target) / 15;
						else
                            _step = 1;
					} else
						_step = (int)(currentSlider - _target);
					
					_slider.fillAmount = (currentSlider - _step)/100;
				}
				
			} else {
				_slider.fillAmount = (float)(_target / 100);
				_step = 0;
				_target = -1;
			}
			
		}
		
	}
}
