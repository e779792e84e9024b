/*
 * Fills one event row's labels from a server record with id, title, desc and created_date fields.
 */
using UnityEngine;

public class EventDetailRow:MonoBehaviour {

	public string Id;

	public UILabel Title;

	public UILabel Time;
	
	public UILabel Content;

	/// <summary>
	/// Each key is read directly, so the record must contain all four fields with non-null values.
	/// </summary>
	public void SetData(System.Collections.IDictionary ev){

		Id = ev["id"].ToString();

		Title.text = ev["title"].ToString();

		Content.text = ev["desc"].ToString();

		Time.text = ev["created_date"].ToString();

	}

}
