using System;
using System.Net;
using System.IO;
using System.ComponentModel;
using SimpleJson;
using GOLib;

public class DownloadManager
{
	static DownloadManager instance = null;
	public static DownloadManager Instance{
		get{
			if(instance == null) instance = new DownloadManager();
			return instance;
		}
	}
	
	public static UnityEngine.WWW downloadDataWWW;
	public static UnityEngine.WWW downloadVerifyWWW;
	
	string dataVerifyFile = "verifyClient.json";
	string dataFile = "achieve.zip";
	
	bool verifyFileDownloaded;
	bool fileDownloaded;
	bool fileDownloadFailed;
	
	Action<JsonObject> verifyFileDownloadCallback;
	Action<string> fileDownloadCallback;
	JsonObject verifyFileObject;
	
	/// <summary>
	/// Callbacks are raised here, from the caller's update loop, rather than from the download code
	/// that sets the flags; a failed data file download is started again here too.
	/// </summary>
	public void Update()
	{
		if(verifyFileDownloaded)
		{
			verifyFileDownloaded = false;
			if(verifyFileDownloadCallback!=null) verifyFileDownloadCallback(verifyFileObject);
		}
		if(fileDownloaded)
		{
			fileDownloaded = false;
			if(fileDownloadCallback!=null) fileDownloadCallback(dataFile);
		}
		if(fileDownloadFailed)
		{
			fileDownloadFailed = false;
			DownloadDataFile(fileDownloadCallback);
		}
	}
	
	public void DownloadDataVerifyFile(Action<JsonObject> callback)
	{
		verifyFileDownloadCallback = callback;
		
		string platform = "android";
		
		string address = string.Format(NetworkManager.Instance.dataServerAddress, AssetManager.SERVER_DATA_VERSION, platform, dataVerifyFile);
		
		// Blocking read; the JSON is parsed on the calling thread and, if it fails to parse, no
		// callback is raised and the player is told that updating failed.
		string result;
		using (WebClient client = new WebClient())
		using (System.IO.Stream s = client.OpenRead(address))
		using (StreamReader reader = new StreamReader(s))
		{
			result = reader.ReadToEnd();
		}
		UnityEngine.Debug.Log(result);
		
		try{
			verifyFileObject = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(result);
			verifyFileDownloaded = true;				
		}catch{
			UnityEngine.Debug.LogWarning("Parse verify data error : " + result);
			UISystem.ShowDialog(TextManager.GetText("sync_server_data_error"));
		}
	}

	public void DownloadDataFile(Action<string> callback)
	{
		fileDownloadCallback = callback;
		
		// Counts attempts; every call after the first shows an error dialog and downloads again,
		// up to the seventh, which only shows that updating failed.
		AssetManager.DOWNLOAD_SERVER_DATA_COUNT ++;
		if(AssetManager.DOWNLOAD_SERVER_DATA_COUNT > 1)
		{
			if(AssetManager.DOWNLOAD_SERVER_DATA_COUNT < 7)
			{
				UISystem.ShowDialog(TextManager.GetText("verify_server_data_failed"));
			}
			else
			{
				UISystem.ShowDialog(TextManager.GetText("sync_server_data_error"));
				return;
			}
		}
        GameManager.Phase = GamePhase.DownloadServerData;
		
		string platform = "android";
				
		string address = string.Format(NetworkManager.Instance.dataServerAddress, AssetManager.SERVER_DATA_VERSION, platform, dataFile);
		
		WebClient client = new WebClient();
		// Completion arrives off the main thread, so only a flag is set and Update raises the
		// callback, or downloads again after a failure.
		client.DownloadFileCompleted += (object sender, AsyncCompletedEventArgs e) => {
			UnityEngine.Debug.Log(sender.ToString());
			if(e.Error==null)
			{
				fileDownloaded = true;
			}
			else
			{
				fileDownloadFailed = true;
			}
			client.Dispose();
		};		
		client.DownloadFileAsync(new System.Uri(address), AssetManager.PERSISTENT_DATA_PATH + "/" + dataFile);
	}
}
