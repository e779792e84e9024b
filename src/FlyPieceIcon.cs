/*
 * Animates a captured piece icon flying to a slot at the bottom left or bottom right of the
 * screen, then hides it. Show stores the controller and properties and starts a coroutine. After a
 * short delay, the coroutine tweens toward the target chosen by piece type and side. When the
 * tween ends, OnFinishTween passes the properties to the controller for the first piece only.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class FlyPieceIcon : MonoBehaviour {

	public UISprite Icon;

	private Hashtable _lefttarget;//左边飞到的目标

	private Hashtable _righttarget;//右边飞到的目标

	private BaseDiamondController _controller;

	private string[] _diamondProperties;

	private bool _isFirstPiece;

	private PlayerInfoController player;
	/// <summary>
	/// The table is keyed by piece type; only types 3, 5 and 6 have a slot, mirrored in x between
	/// the two sides.
	/// </summary>
	void Awake(){

		_lefttarget = new Hashtable();
		_lefttarget.Add(3,new Vector3(-628,-449,0));
		_lefttarget.Add(5,new Vector3(-527,-449,0));
		_lefttarget.Add(6,new Vector3(-424,-449,0));
		
		_righttarget = new Hashtable();
		_righttarget.Add(3,new Vector3(628,-449,0));
		_righttarget.Add(5,new Vector3(527,-449,0));
		_righttarget.Add(6,new Vector3(424,-449,0));
		
	}
	
	//显示
	public void Show(BaseDiamondController controller,int type,string[] diamondProperties,PlayerInfoController playerInfo,bool isFirstPiece){
		// The icon flies left when the given player is the local user (sfsId equals
		// MyInfo.sfsUserId), otherwise right.
		_isFirstPiece = isFirstPiece;
		transform.localScale = new Vector3(0.6f,0.6f);
		gameObject.SetActive(true);
		Icon.spriteName = "icon"+type;
		_controller = controller;
		_diamondProperties = diamondProperties;
		player = playerInfo;
		StartCoroutine(ProcessTween(0.2f,type,playerInfo.sfsId==MyInfo.sfsUserId));
	}

	/// <summary>
	/// This overload takes the side directly and does not assign player, so OnFinishTween sees
	/// whatever player an earlier call stored.
	/// </summary>
	public void Show(BaseDiamondController controller,int type,string[] diamondProperties,bool isLeft,bool isFirstPiece){
		_isFirstPiece = isFirstPiece;
		transform.localScale = new Vector3(0.6f,0.6f);
		gameObject.SetActive(true);
		Icon.spriteName = "icon"+type;
		_controller = controller;
		_diamondProperties = diamondProperties;
		StartCoroutine(ProcessTween(0.2f,type,isLeft));
	}
	
	IEnumerator ProcessTween(float time,int type,bool isLeft){
		
		// Waits 0.2 seconds before moving the icon, at its 0.6 scale.
		yield return new WaitForSeconds(time);
		
		Vector3 curPos = transform.localPosition;
		// A type without an entry gives null, which fails the Vector3 test, so the icon flies to
		// the origin. Type 5 on the left goes to (-527,-449,0), and type 4 goes to (0,0,0).
		Vector3 target = isLeft?_lefttarget[type] is Vector3? (Vector3) _lefttarget[type]:new Vector3():
			_righttarget[type] is Vector3? (Vector3) _righttarget[type]:new Vector3();
		
		// The tween lasts 0.5 seconds; from is reset to the current position so the flight starts
		// where the icon sits.
		TweenPosition tweenpos = TweenPosition.Begin(this.gameObject,0.5f,target);
		tweenpos.method = UITweener.Method.EaseOut;
		tweenpos.from = curPos;
		tweenpos.to = target;
		tweenpos.eventReceiver = this.gameObject;
		// NGUI calls the method by this name on eventReceiver, so renaming OnFinishTween stops the
		// update and the hiding.
		tweenpos.callWhenFinished = "OnFinishTween";

	}

	public void OnFinishTween(UITweener tweener){
		// Only the first piece updates the properties, so the update is not repeated for each
		// icon.
		if(_isFirstPiece && _controller!=null){
			if (player!=null){
				_controller.UpdatePieceProperties(player,_diamondProperties);
			}
			else{
				// Without a player, the update goes by SendMessage and does nothing if the
				// controller has no matching method.
				_controller.SendMessage("UpdatePieceProperties",_diamondProperties,SendMessageOptions.DontRequireReceiver);
			}

		}
		// The object is deactivated, not destroyed, so it can be shown again.
		this.gameObject.SetActive(false);
	}	
}
