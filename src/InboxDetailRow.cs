/*
 * One inbox row in the mail list: it stores a mail's id, labels and body, and a click opens the
 * detail view in MailController.
 */
using UnityEngine;
using System.Collections;

/**
 * 收件箱
 * 
 * */
public class InboxDetailRow:MonoBehaviour {

	public string Id; 

	public UILabel sender;
	
	public UILabel title;
	
	public UILabel time;
	
	/// <summary>
	/// The body is kept here, not in a label, and is handed over when the row is clicked.
	/// </summary>
	string _content;
	
	System.Collections.IList _items;

	MailController _mailController;

	/// <summary>
	/// This must run before a click, because OnClick uses the stored controller.
	/// </summary>
	public void SetData(MailController mailController,System.Collections.IDictionary mail){

		Id = mail["id"].ToString();

		title.text = mail["title"].ToString();
		
		sender.text = mail["send_name"].ToString();
		
		_content = mail["content"].ToString();
		time.text = mail["created_date"].ToString();
		
		_mailController = mailController;
	}


	/// <summary>
	/// Passes the id as well, so MailController knows which mail to claim in ReceiveInbox.
	/// </summary>
	void OnClick(){

		_mailController.ViewDetail(Id,title.text,_content);
	}

	/// <summary>
	/// Called by MailController.RemoveInbox after a mail is claimed.
	/// </summary>
	public void Destroy(){

		Destroy(gameObject);
	}
}
