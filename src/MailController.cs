/*
 * Manages the mailbox panel. Awake requests the inbox, and the reply creates one InboxDetailRow
 * per mail in the grid. Clicking a row calls ViewDetail, which swaps to the detail view and
 * remembers the mail id in _curId. ReceiveInbox claims that mail, and the reply credits its
 * rewards through MyInfo and removes its row.
 */
using UnityEngine;
using System.Collections;
using System;

public class MailController : MonoBehaviour
{

		public UIGrid grid;

		public GameObject mailList;

		public GameObject detail;

		public GameObject rowPrefab;

		/// <summary>
		/// Created on the first list reply; RemoveInbox searches it by mail id.
		/// </summary>
		System.Collections.Generic.List<InboxDetailRow> _inboxs;

		public UILabel title;
		public UILabel content;
		 
		/// <summary>
		/// "0" until a mail is opened, so ReceiveInbox sends "0" if no detail has been viewed.
		/// </summary>
		string _curId = "0";

		void Awake ()
		{

				GetInbox ();
		}

		/// <summary>
		/// The reply is handled under the "inbox/get_inbox" case in HandleSuccessServiceResponse.
		/// </summary>
		public void GetInbox ()
		{
				System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object> ();
				GameService.api.SendRequest (ServiceNameMapper.Inbox, data);
		}


		/// <summary>
		/// Claims the mail that was last opened in ViewDetail.
		/// </summary>
		public void ReceiveInbox ()
		{

				System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object> (){
			{ "id", _curId },
		};
				
				
				GameService.api.SendRequest ("inbox/receive_inbox", data);

		}

		public void HandleSuccessServiceResponse (ServiceUtil service)
		{	

				Debug.Log ("data " + service.text);

				// Routes each reply by its method string; other methods are ignored.
				switch (service.method) {
				case "inbox/get_inbox":
						//收件箱
						ShowInboxDetail (service);
						break;
				case "inbox/receive_inbox":
						ProcessReceiveInbox (service);
						break;
				}

		}

		void ProcessReceiveInbox (ServiceUtil service)
		{	

				System.Collections.IDictionary inbox = service.data;
				// The reply's value list uses the same gift format as check-in rewards (gt, gi and
				// cq keys).
				MyInfo.UpdateReceive (inbox ["value"] as System.Collections.IList);
				string id = inbox ["id"].ToString ();

				// The row is removed by the id the server returns, not by _curId.
				RemoveInbox (id);
		}

		void RemoveInbox (string id)
		{

				// There is nothing to remove before the first list reply or from an empty list.
				if (_inboxs == null || _inboxs.Count.Equals (0)) {
						return;
				}

				// This stays -1 when no row matches, and then the list is left unchanged.
				int index = -1;
				for (int i=0; i<_inboxs.Count; i++) {

						InboxDetailRow inbox = _inboxs [i];
						if (inbox.Id.Equals (id)) {
								index = i;
								// Only the first row with a matching id is destroyed.
								inbox.Destroy ();
								break;
						}
				}

				if (index >= 0) {
						_inboxs.RemoveAt (index);
				}
				// The grid is re-laid out even when nothing was removed.
				grid.repositionNow = true;
		}


		/// <summary>
		/// Rows are appended; existing rows are not cleared, so each list reply adds to the grid.
		/// </summary>
		void ShowInboxDetail (ServiceUtil service)
		{

				if (_inboxs == null) {
						_inboxs = new System.Collections.Generic.List<InboxDetailRow> ();
				}

				System.Collections.IList data = service.dataList;

				if (data != null) {
						for (int i = 0; i < data.Count; i++) {
		
								// Each list entry must be a dictionary with the fields
								// InboxDetailRow.SetData reads.
								System.Collections.IDictionary item = data [i] as System.Collections.IDictionary;

								InboxDetailRow row = NGUITools.AddChild (grid.gameObject, rowPrefab).GetComponent<InboxDetailRow> ();
								row.SetData (this, item);
								_inboxs.Add (row);
						}				
				}
				grid.repositionNow = true;
		}

		public void Close ()
		{

				Destroy (gameObject);
		}


		/// <summary>
		/// Goes back from the detail view to the list without changing _curId.
		/// </summary>
		public void CloseDetail ()
		{
				mailList.SetActive (true);
				detail.SetActive (false);
		}

		public void ViewDetail (string id, string mailTitle, string mailContent)
		{

				mailList.SetActive (false);
				detail.SetActive (true);
				
				// Records which mail a later ReceiveInbox will claim.
				_curId = id;

				title.text = mailTitle;
				content.text = mailContent;
		}
}
