/*
 * Queues download and upload requests and runs them one at a time through a single
 * UnityWebRequest, handing each result as a WebData to a caller-chosen method via SendMessage.
 * DownloadFile and UploadFile only append to lists, and Update polls each frame. When idle, Update
 * starts InternalDownload, or InternalUpload if no downloads wait. When the running request is
 * done, Update delivers it, drops the head entry and disposes the request. A cached copy in the
 * local cache folder can answer a download instead of the server, successful .png/.jpg web
 * downloads are stored there, and the spinner stays up while work is queued.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;

public class DownloadManagerEx : MonoBehaviour {

	/// <summary>
	/// Activated on every enqueue; HideSpinner turns it off only after the download queue has
	/// emptied.
	/// </summary>
	public GameObject spinner;
	public float spinnerDelay = 0.5f;
	public bool directFile;
	public bool clearCacheOnStart = true;
	public Image total;
	public Image actual;
	/// <summary>
	/// Receives "DownloadsCompleted" when the spinner is hidden.
	/// </summary>
	public GameObject messageReceiver;
	public GameObject canvas;

	/// <summary>
	/// Processed first in, first out; index 0 stays in the list while its request runs and is
	/// removed only on completion.
	/// </summary>
	List<DownloadInfoEx> filesToDownload = new List<DownloadInfoEx>();
	List<UploadInfoEx> filesToUpload = new List<UploadInfoEx>();
	List<CachedFile> cachedFiles = new List<CachedFile>();
	/// <summary>
	/// At most one of these flags is set at a time; Update only starts new work while both are
	/// false.
	/// </summary>
	bool isDownloading;
	bool isUploading;
	/// <summary>
	/// Shared by downloads and uploads, which is why only one request can be in flight.
	/// </summary>
	UnityWebRequest web;
	/// <summary>
	/// Running sum of the sizes in cachedFiles, compared against MAX_BYTES when trimming.
	/// </summary>
	long totalBytesInCache;
	string cacheFolder;
	int currentNumber;
	/// <summary>
	/// 524288000 bytes is 500 × 1024 × 1024.
	/// </summary>
	static long MAX_BYTES = 524288000;
	const string SERVER_PATH = "";
	/// <summary>
	/// Tick count when the current request started, used only for the timing log.
	/// </summary>
	int tc;

	public void Awake() {

		cacheFolder = System.Environment.GetFolderPath (System.Environment.SpecialFolder.MyDocuments);
		cacheFolder = GLB.CombinePath  (cacheFolder, "SolmeVia");
		cacheFolder = GLB.CombinePath (cacheFolder, "BELVAVAN");
		cacheFolder = CombinePath (cacheFolder, "cache");
		cacheFolder = cacheFolder.Replace("\\","/");	// important for url file:///

		DataModule.offlinePath = System.Environment.GetFolderPath (System.Environment.SpecialFolder.MyDocuments);
		DataModule.offlinePath = GLB.CombinePath (DataModule.offlinePath, "SolmeVia");
		DataModule.offlinePath = GLB.CombinePath (DataModule.offlinePath, "BELVAVAN");
		DataModule.offlinePath = DataModule.offlinePath.Replace("\\","/");	// important for url file:///

		// Must exist before GetCachedFiles lists it, since DirectoryInfo.GetFiles throws for a
		// missing folder.
		Directory.CreateDirectory (cacheFolder);

		GetCachedFiles ();
		// GLB.cachedCleared is a static flag, so a second Awake in the same process leaves the
		// cache alone.
		if (clearCacheOnStart && !GLB.cachedCleared) {
			// gets cleared only when the app restarts
			ClearCache ();
			GLB.cachedCleared = true;
		}
	}

	/// <summary>
	/// Adds one entry per file already in the cache folder and rebuilds the byte total from their
	/// lengths.
	/// </summary>
	void GetCachedFiles() {
		totalBytesInCache = 0;
		DirectoryInfo info = new DirectoryInfo (cacheFolder);
		FileInfo [] files = info.GetFiles ("*.*");
		foreach (FileInfo file in files) {
			CachedFile c = new CachedFile (file.Name, file.Length);
			totalBytesInCache += file.Length;
			cachedFiles.Add (c);
		}
	}

	/// <summary>
	/// Joins with exactly one slash, for example ("a/b", "/c/") gives "a/b/c".
	/// </summary>
	string CombinePath(string prefix, string postfix) {
		if (!prefix.EndsWith ("/")) {
			prefix += "/";
		}
		postfix = postfix.Trim ('/');
		return prefix + postfix;
	}
		
	/// <summary>
	/// Downloads a file.
	/// </summary>
	/// <param name="sender">The object to send the message to</param>
	/// <param name="method">The method of the object to send the message to</param>
	/// <param name="fileName">The file name or URL</param>
	public void DownloadFile ( GameObject sender, string method, string fileName, bool useCache = true) {
		// Only enqueues; the request starts in a later Update once nothing else is running.
		DownloadInfoEx d = new DownloadInfoEx (sender, method, fileName != null ? fileName : "", useCache);
		filesToDownload.Add (d);
		if (spinner) {
			spinner.SetActive (true);
			Canvas.ForceUpdateCanvases ();
		}
	}
		
	public void DownloadFile ( GameObject sender, string method, string fileName, WWWForm form) {
		// Passes useCache as false, so form posts always go to the server.
		DownloadInfoEx d = new DownloadInfoEx (sender, method, fileName != null ? fileName : "", false, form);
		filesToDownload.Add (d);
		if (spinner) {
			spinner.SetActive (true);
			Canvas.ForceUpdateCanvases ();
		}
	}

	// upload

	public void UploadFile ( GameObject sender, string method, string company, string srcFile, string dstFile) {
		UploadInfoEx d = new UploadInfoEx (sender, method, company, srcFile, dstFile);
		filesToUpload.Add (d);
		if (spinner) {
			spinner.SetActive (true);
			Canvas.ForceUpdateCanvases ();
		}
	}

	/// <summary>
	/// Drops every queued request and disposes the running one; the spinner is hidden after
	/// spinnerDelay.
	/// </summary>
	public void StopDownload ( ) {
		isDownloading = false;
		isUploading = false;
		if (web != null) {
			web.Dispose ();
		}
		filesToDownload.Clear ();
		filesToUpload.Clear ();
		Invoke ("HideSpinner", spinnerDelay);
		ResetProgress ();
		currentNumber = 0;
	}
		
	IEnumerator InternalDownload() {

		bool doNotDownload = false;
		if (spinner) {
			spinner.SetActive (true);
			Canvas.ForceUpdateCanvases ();
		}

		isDownloading = true;

		string url = CombinePath(cacheFolder, GetFileName(filesToDownload [0].fileName));
		if (File.Exists (url) && filesToDownload [0].useCache) {
			//
			// Get from Cache
			//
			if (directFile) {
				// read from disk
				byte[] bytes = File.ReadAllBytes (url);
				// Delivered synchronously, then the head is removed and isDownloading cleared so
				// the next Update can start the following entry.
				filesToDownload [0].callbackGameObject.SendMessage (filesToDownload [0].method, new WebData (url, bytes), SendMessageOptions.DontRequireReceiver);
				filesToDownload.RemoveAt (0);
				isDownloading = false;
				if (filesToDownload.Count == 0) {
					Invoke ("HideSpinner", spinnerDelay);
				}
				doNotDownload = true;
			}
			// The cache path already uses forward slashes from Awake; spaces are escaped only for
			// the Windows player.
			if (Application.platform == RuntimePlatform.WindowsPlayer)
				url = url.Replace (" ", "%20");
			url = "file:///" + url;
		} else {
			//
			// Download from Web Server
			// 
			url = filesToDownload [0].fileName;
			// The stored name is used as the server URL, with only spaces escaped.
			url = url.Replace (" ", "%20");
		}

		if (!doNotDownload) {
			tc = Environment.TickCount;
			if (filesToDownload[0].form != null) {
				web = UnityWebRequest.Post(url, filesToDownload[0].form);
				// The coroutine waits here while Update polls web.isDone and delivers the result.
				yield return web.SendWebRequest ();
			}
			else {
				web = UnityWebRequest.Get (url);
				yield return web.SendWebRequest ();
			}
		} else yield return null;
	}

	// upload

	IEnumerator InternalUpload() {
		if (spinner) { 
			spinner.SetActive (true);
			Canvas.ForceUpdateCanvases ();
		}
		isUploading = true;

		// create the form
		WWWForm form = new WWWForm ();
		byte[] fileBytes = File.ReadAllBytes (filesToUpload [0].srcFile);
		form.AddField("CompanyFolder", filesToUpload[0].companyFolder);
		form.AddField("FilePath", filesToUpload[0].dstFile);
		form.AddBinaryData ("theFile", fileBytes, filesToUpload[0].dstFile, "application/zip");
		string url = GLB.loginData.server + "/Unity/upload_file.php";
		web = UnityWebRequest.Post(url, form);
		yield return web.SendWebRequest ();
	}

	/// <summary>
	/// Deletes only files tracked in cachedFiles, then zeroes the total.
	/// </summary>
	public void ClearCache() {
		while (cachedFiles.Count > 0) {
			CachedFile c = cachedFiles [0];
			File.Delete (CombinePath(cacheFolder, c.name));
			cachedFiles.RemoveAt (0);
		}
		totalBytesInCache = 0;
	}

	/// <summary>
	/// When the running request finishes, the receiver is messaged whether or not it failed, so
	/// callbacks must check WebData.error.
	/// </summary>
	public void Update() {

		if (isDownloading) {
			if (web.isDone) {
				currentNumber ++;

				if (String.IsNullOrEmpty (web.error)) {
					Debug.Log ("Download took " + (Environment.TickCount - tc) + "ms for " + web.url);
					// Only image URLs are cached; StoreFile also skips file: URLs, so cache hits
					// are not written back.
					if (web.url.ToLower ().EndsWith (".png", StringComparison.OrdinalIgnoreCase) ||
						web.url.ToLower ().EndsWith (".jpg", StringComparison.OrdinalIgnoreCase)) {
						StoreFile (web.url, web.downloadHandler.data);
					}
					filesToDownload [0].callbackGameObject.SendMessage (filesToDownload [0].method, new WebData (web));

				} else {
					filesToDownload [0].callbackGameObject.SendMessage (filesToDownload [0].method, new WebData (web));
				}

				// Cleared before removal so the next frame starts the following queued request.
				isDownloading = false;
				try	{
					filesToDownload.RemoveAt (0);
				} catch(Exception e) {
					Debug.Log (e.Message);
				}
				if (filesToDownload.Count == 0) {
					Invoke ("HideSpinner", spinnerDelay);
					ResetProgress ();
					isDownloading = false;
				}
				// Disposed only after WebData has copied the bytes and text.
				web.Dispose ();

				return;
			}
		} else if (isUploading) {
			if (web.isDone) {
				currentNumber ++;

				if (String.IsNullOrEmpty (web.error)) {
					filesToUpload [0].callbackGameObject.SendMessage (filesToUpload [0].method, new WebData (web));
				} else {
					filesToUpload [0].callbackGameObject.SendMessage (filesToUpload [0].method, new WebData (web));
				}

				isUploading = false;
				try	{
					filesToUpload.RemoveAt (0);
				} catch(Exception e) {
					Debug.Log (e.Message);
				}
				if (filesToUpload.Count == 0) {
					Invoke ("HideSpinner", spinnerDelay);
					ResetProgress ();
				}
				web.Dispose ();

				return;
			}
		} else {
			// Downloads take priority, and uploads start only when the download queue is empty.
			if (filesToDownload.Count > 0) {
				StartCoroutine ("InternalDownload");
			} else if (filesToUpload.Count > 0) {
				StartCoroutine ("InternalUpload");
			}
		}
	}

	// cache handling

	void StoreFile(string url, byte [] data) {
		if (!url.StartsWith ("file:")) {
			string fileName = GetFileName (url);
			File.WriteAllBytes (UnityWebRequest.UnEscapeURL (CombinePath(cacheFolder, fileName)), data);
			CachedFile c = new CachedFile (fileName, data.Length);
			totalBytesInCache += data.Length;
			cachedFiles.Add (c);
			// Trims the cache right after each new file is counted.
			ClearCachedFiles ();
		}
	}

	/// <summary>
	/// Deletes entries from the front of the list until the total is at most MAX_BYTES, for example
	/// 510 MiB with a 20 MiB first entry stops at 490 MiB.
	/// </summary>
	public void ClearCachedFiles() {
		while (totalBytesInCache > MAX_BYTES) {
			CachedFile c = cachedFiles [0];
			totalBytesInCache -= c.size;
			File.Delete (CombinePath(cacheFolder, c.name));
			cachedFiles.RemoveAt (0);
		}
	}

	/// <summary>
	/// Returns true after writing the whole array; on any exception it logs the message and returns
	/// false.
	/// </summary>
	bool ByteArrayToFile(string _FileName, byte[] _ByteArray)
	{
		try
		{
			// Open file for writing
			System.IO.FileStream _FileStream =
				new System.IO.FileStream(_FileName, System.IO.FileMode.Create,
					System.IO.FileAccess.Write);
			// Writes a block of bytes to this stream using data from
			// a byte array.
			_FileStream.Write(_ByteArray, 0, _ByteArray.Length);

			// close file stream
			_FileStream.Close();

			return true;
		}
		catch (Exception _Exception)
		{
			// Error
			Debug.LogError(_Exception.Message);
		}

		// error occured, return false
		return false;
	}

	/// <summary>
	/// Takes the text after the last '/' and unescapes it.
	/// </summary>
	string GetFileName(string path) {
		string [] elements = path.Split ('/');
		return UnEscapeURL(elements [elements.Length - 1]);
	}

	string EscapeURL(string url) {
		// URL formaes are different, switch them 
		url = UnityWebRequest.EscapeURL (url);
		// Unity escapes a space as '+', so "a b" becomes "a+b" and then "a%20b".
		url = url.Replace ("+", "%20");
		return url;
	}

	string UnEscapeURL(string url) {
		// URL formaes are different, switch them 
		url = UnityWebRequest.UnEscapeURL (url);
		// Turns any '+' left after unescaping back into a space.
		url = url.Replace ("+", " ");
		return url;
	}
		
	void HideSpinner () {
		// Checked at the delayed call time, so a download queued during the delay keeps the
		// spinner visible.
		if (filesToDownload.Count == 0 && spinner) {
			spinner.SetActive (false);
			if(messageReceiver != null)	{
				messageReceiver.SendMessage("DownloadsCompleted",null,SendMessageOptions.DontRequireReceiver);
			}
		}
	}
		
	/// <summary>
	/// Deletes top-level files only; cachedFiles and totalBytesInCache are not updated.
	/// </summary>
	public static void ClearFolder(string folderName) {
		string[] files = Directory.GetFiles(folderName);
		foreach (string file in files) {
				File.Delete(file);
		}
	}

	// for multifile downloads - use this to go through a loop to see how many files remain to be downloaded
	public int GetRemainingFiles() {
		// Includes the request in flight, since its entry is removed only when it completes.
		return filesToDownload.Count;
	}

	void ResetProgress () {
		if(total!=null) total.fillAmount = 0.0f;
		if(actual!=null) actual.fillAmount = 0.0f;
	}
}
