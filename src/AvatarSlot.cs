/*
 * Shows one avatar in a grid cell, either from the player's owned list or from a priced catalogue
 * item, and reports clicks through a static delegate carrying its id. Each Load starts a texture
 * download and shows a loading marker until a download completion is reported.
 */
using UnityEngine;

public class AvatarSlot : MonoBehaviour
{

    public delegate void OnSelected(int id);
    /// <summary>
    /// Static, so one handler receives clicks from every slot and tells them apart by id.
    /// </summary>
    public static OnSelected onClick;
    public UISprite background;
    public GameObject owned;
    public UILabel price;
    public GameObject loading;
    public int id;


    public DownloadTexture texture;

    public void Load(UserAvatar userAvatar)
    {
        id = userAvatar.id;
        background.spriteName = userAvatar.active == 1 ? "avatarslotactive" : "avatarslot";
        loading.SetActive(true);
        // The handler removes itself on the first completion, so each Load waits for a single
        // completion event.
        DownloadTexture.onComplete += onLoadAvatarCompleted;
        texture.url = GameConfig.api.avatarPath + userAvatar.id + ".png";
        texture.Load();
    }

    void onLoadAvatarCompleted()
    {
        DownloadTexture.onComplete -= onLoadAvatarCompleted;
        loading.SetActive(false);
    }
    public void Load(AvatarItem avatarItem)
    {
        id = avatarItem.id;
        // The price label is optional, so slots without one can still load catalogue items.
        if (price != null)
        {
            price.text = avatarItem.price.ToString();
        }
        loading.SetActive(true);
        DownloadTexture.onComplete += onLoadAvatarCompleted;
        texture.url = GameConfig.api.avatarPath + avatarItem.id + ".png";
        // Shows the owned marker when the player already has this avatar.
        owned.SetActive(MyInfo.HasAvatar(id));
        texture.Load();

    }
    public void OwnedAvatar()
    {
        owned.SetActive(true);
    }

    public void activeAvatar(bool isSelect)
    {
        background.spriteName = isSelect ? "avatarslotactive" : "avatarslot";
    }

    public void selectedAvatar(bool isSelect)
    {
        // Uses a different sprite pair from activeAvatar, for selection rather than the active
        // avatar.
        background.spriteName = isSelect ? "selectedavatar" : "normalavatar";
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(id);
        }
    }
}
