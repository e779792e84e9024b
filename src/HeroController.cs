/*
 * Drives one hero's battle animations on GAF movie clips and reports their timing to listeners.
 * Trigger strings of "frame:percent" pairs, from defaults or from the Monster record loaded in
 * Init, put a callback on each listed frame. Each callback reports its percent and the current
 * status through the shared onActiveKeyframe delegate, counting hits so the last one is flagged.
 * An end-of-sequence trigger then returns the hero to the looping "normal" sequence and either
 * fires onAnimationCompleted with the diamond controller's active pieces or hands over the turn.
 * Shield, angry and floating damage effects run on their own clips.
 */
using UnityEngine;
using System.Collections;
using System;
using GAF.Core;
using GAFInternal.Core;

public class HeroController : MonoBehaviour
{
		/// <summary>
		/// Receives one of the status constants below, the percent half of the fired trigger entry,
		/// and whether this is the final entry of the current beat.
		/// </summary>
		public delegate void OnActiveKeyframe (int status, int percent, bool isLastHit); 
		public delegate void OnAnimationCompleted (int id, System.Collections.Generic.List<ActivePieceInfo> list);
		
		public  const int Normal = 1;
		public  const int Physic = 2;
		public  const int Magic = 3;
		public  const int SpecialSkill = 4;
		public  const int Hurt = 5;
	    private int _status = Normal;

		public GAFMovieClip hero;
		public GAFMovieClip ghost;
		public GAFMovieClip angryEffect;
		public GAFMovieClip shield;
		public LoadGafFromBundle pocoLoad;
		public UILabel blood;
		public int id;
		
		/// <summary>
		/// Static, so one subscriber set serves every hero; the id field tells listeners which hero
		/// reported.
		/// </summary>
		public static OnActiveKeyframe onActiveKeyframe;
		public static OnAnimationCompleted onAnimationCompleted;
		
		/// <summary>
		/// _isbroadCast stops keyframe reports after the last hit until ShowBeat resets it;
		/// _isbroadCastCompleted lets the completion report fire at most once until ShowNormal
		/// resets it.
		/// </summary>
		private bool _isbroadCast = false;
		private bool _isbroadCastCompleted = false;
		
		
		BaseDiamondController _diamondController;

		string _curAmorEffect;
	
		/// <summary>
		/// Each flag is set once its end trigger has been added, so repeated beats or hurts do not
		/// register duplicate end callbacks on the hero clip.
		/// </summary>
		private bool physicEvent = false;
		private bool magicEvent = false;
		private bool hurtEvent = false;

		/// <summary>
		/// Index into physics or magics for the next beat frame, shared by both beat handlers and
		/// reset to zero by ShowBeat.
		/// </summary>
		int hitIndex = 0;
	
		/// <summary>
		/// Comma-separated "frame:percent" pairs: "39:40,45:60" puts beat triggers on frames 39 and
		/// 45, which report 40 and then 60.
		/// </summary>
		private string defaultPhysic="39:40,45:60";
		private string defaultMagic="89:100";
		string[] physics;
		string[] magics;
		int maxHit = 0;
		Vector3 bloodPos;
		void Awake ()
		{
				// Kept so each damage number restarts from the same spot instead of where the last
				// rise tween left it.
				bloodPos = blood.gameObject.transform.localPosition;
				petDefault = hero.gameObject;
				SetUpTriggerDefault ();
				ShowNormal ();
		}
		GameObject petDefault;
		/// <summary>
		/// Clears every trigger, then adds a physic beat callback at the frame half of each physic
		/// entry and a magic beat callback at each magic entry; the percent half is read only when
		/// the frame fires.
		/// </summary>
		private void SetUpTriggerDefault ()
		{
				hero.removeAllTriggers ();
				physics = defaultPhysic.Split (new char[]{','});
				for (int i=0; i<physics.Length; i++) {
						string[] infoPhysic = physics [i].Split (new char[]{':'});
						hero.addTrigger (onPhysicBeatFrame, Convert.ToUInt32 (infoPhysic [0]));
				}

				magics = defaultMagic.Split (new char[]{','});
				for (int i=0; i<magics.Length; i++) {
						string[] infoMagic = magics [i].Split (new char[]{':'});
						hero.addTrigger (onMagicBeatFrame, Convert.ToUInt32 (infoMagic [0]));
				}
		}

