/*
 * Holds an avatar id, the owning user's id and an int active value.
 */
using UnityEngine;

public class UserAvatar  {

	public int id;
	public string userId;
	public int active;
	
	public UserAvatar (int id, string userId,int active)
	{
		this.id=id;
		this.userId = userId;
		this.active = active;
	}
}
