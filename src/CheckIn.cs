/*
 * Drives a daily check-in panel: on Awake it requests the login-event state, and the reply builds
 * one DayInfo row per day under the grid. Clicking a day row calls Muster, which sends the
 * check-in request. That reply marks the matching row as checked, credits the gifts through MyInfo
 * and fills the receiveItems slots in the reward popup. Replies come back through
 * HandleSuccessServiceResponse and are routed by their method string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CheckIn:MonoBehaviour {

	public GameObject DayPrefab;

	public UIGrid Table;

	public bool isChecked;


	//领奖
	public GameObject receiveContainer;

	public List<ReceiveItem> receiveItems;

	/// <summary>
	/// Runs as soon as the panel is created, so the day rows appear without further calls.
	/// </summary>
	void Awake(){

		GetInfo();
	}
	

	void GetInfo(){


		Dictionary<string,object> data = new Dictionary<string,object>();

		GameService.api.SendRequest("event/event_login",data);
	}

	/**
	 * 签到
	 * 
	 * */
	public void Muster(){

		// DayInfo.OnClick calls this for whichever day row is clicked; the request carries no day,
		// and the reply reports which day was checked.
		Dictionary<string,object> data = new Dictionary<string,object>();
		
		GameService.api.SendRequest("event/do_event_login",data);

	}

	/// <summary>
	/// Receives both server replies; the case strings must match the method names sent in GetInfo
	/// and Muster, or the reply is silently ignored.
	/// </summary>
	public void HandleSuccessServiceResponse(ServiceUtil service){


		Debug.Log("data "+service.text);
		
		switch(service.method){
		case "event/event_login":
			ShowEventLogin(service);
			break;
		case "event/do_event_login":
			ReceiveMusterBonus(service);
			break;
		}

	}
	
	void ReceiveMusterBonus(ServiceUtil service){
		
		System.Collections.IDictionary gift = service.data;
		
		// A non-empty message is treated as "already checked today": a notice is shown and nothing
		// is marked or credited.
		if(service.msg.Length > 0){
			GameController.api.ShowNotice(Localization.Get("CheckedToday"));
			return;
		}
		
		// Rows are named "day"+index in ShowEventLogin, so a reply with days 3 looks up the child
		// "day3".
		DayInfo day = Table.transform.Find("day"+gift["days"]).GetComponent<DayInfo>();
		
		if(day != null){
			day.SetChecked();
		}
		
		System.Collections.IList giftList = gift["gift"] as System.Collections.IList;
		
		if(giftList != null) {

			receiveContainer.SetActive(true);
			//提示
			MyInfo.UpdateReceive(giftList);
			
			// Gift entry i goes into receiveItems[i], so the list needs at least as many slots as
			// the reply has gifts.
			for(int i=0;i<giftList.Count;i++){
				
				System.Collections.IDictionary giftItem = giftList[i] as System.Collections.IDictionary;
				if(giftItem != null) {
					
					int type = Convert.ToInt32(giftItem["gt"]);
					// giftType is read but not passed on; only the type code and the quantity
					// reach the slot.
					string giftType = giftItem.Contains("gi")?giftItem["gi"].ToString():string.Empty;
					int qty = giftItem.Contains("cq")?Convert.ToInt32(giftItem["cq"]):0;
					receiveItems[i].Setdata(type, qty);
				}
			}
		}		
	}
	
	/// <summary>
	/// Hides the popup and its slots, so the next reward shows only the newly filled slots.
	/// </summary>
	public void CloseReceive(){
		
		receiveContainer.SetActive(false);
		foreach(ReceiveItem item in receiveItems){
			item.Hide();
		}
	}
	
	void ShowEventLogin(ServiceUtil service){

		System.Collections.IDictionary data = service.data;

		int curDay = Convert.ToInt32(data["cur_day"]);
		// The flag is true only for the exact text "1".
		isChecked = data["is_checked_today"].ToString().Equals("1");

		int days = Convert.ToInt32(data["days"]);

		// Days run from 1 to days; with cur_day 3 and days 7, rows day1 to day3 show the check
		// mark and day4 to day7 do not.
		for(int i=1;i<=days;i++){

			DayInfo day = NGUITools.AddChild(Table.gameObject,DayPrefab).GetComponent<DayInfo>();
			day.name = "day"+i;

			day.SetDay(i<=curDay,this);

		}				

		// Asks the NGUI grid to lay out the newly added rows.
		Table.repositionNow = true;
	}


	public void Close(){

		Destroy(gameObject);
	}

	
}
