/*
 * Drives one player's battle panel, keeping blood, rage and shield values and mirroring them onto
 * sprites, labels and GAF effects. One of the SetInfo overloads sets the starting state, and each
 * routes through the three-float version that zeroes the gauges. The Update methods then apply
 * signed deltas, clamp them and animate only when the value actually moves.
 */
using UnityEngine;
using System.Collections;

public class PlayerInfoController : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until SetInfo(PlayerInfo) copies the player's id.
	/// </summary>
	public int sfsId = -1;
	public float blood;
	public float maxBlood;
	public float magic;
	public float angry;
	public float maxAngry;
	public float physic;
	
	public float physicShield;
	public float magicShield;
	
	public UISprite bloodSlider;
	public UISprite bloodAfterSlider;
	public DownloadTexture userIcon;
	public UILabel physicShieldValue;
	public UILabel magicShieldValue;
	public UILabel bloodValue;
	public UILabel angryValue;
	public UILabel username;
	public UILabel userLevel;
	public UILabel monsterLevel;
	public GAF.Core.GAFMovieClip physicAmorEffecft;
	public GAF.Core.GAFMovieClip magicAmorEffecft;
	public GAF.Core.GAFMovieClip turnEff;
	public UISprite branchIcon;

	public void SetInfo (PlayerInfo player)
	{
		sfsId = player.userid;
		SetInfo (player.blood, player.maxBlood, player.maxAngry);
		username.text = player.username;
		userLevel.text = player.level.ToString ();
		monsterLevel.text = player.monsterLevel.ToString ();
		Monster monter = Monster.GetMonsterInfo (player.monsterId);
		branchIcon.spriteName = monter.branch.ToString ();

		userIcon.url = GameConfig.api.petIconPath + player.monsterId + ".png";
		userIcon.Load ();
	}
	
	/// <summary>
	/// Resets rage, magic, physic and both shields to zero. maxblood of zero gives a NaN or infinite
	/// fill.
	/// </summary>
	public void SetInfo (float bl, float maxblood, float maxangry)
	{
		blood = bl;
		maxBlood = maxblood;
		magic = 0;
		angry = 0;
		maxAngry = maxangry;
		physic = 0;
		physicShield = 0;
		magicShield = 0;

		physicShieldValue.text = "0";
		magicShieldValue.text = "0";
		
		bloodSlider.fillAmount = blood / maxBlood;
		bloodValue.text = blood + "/" + maxBlood;

		angryValue.text = angry.ToString ();
	}
	
	public void SetInfo (string uname, string heroid, float bl, float maxblood)
	{
		// Rage cap is fixed at 100 on this path.
		SetInfo (bl, maxblood, 100);

		Monster monter = Monster.GetMonsterInfo (heroid);
		branchIcon.spriteName = monter.branch.ToString ();
		
		userIcon.url = GameConfig.api.petIconPath + heroid + ".png";
		userIcon.Load ();

		// An empty name falls back to the monster's own name.
		if (uname.Length > 0) {
			username.text = uname;	
		} else {
			username.text = monter.name;
		}
	}
	
	/// <summary>
	/// Adds a signed delta, clamps to 0..maxBlood and returns the result; e.g. blood 80, max 100
	/// and +50 gives 100. The slider target is in percent here, while SetInfo sets the 0..1 fill
	/// directly.
	/// </summary>
	public float UpdateBlood (float value)
	{
		float oldValue = blood;
		blood += value;
		if (blood < 0) {
			blood = 0;
		}
		if (blood > maxBlood) {
			blood = maxBlood;
		}
		if (!oldValue.Equals (blood)) {
			AutoIncreaseSlider.AddAutoNumber (bloodSlider, blood / maxBlood * 100);
			AutoNumberData.AddAutoNumber (bloodValue.gameObject, blood, bloodValue,maxBlood);
		}
		return blood;
	}

	/// <summary>
	/// Sets blood outright with no clamping and animates even when the value is unchanged.
	/// </summary>
	public void UpdateLastBlood(float value){
		blood = value;
		AutoIncreaseSlider.AddAutoNumber (bloodSlider, blood / maxBlood * 100);
		AutoNumberData.AddAutoNumber (bloodValue.gameObject, blood, bloodValue,maxBlood);
	}
	

	
	public void ShowTurn(bool isMyTurn){
		turnEff.gameObject.SetActive(isMyTurn);
	}

	
	/// <summary>
	/// Same clamp-and-animate flow as UpdateBlood; when rage moves, the label turns red at the cap
	/// and white below it.
	/// </summary>
	public void UpdateAngry (float value)
	{
		float oldValue = angry;
		angry += value;
		if (angry < 0) {
			angry = 0;
		}
		if (angry > maxAngry) {
			angry = maxAngry;
		}
		
		if (!oldValue.Equals (angry)) {
			AutoNumberData.AddAutoNumber (angryValue.gameObject, angry, angryValue, -1);
			if (angry >= maxAngry) {
				angryValue.color = Color.red;
			} else {
				angryValue.color = Color.white;
			}
		}
	}

	
	/// <summary>
	/// Shield is clamped at zero only, with no upper limit.
	/// </summary>
	public void UpdatePhysicShield (float value)
	{
		float oldValue = physicShield;
		physicShield += value;
		if (physicShield < 0) {
			physicShield = 0;	
		}
		
		if (!oldValue.Equals (physicShield)) {
			AutoNumberData.AddAutoNumber (physicShieldValue.gameObject, physicShield, physicShieldValue, -1);
		}
	}
	
	public void UpdateMagicShield (float value)
	{
		float oldValue = magicShield;
		magicShield += value;
		if (magicShield < 0) {
			magicShield = 0;	
		}
		if (!oldValue.Equals (magicShield)) {
			AutoNumberData.AddAutoNumber (magicShieldValue.gameObject, magicShield, magicShieldValue, -1);
		}
	}
	
	/// <summary>
	/// Adding the negated value brings the shield to exactly zero through the usual animation path.
	/// </summary>
	public void ResetPhysicShield ()
	{
		UpdatePhysicShield (-physicShield);
	}
	
	public void ResetMagicShield ()
	{
		UpdateMagicShield (-magicShield);
	}


	/// <summary>
	/// Shows the chosen armour clip, restarts it and hides it again 0.8 seconds later through a
	/// coroutine.
	/// </summary>
	public void ShowAmorEffect(bool isMagic){
		GAF.Core.GAFMovieClip eff = isMagic?magicAmorEffecft:physicAmorEffecft;
		eff.gameObject.SetActive(true);
		eff.reload();
		StartCoroutine(DelayHideAmorEffect(eff.gameObject, 0.8f));

	}

	IEnumerator DelayHideAmorEffect(GameObject effect,float delay){
		yield return new WaitForSeconds(delay);
		effect.gameObject.SetActive(false);
	}


	/// <summary>
	/// Subtracting the whole cap clamps rage to zero from any value.
	/// </summary>
	public void ResetAngry ()
	{
		UpdateAngry (-maxAngry);
	}
}