		/// <summary>
		/// Same as the default setup but reads the monster's physicAction and magicAction strings,
		/// which must use the same "frame:percent" format for Convert.ToUInt32 to parse the frames.
		/// </summary>
		private void SetUpTrigger (Monster monster)
		{
				hero.removeAllTriggers ();
				physics = monster.physicAction.Split (new char[]{','});
				for (int i=0; i<physics.Length; i++) {
						string[] infoPhysic = physics [i].Split (new char[]{':'});
						hero.addTrigger (onPhysicBeatFrame, Convert.ToUInt32 (infoPhysic [0]));
				}

				magics = monster.magicAction.Split (new char[]{','});
				for (int i=0; i<magics.Length; i++) {
						string[] infoMagic = magics [i].Split (new char[]{':'});
						hero.addTrigger (onMagicBeatFrame, Convert.ToUInt32 (infoMagic [0]));
				}
		}

		public IEnumerator Init (string heroId, BaseDiamondController diamondController)
		{
				_diamondController = diamondController;
				pocoLoad.url = GameConfig.api.assetBundlePath + heroId + GameController.api.assetbundlePrefix;
				pocoLoad.assetName = heroId;
				// Waits for the bundle load to finish, so hero is only replaced once a
				// GAFMovieClip exists on the loader.
				yield return StartCoroutine (pocoLoad.Load (10, "normal"));
				GAFMovieClip poco = pocoLoad.GetComponent<GAFMovieClip> ();
				if (poco != null) {
						hero = poco;
						Monster monster = Monster.GetMonsterInfo (heroId);
						SetUpTrigger (monster);
						SetUpTrigger (monster);
				} 
		}
	
		public void ShowGhost ()
		{
				hero.gameObject.SetActive (false);
				ghost.gameObject.SetActive (true);
				ghost.reload ();
		}
	
		public void ShowNormal ()
		{
				_status = Normal;
				_isbroadCast = false;
				_isbroadCastCompleted = false;
				
				hero.setAnimationWrapMode (GAFWrapMode.Loop);
				hero.setSequence ("normal");
		}
		
		/// <summary>
		/// Plays "bigBeat" for magic or "big" for physic once, and sets maxHit to the entry count
		/// of the matching list; with two physic entries, the hit at index 1 is the last.
		/// </summary>
		public void ShowBeat (bool ismagic)
		{
				_status = ismagic ? Magic : Physic;
				_isbroadCast = false;
				hitIndex = 0;		
				hero.setAnimationWrapMode (GAFWrapMode.Once);
				hero.setSequence (ismagic ? "bigBeat" : "big");
				if (ismagic) {
						if (!magicEvent) {
								magicEvent = true;
								// Placed one frame before the end frame of the sequence just set,
								// so the end callback runs while that sequence is still playing.
								hero.addTrigger (onEndMagicEvent, hero.currentSequence.endFrame - 1);
						}
		   

						maxHit = magics.Length;
				} else {
						if (!physicEvent) {
								physicEvent = true;
								hero.addTrigger (onEndPhysicEvent, hero.currentSequence.endFrame - 1);
						}
		  

						maxHit = physics.Length;
				}
		}
		
