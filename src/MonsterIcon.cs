/*
 * Shows one owned monster's icon and level, looked up in MyInfo by id, and on click passes that id
 * to the static onClickMonster delegate shared by every icon; the active effect object is
 * optional.
 */
using UnityEngine;

public class MonsterIcon : MonoBehaviour
{
	
		public delegate void clickMonster(string id);
		
		public static clickMonster onClickMonster;
	
		public string id;
		public DownloadTexture icon;
		public UILabel level;
		public GameObject activeEffect;
		
		public void Setdata (string id)
		{
				this.id = id;
				UserMonster userMonster = MyInfo.GetMonster (id);
				icon.url = GameConfig.api.petIconPath + userMonster.monsterId + ".png";
				icon.Load ();
				level.text = userMonster.level.ToString ();
		}
		
		public void ActiveMonster (bool isActive)
		{
				if (activeEffect != null) {
						activeEffect.SetActive (isActive);		
				}
		
		}
		
		void OnClick ()
		{
				if (onClickMonster != null)
						onClickMonster.Invoke (id);
		}
}
