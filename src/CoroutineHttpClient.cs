/*
 * Sends HTTP GET and POST requests as Unity coroutines. The Create methods build request objects
 * holding the URL and body; AsyncSend starts their Handle coroutine on this component, which
 * builds the UnityWebRequest, waits for it and passes the body and any HttpError to the callback.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Text;



[DisallowMultipleComponent]

public class CoroutineHttpClient : MonoBehaviour, IHttpClient
{
	public void AsyncSend(IHttpRequest r, Action<string, HttpError> cb = null)
	{
		// Only requests made by this client's Create methods can be sent; any other IHttpRequest
		// fails this cast.
		CoroutineHttpRequest request = (CoroutineHttpRequest)r;
		StartCoroutine(request.Handle(cb));
	}

	public IHttpRequest CreatePOSTRequest(string url, string postData)
	{
		return new CoroutineHttpRequest(url, true, postData);
	}

	public IHttpRequest CreateGetRequest(string url)
	{
		return new CoroutineHttpRequest(url);
	}
}

class CoroutineHttpRequest : IHttpRequest
{
	private string url;
	private bool isPost;
	private string postData;
	private string contentType;

	public CoroutineHttpRequest(string url, bool isPost = false, string postData = null)
	{
		this.url = url;
		this.isPost = isPost;
		this.postData = postData;
	}

	private UnityWebRequest buildRequest()
	{
		if (isPost)
		{
			UnityWebRequest r = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(postData)));
			if (contentType != null)
				r.SetRequestHeader("Content-Type", contentType);
			return r;
		}
		else
		{
			return UnityWebRequest.Get(url);
		}
	}

	public IEnumerator Handle(Action<string, HttpError> callback)
	{
		// Building waits a frame, so a content type set right after AsyncSend in the same frame
		// still reaches the request.
		yield return null;

		var request = buildRequest();
		request.timeout = 20;
		yield return request.SendWebRequest();
		yield return null;
		
		// Only connection failures get a null body; HTTP error statuses fall through and still
		// pass the response text.
		if (request.result == UnityWebRequest.Result.ConnectionError)
		{
			Debug.LogWarning("Request returned error: " + request.error);
#pragma warning disable 0618
			callback?.Invoke(null, new HttpError(request.responseCode, request.error));
#pragma warning restore 0618
		}
		else
		{
			if (callback != null)
			{
				if (request.responseCode == 200)
				{
					callback(request.downloadHandler.text, null);
				}
				else
				{
					callback(request.downloadHandler.text, new HttpError(request.responseCode));
				}
			}
		}
	}

	void IHttpRequest.SetContentType(string type)
	{
		contentType = type;
	}

	string IHttpRequest.URL()
	{
		return url;
	}
}
