/*
 * Counts a UILabel's number toward a target, one step per fixed update, reading the current value
 * back from the label each time. Only the text before any '/' is parsed, and when maxValue is not
 * -1 the text is written back as "value/max".
 */
using UnityEngine;
using System;

public class AutoNumberData : MonoBehaviour
{
	private UILabel _targetLabel;
	private int _step = 0;
	private double _target = -1;
	private float _maxValue = -1;


	public static void AddAutoNumber (GameObject gameObject, double target, UILabel targetLabel, float maxValue)
	{
		var autonum = (gameObject.GetComponent<AutoNumberData> () ?? gameObject.AddComponent<AutoNumberData> ());
		autonum.Run (target, targetLabel, maxValue);
	}


	public void Run (double target, UILabel targetLabel, float maxValue)
	{
		_target = target;
		_targetLabel = targetLabel;
		_maxValue = maxValue;
		
	}
	
	void FixedUpdate ()
	{				
			if (!_target.Equals(-1)) {
				// Convert.ToInt32 throws if the text before '/' is not an integer.
				int current = Convert.ToInt32(_targetLabel.text.Split(new char[]{'/'})[0]);
				if (_step == 0) {
					// Example: label "10/100" and target 70 give a gap of 60 and a step of 4, so
					// the label becomes "14/100".
					if (_target - current >= 15)
						_step = (int)(_target - current) / 15;
					else
						_step = 1;
				}
				if (!_target.Equals (current)) {
					if (_target > current) {	
						if (current + _step <= _target)
						{
							if (_target - current >= 15)
								_step = (int)(_target - current) / 15;
							else
								_step = 1;
						}
							
						if(_maxValue!=-1)
							_targetLabel.text = (current+_step)+ "/" + _maxValue;
						else
							_targetLabel.text = (current + _step).ToString();

					} else {					
						if (current - _step >= _target) {
							if (current - _target >= 15)
								_step = (int)(current - _target) / 15;
							else
								_step = 1;
						} else
							_step = (int)(current - _target);
						
						if(_maxValue!=-1)
							_targetLabel.text = (current-_step) +"/" + _maxValue;
						else
							_targetLabel.text = (current - _step).ToString();
					}
					
				} else {
					// Equality ends the run and resets the component to idle.
					_step = 0;
					_target = -1;
				}

			}

	}
}
