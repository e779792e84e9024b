/*
 * Sends requests to the web service and passes each reply to static callbacks. Awake publishes the
 * instance through api, and OnDestroy clears it. SendRequest puts the login token and any data
 * into JSON, Base64-encodes the UTF-8 bytes into a form field named request, posts it to the URL
 * for method, and starts a coroutine that waits for the reply. That coroutine calls
 * extensionResponse on success, or errorExtensionResponse plus a maintenance notice on error, and
 * then disposes the request.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;

public class GameService : MonoBehaviour
{
	public delegate void handleExtensionResponse (WWW resData);
	/// <summary>
	/// One static handler serves every request, so a subscriber can only tell replies apart by
	/// their URL.
	/// </summary>
	public static handleExtensionResponse extensionResponse;
	
	
	public delegate void HandleExtensionResponseWithError(WWW www);
	public static HandleExtensionResponseWithError errorExtensionResponse;
	
	private WWW _gameService;
	public static GameService api;
	
	
	void Awake()
	{
        api = this;
	}

    private void OnDestroy()
    {
        _gameService = null;
        api = null;
        StopCoroutine("ReceiveResponseData");
    }

    void OnApplicationQuit()
    {
        StopAllCoroutines();
    }

    public void SendRequest(string method, Dictionary<string, object> paramDic)
	{
        Dictionary<string, object> dicParam= new Dictionary<string, object>
        {
            { "token", MyInfo.loginToken }
        };
		
		if(paramDic != null)
		{
            dicParam.Add("data", paramDic);
        }
		
		string requestDataJson = MiniJSON.Json.Serialize(dicParam);
		
		Debug.Log ("request " + method);
		
		byte[] data = System.Text.Encoding.UTF8.GetBytes(requestDataJson);
		
		string request = Convert.ToBase64String(data);

		WWWForm webForm = new WWWForm();
		
		webForm.AddField("request", request);
		
		// Each call replaces _gameService, but the coroutine gets its own reference, so
		// overlapping requests still complete.
		_gameService = new WWW(ServiceNameMapper.URI(method), webForm);
		
		StartCoroutine(ReceiveResponseData(_gameService));
	}
	
	IEnumerator ReceiveResponseData(WWW gameService)
	{
		yield return gameService;
        if (gameService.error == null)
        {
            if (gameService.isDone)
            {
                if (extensionResponse != null)
                {
                    extensionResponse(gameService);
                }
                StopCoroutine("ReceiveResponseData");
            }
        }
        else
        {
            Debug.Log("URL: " + gameService.url + " - " + gameService.error);
            if (errorExtensionResponse != null)
            {
                errorExtensionResponse(gameService);
            }
            StopCoroutine("ReceiveResponseData");
            GameController.api.ShowNotice("Server is under maintenance, please come back in 60 minutes");
        }
        gameService.Dispose();
	}
}