		/// <summary>
		/// Plays "hurt" once, shows the damage number, plays the stored armor reaction if there is
		/// one, then steps the shield down.
		/// </summary>
		public void ShowHurt (int activeBlood)
		{
				_status = Hurt;
				hero.setAnimationWrapMode (GAFWrapMode.Once);
				hero.setSequence ("hurt");
				Blood (activeBlood);
				shield.removeAllTriggers ();
				if (!string.IsNullOrEmpty (_curAmorEffect)) {
						shield.settings.wrapMode = GAFWrapMode.Once;
						shield.setSequence (_curAmorEffect);
						shield.addTrigger (onEndShieldEvent, shield.currentSequence.endFrame - 1);
				}
				if (!hurtEvent) {
						hurtEvent = true;
						hero.addTrigger (onEndHurtEvent, hero.currentSequence.endFrame - 1);
				}
				
				ShowBreakShield ();
		}
		
		/// <summary>
		/// Steps a looping full shield ("physic3" or "magic3") down to its "2" sequence, then hides
		/// the shield when whichever sequence is current reaches its end.
		/// </summary>
		private void ShowBreakShield ()
		{
				shield.settings.wrapMode = GAFWrapMode.Once;
				switch (shield.currentSequence.name) {
				case "physic3":
						shield.setSequence ("physic2");
						break;
				case "magic3":
						shield.setSequence ("magic2");
						break;
				}
				shield.addTrigger (onHideShieldEffect, shield.currentSequence.endFrame - 1);
		}

		void onHideShieldEffect (GAFBaseClip obj)
		{
				shield.gameObject.SetActive (false);
		}

		void onEndShieldEvent (GAFBaseClip obj)
		{
				shield.gameObject.SetActive (false);
		}
		
		/// <summary>
		/// Plays the "0" intro once, whose end trigger switches to the looping "3" sequence;
		/// _curAmorEffect records what ShowHurt plays on the next hit, the "2" variant when angry,
		/// else "1".
		/// </summary>
		public void ShowAmorEffect (bool isMagic, bool isAngry = false)
		{
				shield.gameObject.SetActive (true);
				shield.settings.wrapMode = GAFWrapMode.Once;
				if (isMagic) {
						shield.setSequence ("magic0");
						shield.addTrigger (onEndShieldMagicPresent, shield.currentSequence.endFrame - 1);
						_curAmorEffect = isAngry ? "magic2" : "magic1";
				} else {
						shield.setSequence ("physic0");
						shield.addTrigger (onEndShieldPhysicPresent, shield.currentSequence.endFrame - 1);
						_curAmorEffect = isAngry ? "physic2" : "physic1";
				} 
		}
		
		void onEndShieldMagicPresent (GAFBaseClip obj)
		{
				shield.settings.wrapMode = GAFWrapMode.Loop;
				shield.setSequence ("magic3");
		}
		
		void onEndShieldPhysicPresent (GAFBaseClip obj)
		{
				shield.settings.wrapMode = GAFWrapMode.Loop;
				shield.setSequence ("physic3");
		}
		
		/// <summary>
		/// The check and flag set run under a lock on this instance; the piece list is read from
		/// the diamond controller at the moment of reporting.
		/// </summary>
		void BroadcastCompleted ()
		{
				lock (this) {
						if (!_isbroadCastCompleted && onAnimationCompleted != null) {
								_isbroadCastCompleted = true;	
								onAnimationCompleted (id, _diamondController.GetActivePiece ());
						}
				}
		}
	
		/// <summary>
		/// Example: with maxHit 2, the call made while hitIndex is 1 reports isLastHit true and
		/// blocks further reports.
		/// </summary>
		void BroadcastAction (int percent)
		{
				lock (this) {
						if (!_isbroadCast && onActiveKeyframe != null) {
								bool isLastHit = hitIndex == maxHit - 1;
								onActiveKeyframe (_status, percent, isLastHit);
								if (isLastHit) {
										_isbroadCast = true;
								}
						}
				}
		}
	
		/// <summary>
		/// Alpha and position are reset before the tweens so a new number does not start faded or
		/// raised from a previous one.
		/// </summary>
		public	void Blood (float activeBlood)
		{
				blood.gameObject.SetActive (true);
				blood.alpha = 1;
				blood.transform.localPosition = bloodPos;
				blood.text = activeBlood.ToString ();
				ZoomEffect (blood.gameObject, 1);
		}
		
