/*
 * Parses a web service reply into fields: result code, data as a dictionary or a list, msg, raw
 * text and error. For a WWW reply it records the transport error if there is one. Otherwise it
 * decodes the JSON body and recovers the method by stripping the base URL. A body that is not a
 * JSON object gets fixed failure values for error and msg. Exceptions are logged, and the fields
 * keep whatever was set before the exception.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class ServiceUtil
{
	public IDictionary data;
	public IList dataList;
	public string url =string.Empty;
	/// <summary>
	/// Stays -1 unless a JSON object containing result was parsed.
	/// </summary>
	public int result = -1;
	public string text = string.Empty;
	public string msg = string.Empty;
	public string error = string.Empty;
	public string method = string.Empty;
	
	public ServiceUtil(WWW serviceResponse)
	{
		if( serviceResponse.error !=  null)
		{
			error = serviceResponse.error;
			url = serviceResponse.url;
			Debug.Log("Service error = " + serviceResponse.error);
		}
		else if( serviceResponse.error ==  null)
		{
			try
			{
				Debug.Log(serviceResponse.url + " - " + serviceResponse.text);
				
				url = serviceResponse.url;
				
				method = url.Replace(ServiceNameMapper.URI(string.Empty),string.Empty);
				
				Dictionary<string, object> responseData = MiniJSON.Json.Deserialize(serviceResponse.text) as Dictionary<string, object>;

                if (responseData != null)
                {
                    result = Convert.ToInt16(responseData["result"]);
                    if (responseData.ContainsKey("data"))
                    {
                        data = responseData["data"] as IDictionary;

                        // At most one of data and dataList ends up non-null, because the other
                        // cast yields null.
                        dataList = responseData["data"] as IList;
                    }

                    if (responseData.ContainsKey("msg"))
                        msg = responseData["msg"].ToString();
                    else
                        msg = string.Empty;
                    text = serviceResponse.text;
                }
                else
                {
                    error = "service error ";
                    msg = "SERVICE_ERROR";
                    Debug.Log(serviceResponse.url + " - " + serviceResponse.text);
                }
			}
			catch(Exception e)
			{
                Debug.LogException(e);
                Debug.LogError(serviceResponse.url + " - " + serviceResponse.text);
			}
		}
		
	}
	
	/// <summary>
	/// This overload has no try block, so json must be a JSON object that contains result and data.
	/// </summary>
	public ServiceUtil(string json)
	{
		Dictionary<string, object> responseData = MiniJSON.Json.Deserialize(json) as Dictionary<string,object>;
		result = Convert.ToInt16(responseData["result"]);
		data = responseData["data"] as IDictionary;
		if(responseData.ContainsKey("msg"))
			msg = responseData["msg"].ToString();
		else
			msg = string.Empty;	
		text = json;
	}
}
