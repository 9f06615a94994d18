/*
 * Carries one request's result to SendMessage receivers. One constructor copies the body bytes,
 * text, error flags, message and URL from a finished UnityWebRequest, and the other wraps bytes
 * read from a local file with null text and error.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WebData {

	public byte [] bytes;
	public string text;
	public string error;
	public string url;
	public bool isHttpError;
	public bool isNetworkError;

	public WebData (UnityWebRequest uwr) {
		bytes = uwr.downloadHandler.data;
		text = uwr.downloadHandler.text;
		isHttpError = uwr.isHttpError;
		isNetworkError = uwr.isNetworkError;
		error = uwr.error;
		url = uwr.url;
	}

	public WebData (string fileName, byte [] data) {
		text = null;
		bytes = data;
		error = null;
		url = fileName;
	}

	private WebData () {
	}
}