		/// <summary>
		/// Grows from half size to scale in 0.2 s while PhaseEffect raises the label 50 units and
		/// fades alpha from 1 to 0.5 over 0.5 s; NGUI then calls BloodShowCompleted on this game
		/// object, which clears the text.
		/// </summary>
		void ZoomEffect (GameObject go, float scale)
		{
				go.transform.localScale = new Vector3 (0.5f, 0.5f);
				go.SetActive (true);
				TweenScale.Begin (go, 0.2f, new Vector3 (scale, scale));	
				PhaseEffect (go);			
		}
		void PhaseEffect (GameObject go)
		{
				TweenPosition.Begin (go, .5f, new Vector3 (go.transform.localPosition.x, go.transform.localPosition.y + 50f));
				
				TweenAlpha tweenAlpha = TweenAlpha.Begin (go, .5f, 0.5f);
				tweenAlpha.from = 1;
				tweenAlpha.to = 0.5f;
				tweenAlpha.duration = 0.5f;
				tweenAlpha.eventReceiver = this.gameObject;
				tweenAlpha.callWhenFinished = "BloodShowCompleted";
		}
	
		public void BloodShowCompleted (UITweener tweener)
		{
				blood.text = string.Empty;
		}
	
		public void SetDepth (int depth)
		{
		hero.settings.spriteLayerValue = depth;
				// reload applies the new sprite layer value to the clip.
				hero.reload ();
		}

		public void ShowAngryEffect ()
		{
				angryEffect.gameObject.SetActive (true);
				angryEffect.gotoAndPlay (1);
				// Clearing earlier triggers keeps only one hide callback across repeated calls.
				angryEffect.removeAllTriggers ();
				angryEffect.addTrigger (onStopAngryEffect, angryEffect.currentSequence.endFrame - 1);
		}
	
		void onStopAngryEffect (GAFBaseClip obj)
		{
				angryEffect.gameObject.SetActive (false);
		}

		void onEndPhysicEvent (GAFBaseClip obj)
		{
				endAttackEvent ();
		}
		
		void onEndMagicEvent (GAFBaseClip obj)
		{
				endAttackEvent ();
		}

		/// <summary>
		/// With pieces still active the hero resets first, which clears _isbroadCastCompleted, and
		/// then reports completion; with none it passes the turn through ChangeTurn without
		/// reporting. Without a diamond controller it reports before resetting.
		/// </summary>
		void endAttackEvent ()
		{
				if (_diamondController != null) {
						if (_diamondController.GetActivePiece ().Count > 0) {
								ShowNormal ();
								BroadcastCompleted ();
						} else {
								_diamondController.ChangeTurn ();
								ShowNormal ();
						}
				} else {
						BroadcastCompleted ();
						ShowNormal ();
				}
		}

		void onEndHurtEvent (GAFBaseClip obj)
		{
				ShowNormal ();
		}

		public void HideAmorEffect ()
		{
				shield.gameObject.SetActive (false);	
		}

		/// <summary>
		/// Reads the percent half of the entry at hitIndex, reports it, then advances hitIndex for
		/// the next trigger.
		/// </summary>
		void onMagicBeatFrame (GAFBaseClip obj)
		{
				string infoMagic = magics [hitIndex];
				BroadcastAction (Convert.ToInt32 (infoMagic.Split (new char[]{':'}) [1]));
				hitIndex++;
		}

		void onPhysicBeatFrame (GAFBaseClip obj)
		{
				string infoPhysic = physics [hitIndex];
				BroadcastAction (Convert.ToInt32 (infoPhysic.Split (new char[]{':'}) [1]));
				hitIndex++;
		}
	
		void OnDestroy ()
		{
				_isbroadCastCompleted = false;
				// Clears the clip's triggers so no callbacks stay registered to this component.
				hero.removeAllTriggers ();
		}

}
