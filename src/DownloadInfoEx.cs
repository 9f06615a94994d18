/*
 * Plain data holders for network requests: a cached file's name and size, a download description
 * with an optional WWWForm, and an upload description. Both request types carry a callback
 * GameObject and a method string alongside their file names.
 */
using UnityEngine;

public class CachedFile
{
	public string name;
	public long size;
	public CachedFile(string fileName, long fileSize)
	{
		name = fileName;
		size = fileSize;
	}
} // CachedFile

public class DownloadInfoEx
{
	public GameObject callbackGameObject;
	public string method;
	public WWWForm form;
	public string fileName;
	public bool useCache = true;

	//downloadFile
	public DownloadInfoEx(GameObject callbackGameObject, string method, string fileName, bool useCache)
	{
		this.fileName = fileName;
		this.useCache = useCache;
		this.callbackGameObject = callbackGameObject;
		this.method = method;
		// Without a form argument, form is explicitly left null.
		this.form = null;
	}

	//loginUser, readPath
	public DownloadInfoEx(GameObject callbackGameObject, string method, string fileName, bool useCache, WWWForm form)
	{
		this.fileName = fileName;
		this.useCache = useCache;
		this.callbackGameObject = callbackGameObject;
		this.method = method;
		this.form = form;
	}
} // DownloadInfoEx

public class UploadInfoEx
{
	public GameObject callbackGameObject;
	public string method;
	public string companyFolder;
	public string srcFile;
	public string dstFile;

	//uploadFile
	public UploadInfoEx(GameObject callbackGameObject, string method, string company, string srcFile, string dstFile)
	{
		this.callbackGameObject = callbackGameObject;
		this.method = method;
		// The company is lowercased when stored as companyFolder; a null company throws here.
		this.companyFolder = company.ToLower();
		this.srcFile = srcFile;
		this.dstFile = dstFile;
	}
} // UploadInfoEx
