/*
 * Pages the shop's avatar catalogue across a fixed set of slot widgets, tracks the one avatar the
 * player has picked, and sends a purchase request for it. Start works out the page count,
 * subscribes to the shared slot click event and draws the first page. Next and Previous move the
 * page and redraw both the slots and the page label. BuyAvatar checks the selection and gem
 * balance locally before sending the request. The server's reply comes back through
 * HandleSuccessServiceResponse, which updates the player's gems, owned avatars and the visible
 * slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopAvatar : MonoBehaviour {

	public UILabel page;
	public List<AvatarSlot> slots;

	private int totalPage;
	private int selectedId = -1;
	private int currentPage = 1;

	// Use this for initialization
	void Start () {
		// Ceiling division: 25 avatars over 8 slots gives 3 + 1 = 4 pages. With no avatars the
		// result is 0, so the label reads 1/0 and Next never advances.
		totalPage = GameConfig.api.ShopAvatars.Count / slots.Count + ((GameConfig.api.ShopAvatars.Count%slots.Count) > 0 ?1:0);
		DrawPageNumber ();
		// Static event; the subscription is removed in OnDestroy so it does not outlive the shop.
		AvatarSlot.onClick += onSelectedAvatar;
		LoadPage ();
	}

	void OnDestroy () {
		AvatarSlot.onClick -= onSelectedAvatar;
	}

	void onSelectedAvatar (int id){
		// Clicking an avatar the player already owns leaves the current selection as it was.
		if (MyInfo.HasAvatar (id))
			return;
		this.selectedId = id;
		foreach (AvatarSlot slot in slots) {
			// Highlights only the slot whose id matches and clears the rest, so at most one slot
			// on the page looks selected.
			slot.selectedAvatar (slot.id == id);
		}
	}

	private void DrawPageNumber(){
		page.text = "" + currentPage + "/" + totalPage;	
	}

	private void LoadPage(){
		int numberOfItem = GameConfig.api.ShopAvatars.Count;
		int minIndex = currentPage == 1 ? 0: (currentPage-1) * slots.Count;
		// Clamped to the catalogue size so the last page fills only some slots: with 20 avatars
		// and 8 slots, page 3 covers indices 16 to 19.
		int maxIndex = minIndex + slots.Count <= numberOfItem ? minIndex + slots.Count : numberOfItem;
		int slotIndex = 0;
		// Every slot is hidden and its texture cleared first, so slots past the last item on a
		// short page stay hidden.
		foreach (AvatarSlot slot in slots) {
			slot.texture.ClearTexture ();
			slot.gameObject.SetActive (false);
		}
		for (int i = minIndex; i < maxIndex; i++) {
			slots[slotIndex].gameObject.SetActive(true);
			slots[slotIndex].Load (GameConfig.api.ShopAvatars[i]);
			slotIndex++;
		}
	}

	public void Next(){
		if (currentPage < this.totalPage) {
			currentPage++;
			LoadPage();
			DrawPageNumber();
		}
	}

	public void Previous(){
		if (currentPage > 1) {
			currentPage--;
			LoadPage();
			DrawPageNumber();
		}
	}

	public void BuyAvatar(){
		if (selectedId != -1) {
			int price = GameConfig.api.GetAvatarPrice(selectedId);
			if (price <= MyInfo.gem){
				// If the avatar is already owned, nothing is sent and no notice is shown.
				if(!MyInfo.HasAvatar (selectedId)){
					Dictionary<string,object> data = new Dictionary<string, object>{
						{"avatar_id", selectedId}
					};
					GameService.api.SendRequest("main/buy_avatar", data );
				}
			} else {
				GameController.api.ShowNotice("Sorry, you don't have enough gem!");
			}
		} else {
			GameController.api.ShowNotice("You have not chosen any avatar yet!");
		}
	}

	public void HandleSuccessServiceResponse(ServiceUtil service){
		switch (service.method) {
		case "main/buy_avatar":
			BuyAvatarResponse(service);
			break;
		}
	}

	public void BuyAvatarResponse(ServiceUtil service){
		// Any result other than 1 is reported as a gem shortage.
		if (service.result == 1) {
			int avatarId = System.Convert.ToInt32(service.data["avatar_id"]);
			int gem = System.Convert.ToInt32(service.data["gem"]);
			GameController.api.ShowNotice("Successfully, you have a new avatar!");
			MyInfo.UpdateGem(gem);
			MyInfo.AddAvatar(avatarId);
			UpdateOwnedAvatar(avatarId);
		} else {
			GameController.api.ShowNotice("Sorry, you don't have enough gem!");
		}
	}

	void UpdateOwnedAvatar(int avatarId){
		foreach (AvatarSlot slot in slots) {
			// Only a visible slot can match, so a purchase for an avatar on another page changes
			// nothing on screen here.
			if(slot.gameObject.activeSelf && slot.id == avatarId){
				slot.OwnedAvatar();
				slot.selectedAvatar(false);
				break;
			}
		}
	}

	public void Close(){
		Destroy (this.gameObject);
	}
}
