/*
 * Pages the player's avatars across a fixed set of slots and lets the player pick the active one.
 * On enable it works out the page count, draws the label and fills the first page, then listens to
 * the static slot click event until disabled. AvatarItem reads an id and a price from a data row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarItem
{
    public int id;
    public int price;
    public AvatarItem(IDictionary data)
    {
        this.id = System.Convert.ToInt32(data["id"]);
        this.price = System.Convert.ToInt32(data["price"]);
    }

}

public class AvatarOption : MonoBehaviour
{

    public UILabel page;
    public List<AvatarSlot> slots;

    int totalPage;
    int currentPage = 1;

    void OnEnable()
    {
        // Ceiling division: 7 avatars over 3 slots gives 2 + 1 = 3 pages.
        totalPage = MyInfo.avatars.Count / slots.Count + (MyInfo.avatars.Count % slots.Count > 0 ? 1 : 0);
        DrawPageNumber();
        LoadPage();
        // Paired with the removal in OnDisable, so clicks are handled only while this option is
        // enabled.
        AvatarSlot.onClick += onSelectedAvatar;
    }

    void OnDisable()
    {
        AvatarSlot.onClick -= onSelectedAvatar;
    }

    void onSelectedAvatar(int id)
    {
        Dictionary<string, object> data = new Dictionary<string, object>() { { "avatar_id", id } };
        GameService.api.SendRequest("main/active_avatar", data);
        // The highlight is updated right after the request is sent, without waiting for a reply,
        // and only slots on the current page are compared.
        foreach (AvatarSlot slot in slots)
        {
            if (slot.id == id)
            {
                slot.activeAvatar(true);
            }
            else
            {
                slot.activeAvatar(false);
            }

        }
    }

    void DrawPageNumber()
    {
        page.text = currentPage + "/" + totalPage;
    }

    void LoadPage()
    {
        int totalAvatar = MyInfo.avatars.Count;
        // Page 3 with 3 slots starts at index 6; the page 1 branch gives the same 0 as the
        // formula.
        int fromSlot = currentPage == 1 ? 0 : (currentPage - 1) * slots.Count;
        // Clamps to the list end, so page 3 of 7 avatars loads index 6 only and leaves the other
        // slots hidden.
        int toSlot = fromSlot + slots.Count <= totalAvatar ? fromSlot + slots.Count : totalAvatar;
        int index = 0;
        foreach (AvatarSlot avatarSlot in slots)
        {
            // Every slot is hidden and cleared first, so slots past the last avatar on a short
            // page show nothing stale.
            avatarSlot.gameObject.SetActive(false);
            avatarSlot.texture.ClearTexture();
        }

        for (int i = fromSlot; i < toSlot; i++)
        {
            slots[index].gameObject.SetActive(true);
            slots[index].Load(MyInfo.avatars[i]);
            index++;
        }
    }

    public void Next()
    {
        if (currentPage < totalPage)
        {
            currentPage += 1;
            LoadPage();
            DrawPageNumber();
        }
    }

    public void Previous()
    {
        if (currentPage > 1)
        {
            currentPage -= 1;
            LoadPage();
            DrawPageNumber();
        }
    }
}
