/*
 * Keeps the game's assets in the persistent data folder up to date: art bundles that ship with the
 * package, and data bundles that are hot-updated from a server. Init must run first, because every
 * path here is built from PERSISTENT_DATA_PATH and STREAMING_ASSETS_PATH. ProcessHotData compares
 * the packaged art version with the one stored locally. When an upgrade is needed it deletes old
 * bundles, copies the packaged bundles and ArtBundles.zip, records the art version, and unpacks
 * the zip on a worker thread through CopyAssetBundleFinish. The worker only raises zipExtracted; a
 * later Update call runs OnZipExtracted, which asks the server for its data version. A differing
 * version leads to downloading an MD5 list and a data zip, checking each bundle against the list
 * and copying it into DataClass, then writing the new data version.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections;
using SimpleJson;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using GOLib;
using GOLib.DynamicResource;

public class AssetManager
{
	/// <summary>
	/// Both version files hold a decimal integer as plain text in PERSISTENT_DATA_PATH; the getters
	/// below read a missing file as version 0.
	/// </summary>
	private const string DATA_VERSION_FILE_NAME = "AssetBundleVersion.txt";
	private const string ART_VERSION_FILE_NAME = "ArtAssetsVersion.txt";
	/// <summary>
	/// Progress denominator. CopyStandaloneResource resets it to the bundle count plus one for the
	/// art zip, and ProcessHotData sets the copied count equal to it when nothing needs copying.
	/// </summary>
	public static int ASSETBUNDLE_TOTAL_COUNT = 150;
	public static int ASSETBUNDLE_COPIED_COUNT;
	public static int SERVER_DATA_VERSION;
	public static int LOCAL_DATA_VERSION;
	public static int COPIED_DATA_VERSION;
	/// <summary>
	/// Set by ExtractZipFile, possibly on the worker thread. extractCount includes directory
	/// entries and skipped entries, while extractNumber counts only files written, so it can finish
	/// below extractCount.
	/// </summary>
	public static int extractNumber;
	public static int extractCount;
	public static int DOWNLOAD_SERVER_DATA_COUNT;
	
	private static string STREAMING_ASSETS_PATH;
	public static string PERSISTENT_DATA_PATH;
	
	/// <summary>
	/// Maps bundle paths, relative and with forward slashes, to MD5 strings that must be lowercase
	/// hex to match. It is stored by HandleDownloadDataVerifyFileFinish before the first data
	/// download.
	/// </summary>
	private static JsonObject verifyInfo;
	/// <summary>
	/// Raised by the extraction thread and cleared by Update after OnZipExtracted, which hands
	/// completion to whichever thread calls Update.
	/// </summary>
	private static bool zipExtracted = false;
	
	/// <summary>
	/// Counts VerifyLocalArtData calls: the first two verify, the third gives up and shows a
	/// dialog.
	/// </summary>
	private static int verifyArtZipCount = 0;
	/// <summary>
	/// Marks a re-unpack started by verification, so that OnZipExtracted stops there instead of
	/// going on to the server version check.
	/// </summary>
	public static bool verifyArtZipStart = false;
	public static bool verifyArtZipFinish = false;
    public delegate void LoadBandleFinishedHandler(string error, UnityEngine.Object loadObject);
	public static Action Event_ProcessHotDataFinish;
	public static Action<int> Event_ArtVersionChanged;
	public static Action<int> Event_DataVersionChanged;
	
	public static void Init()
	{
		PERSISTENT_DATA_PATH = Application.persistentDataPath;
		//安卓平台适配
		if ( Application.platform == RuntimePlatform.Android )
		{
			PERSISTENT_DATA_PATH = AndroidInterfaces.CallGetPersistPath();
		}
		STREAMING_ASSETS_PATH = Application.streamingAssetsPath;
		
		Debug.Log("Application.persistentDataPath : " + Application.persistentDataPath);
		Debug.Log("Application.dataPath" + Application.dataPath);
		Debug.Log("Application.streamingAssetsPath" + Application.streamingAssetsPath);
		Debug.Log("Application.temporaryCachePath" + Application.temporaryCachePath);
	}
	
	public static bool dataVersionFileExist()
    {
        // A file holding "0" is treated the same as a missing file.
        return (GetLocalDataVersion() == 0) ? false : true;
    }
	public static bool artVersionFileExist()
    {
		return (GetLocalArtVersion() == 0)?false : true;
    }
	public static int GetLocalArtVersion()
    {
		string localArtVersionFilePath = PERSISTENT_DATA_PATH + "/" + ART_VERSION_FILE_NAME;
        if (File.Exists(localArtVersionFilePath))
        {
            // The content must parse as an integer; Convert.ToInt32 throws otherwise, and nothing
            // here catches it.
            int artVersion = Convert.ToInt32(File.ReadAllText(localArtVersionFilePath));
            return artVersion;
        }
        return 0;
    }
	
	public static int GetLocalDataVersion()
    {
        string localDataVersionFilePath = PERSISTENT_DATA_PATH + "/" + DATA_VERSION_FILE_NAME;
        if (File.Exists(localDataVersionFilePath))
        {
			int dataVersion = Convert.ToInt32(File.ReadAllText(localDataVersionFilePath));
            return dataVersion;
        }
        return 0;
    }
	
	/// <summary>
	/// False when the archive could not be read or written out whole.
	/// </summary>
	private static bool ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
    {
        ZipFile zf = null;
		FileStream fs = null;
		
		try {
			fs = File.OpenRead(archiveFilenameIn);
			zf = new ZipFile(fs);
			if (!String.IsNullOrEmpty(password))
			{
				zf.Password = password;
			}
			extractCount = (int)zf.Count;
			extractNumber = 0;
			foreach (ZipEntry zipEntry in zf) {
				if (!zipEntry.IsFile)
				{
					continue;
				}
				String entryFileName = zipEntry.Name;
				byte[] buffer = new byte[4096];
				// Entries whose combined path resolves outside outFolder, such as a name starting
				// with "../", are logged and skipped without failing the archive.
				Stream zipStream = zf.GetInputStream(zipEntry);
				String fullZipToPath = Path.Combine(outFolder, entryFileName);
				if (!IsPathInsideFolder(outFolder, fullZipToPath))
				{
					Debug.LogError("Zip entry outside target folder skipped: " + entryFileName);
					zipStream.Close();
					continue;
				}
				string directoryName = Path.GetDirectoryName(fullZipToPath);
				if (directoryName.Length > 0)
				{
					Directory.CreateDirectory(directoryName);
				}
				
				using (FileStream streamWriter = File.Create(fullZipToPath))
				{
					StreamUtils.Copy(zipStream, streamWriter, buffer);
				}
				zipStream.Close();
				extractNumber++;
			}
		} catch (Exception aex) {
			Debug.LogError(string.Format("解包数据出错！-{0}", aex.ToString()));
			DataEyeTools.ReportSystemErrorEvent("err_art_zip_extract", "err_art_zip_extract", aex.ToString());
			return false;
		} finally {
			if (zf != null) {
				// IsStreamOwner makes Close also close fs. The separate fs.Close still covers the
				// case where the ZipFile constructor threw and zf stayed null.
				zf.IsStreamOwner = true;
				zf.Close();
			}
			if (fs != null) {
				fs.Close();
			}
		}
		return true;
    }
	
	/// <summary>
	/// The trailing separator stops a sibling with a longer name from passing: with root
	/// "/data/ab/", "/data/abc/x" fails. Likewise "/p" with "/p/../x" resolves to "/x" and fails.
	/// An empty folder means the current directory, and the ordinal comparison is case-sensitive.
	/// </summary>
	private static bool IsPathInsideFolder(string folder, string path)
	{
		string root = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
		if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			root += Path.DirectorySeparatorChar;
		}
		return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
	}
	
	/// <summary>
	/// Checks only that each file entry exists under outFolder, not its size or content, and stops
	/// at the first missing one. An archive with no file entries passes.
	/// </summary>
	private static bool VerifyExtractedZipFile(string zipFilePath, string password, string outFolder)
    {
		bool test = false;
        ZipFile zf = null;
		FileStream fs = null;
		try {
			fs = File.OpenRead(zipFilePath);
			zf = new ZipFile(fs);
			if (!String.IsNullOrEmpty(password))
			{
				zf.Password = password;
			}
			
			test = true;
			foreach (ZipEntry zipEntry in zf) {
				if (!zipEntry.IsFile)
				{
					continue;
				}
				String entryFileName = zipEntry.Name;
				String fullZipToPath = Path.Combine(outFolder, entryFileName);
				test = File.Exists(fullZipToPath);
				if (!test)
				{
					break;
				}
			}
			Debug.Log("VerifyExtractedZipFile : finish");
		} catch(Exception aex) {
			test = false;
			DataEyeTools.ReportSystemErrorEvent("err_art_zip_extract_verify", "err_art_zip_extract_verify", aex.ToString());
		} finally {
			if (zf != null) {
				zf.IsStreamOwner = true;
				zf.Close();
			}
			if (fs != null) {
				fs.Close();
			}
		}
		return test;
    }
	
	/// <summary>
	/// Synchronous load from the hot-updated copy only; it returns null when the file or the bundle
	/// is missing. Unload(false) frees the bundle but keeps the loaded object.
	/// </summary>
	public static UnityEngine.Object LoadData(string assetFilePath, string dataFileName) {
		string clsFilePath = string.Format("{0}/DataClass/{1}", PERSISTENT_DATA_PATH, assetFilePath);
		if (!File.Exists(clsFilePath)) {
			return null;
		}
		
		AssetBundle assetBundle = AssetBundle.CreateFromFile(clsFilePath);
		if (assetBundle != null) {
			UnityEngine.Object loadObject = assetBundle.Load(dataFileName);
			assetBundle.Unload(false);
			return loadObject;
		}
		Debug.Log("LoadData " + dataFileName + " get null!");
		return null;
	}
	
	public static IEnumerator LoadPackedData(string assetFilePath, string dataFileName, 
			LoadBandleFinishedHandler onFinish, bool justPackage = false) {
		
		string assetPath = string.Format("DataClass/{0}", assetFilePath);
		string bundlePath = AssetBundleTool.GetAssetBundleFullPath(assetPath);
		string localPath = PERSISTENT_DATA_PATH + "/" + assetPath;
		string localWWWPath = "file:///" + localPath;
		
		WWW www = null;
		try {
			if( justPackage ) {
				www = new WWW(bundlePath);
			} else if (File.Exists(localPath )) {
				www = new WWW(localWWWPath);
			} else {
				www = new WWW(bundlePath);
			}
		} catch ( Exception ex ) {
			DataEyeTools.ReportSystemErrorEvent("err_LoadPackedData1", "err_LoadPackedData1", ex.ToString());
			UISystem.ShowDialog("LoadPackedData WWW Exception, game will restart", string.Empty, ConfirmStyle.Yes, 
				XiaoChanStyle.normal, ExceptionConfirmCallback, null, "OK", string.Empty, true);
			yield break;
		}
		
		yield return www;
		
		if (onFinish != null) {
			UnityEngine.Object loadObject = null;
			
			if (www.assetBundle != null) {
				try {
					loadObject = www.assetBundle.Load(dataFileName);
					www.assetBundle.Unload(false);
				} catch ( Exception ex ) {
					DataEyeTools.ReportSystemErrorEvent("err_LoadPackedData2", "err_LoadPackedData2", ex.ToString());
					UISystem.ShowDialog("LoadPackedData Exception, game will restart", string.Empty, ConfirmStyle.Yes, 
						XiaoChanStyle.normal, ExceptionConfirmCallback, null, "OK", string.Empty, true);
				}
			} else {
				Debug.Log("LoadPackedData " + dataFileName + " get null!");
			}
			onFinish(www.error, loadObject);
		}
		// The WWW is disposed even when onFinish is null.
		www.Dispose();
	}

	/// <summary>
	/// Deletes every file under the persistent folder but keeps the directories. Both versions then
	/// read as 0, so the next ProcessHotData copies and unpacks everything again.
	/// </summary>
	public static void ExceptionConfirmCallback(bool result)
	{
		foreach (var file in Directory.GetFiles(PERSISTENT_DATA_PATH, "*", SearchOption.AllDirectories)) 
		{
			File.Delete(file);
		}
	}
	
	private static void EnsurePathExist(string path) {
        if (!Directory.Exists(path)) {
            Directory.CreateDirectory(path);
        }
    }
	
	/// <summary>
	/// Completion of the worker's unpacking is acted on here, on the calling thread, rather than on
	/// the worker itself.
	/// </summary>
	public static void Update ()
	{
		if (zipExtracted) {
			OnZipExtracted();
			zipExtracted = false;
		}
	}
	
	public static void ProcessHotData()
	{
		bool hotChangeArt = needArtDataUpgrade();
		
		if (hotChangeArt)
		{
			Debug.Log("开始解包本地Assets");
			GameManager.Phase = GamePhase.CopyLocalData;
			ASSETBUNDLE_COPIED_COUNT = 0;
			DeleteOldAssetBundles();
			// Without a data version file, the packaged DataClass bundles are copied too;
			// otherwise the hot-updated ones are kept.
			bool first = (!dataVersionFileExist()) ? true : false;
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidInterfaces.CallStartCopyAssetBundles(first);
			}
			else
			{
				CopyStandaloneResource(first);
			}
			// The art version is written as soon as the copy call returns; ExtractArtFiles deletes
			// it again if unpacking fails.
			updateArtVersion();
		} else {
			// No art change: progress shows as full and the flow goes straight to the server
			// check.
			ASSETBUNDLE_COPIED_COUNT = ASSETBUNDLE_TOTAL_COUNT;
			StartUpdateRemoteAsset();
		}
	}
	
	/// <summary>
	/// A missing local zip, a size that differs from the packaged zip, or a missing unpacked entry
	/// removes the art version and reruns ProcessHotData with verifyArtZipStart set.
	/// </summary>
	public static void VerifyLocalArtData() {
		GameManager.Phase = GamePhase.VerifyLocalArtFile;
		verifyArtZipCount ++;
		if (verifyArtZipCount < 3) {
			bool test = false;
	        if ( File.Exists(PERSISTENT_DATA_PATH + "/ArtBundles.zip") ) {
				long localArtZipSize = 0;
				long packageArtZipSize = 0;
				System.IO.FileInfo localZipFile =  new System.IO.FileInfo( PERSISTENT_DATA_PATH + "/ArtBundles.zip" );
				localArtZipSize = localZipFile.Length;
				Debug.Log(">>>PERSISTENT_DATA_PATH : " + PERSISTENT_DATA_PATH);
				Debug.Log(">>>localArtZipFile: " + localArtZipSize);
				
				if(Application.platform == RuntimePlatform.Android)
				{
					// On Android the packaged size comes from AndroidInterfaces rather than a file
					// path.
					packageArtZipSize = AndroidInterfaces.CallGetAssetsFileSize("ArtBundles.zip");
				}
				else
				{
					System.IO.FileInfo packageZipFile =  new System.IO.FileInfo( STREAMING_ASSETS_PATH + "/ArtBundles.zip" );
					packageArtZipSize = packageZipFile.Length;
				}
				Debug.Log(">>>STREAMING_ASSETS_PATH : " + STREAMING_ASSETS_PATH);
				Debug.Log(">>>packageArtZipFile: " + packageArtZipSize);
				if(localArtZipSize != packageArtZipSize)
				{
					test = false;
				}
				else
				{
					test = true;
				}
				
				if(test == true)
				{
					string archiveFilenameIn = PERSISTENT_DATA_PATH + "/ArtBundles.zip";
		            string outFolder = PERSISTENT_DATA_PATH;
					test = VerifyExtractedZipFile(archiveFilenameIn, null, outFolder);
				}
	        } else {
				test = false;
	        }
			
			if(test == false)
			{
				RemoveArtVersionFile();
				verifyArtZipStart = true;
				ProcessHotData();
			}
			else
			{
				verifyArtZipFinish = true;
			}
		} else {
			// Keeps GameManager from verifying again, and so from showing this dialog every frame.
			verifyArtZipStart = true;
			UISystem.ShowDialog(LocalizationTool.GetText("verify_art_file_failed"), string.Empty, ConfirmStyle.NoButton, 
            	XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
		}
	}
	
	/// <summary>
	/// True when there is no local art version file or the packaged version is higher. With
	/// packaged 5, a local 4 gives true, and a local 5 or 6 gives false. The ArtAssetsVersion text
	/// asset must exist and hold an integer.
	/// </summary>
	public static bool needArtDataUpgrade()
	{
		bool hotChangeArt = false;
		
		string localArtVersionFilePath = PERSISTENT_DATA_PATH + "/ArtAssetsVersion.txt";
        TextAsset assetPackageArtVersionFile = Resources.Load("ArtAssetsVersion") as TextAsset;
		int assetPackageArtVersion = Convert.ToInt32(assetPackageArtVersionFile.text);
		if (File.Exists(localArtVersionFilePath))
        {
            int localArtVersion = Convert.ToInt32(File.ReadAllText(localArtVersionFilePath));
			hotChangeArt = (assetPackageArtVersion > localArtVersion)?true:false;
			return hotChangeArt;
        }
		return true;
	}
	
	//撕裂bug修复：解包之前预先删除 unity embeded 版本号。
	public static void RemoveArtVersionFile()
	{
		string artVersionFilePath = PERSISTENT_DATA_PATH + "/ArtAssetsVersion.txt";
		if (File.Exists(artVersionFilePath))
        {
			File.Delete(artVersionFilePath);
		}
	}
	
	/// <summary>
	/// Stores the packaged version, raising Event_ArtVersionChanged before the file is written.
	/// </summary>
	public static void updateArtVersion()
	{	
		string artAssetsVersionFilePath = PERSISTENT_DATA_PATH + "/ArtAssetsVersion.txt";
		TextAsset artVersionFile = Resources.Load("ArtAssetsVersion") as TextAsset;
		int artAssetsVersion = Convert.ToInt32(artVersionFile.text);
		if(Event_ArtVersionChanged != null)
		{
			Event_ArtVersionChanged(artAssetsVersion);
		}
		File.WriteAllText(artAssetsVersionFilePath, artAssetsVersion.ToString());
	}
	
	/// <summary>
	/// With a data version file, every .unity3d whose path contains "DataClass" is kept and the
	/// rest are deleted; without one, all of them go. The old art zip is removed in both cases.
	/// </summary>
	private static void DeleteOldAssetBundles()
    {
        if (dataVersionFileExist())
        {
            foreach (var file in Directory.GetFiles(PERSISTENT_DATA_PATH, "*.unity3d", SearchOption.AllDirectories)) {
				if (!file.Contains("DataClass"))
				{
					File.Delete(file);
				}
			}
        }
		else 
        {
            foreach (var file in Directory.GetFiles(PERSISTENT_DATA_PATH, "*.unity3d", SearchOption.AllDirectories)) {
				File.Delete(file);
			}
        }
		DeleteArtZipFile();
	}
	
	private static void DeleteArtZipFile()
	{
		string artZipFilePath = PERSISTENT_DATA_PATH + "/ArtBundles.zip";
		if (File.Exists(artZipFilePath))
        {
			File.Delete(artZipFilePath);
		}
	}
	
	private static void CopyStandaloneResource(bool first)
	{
		Debug.Log("复制Editor版的Assets");
		
		// On a first install everything is copied; otherwise the DataClass bundles are left out so
		// hot-updated data survives.
		string[] resourceArray = Directory.GetFiles(STREAMING_ASSETS_PATH, "*.unity3d",
				SearchOption.AllDirectories).Where(file => first || !file.Contains("DataClass")).ToArray();
		
		string artZipFile = STREAMING_ASSETS_PATH + "/ArtBundles.zip";
		string artZipFilePath = PERSISTENT_DATA_PATH + "/ArtBundles.zip";
		
		// The extra one counts the art zip copied after the loop.
		ASSETBUNDLE_TOTAL_COUNT = resourceArray.Length + 1;
		
		foreach (var file in resourceArray) {
			// Rewriting the root prefix keeps each bundle's relative folder layout in persistent
			// storage.
			string persistentAssetBundlePath = file.Replace(STREAMING_ASSETS_PATH, PERSISTENT_DATA_PATH);
			EnsurePathExist(Path.GetDirectoryName(persistentAssetBundlePath));
				
			File.Copy(file, persistentAssetBundlePath,true);
			ASSETBUNDLE_COPIED_COUNT ++;
		}
		
		EnsurePathExist(Path.GetDirectoryName(artZipFilePath));
		ASSETBUNDLE_COPIED_COUNT ++;
		File.Copy(artZipFile, artZipFilePath,true);
		CopyAssetBundleFinish();
	}
	
	/// <summary>
	/// zipExtracted is cleared before the thread starts, so Update cannot act on a flag left from
	/// an earlier run.
	/// </summary>
	public static void CopyAssetBundleFinish()
	{
		zipExtracted = false;
		GameManager.Phase = GamePhase.UnzipLocalData;
		Thread threadCopy = new Thread(ExtractArtFiles);
        threadCopy.Start();
	}
	
	private static void ExtractArtFiles()
	{
		Debug.Log("开始解包美术资源");
		string artZipFilePath = PERSISTENT_DATA_PATH + "/ArtBundles.zip";
		string artUnzipPath = PERSISTENT_DATA_PATH;
		Debug.Log("artZipFilePath : " + artZipFilePath);
		// A failed unpacking leaves neither the zip nor the art version, so the art is verified as
		// missing and unpacked again.
		if (!ExtractZipFile(artZipFilePath, null, artUnzipPath))
		{
			DeleteArtZipFile();
			RemoveArtVersionFile();
		}
		zipExtracted = true;
		Debug.Log("解包美术资源完成");
	}
	
    public static void OnZipExtracted()
	{
		COPIED_DATA_VERSION = LOCAL_DATA_VERSION;
		if(Event_DataVersionChanged != null)
		{
			Event_DataVersionChanged(COPIED_DATA_VERSION);
		}
		// A verify-triggered re-unpack ends here by clearing the flag; a normal unpack goes on to
		// the server check.
		if(verifyArtZipStart == true)
		{
			verifyArtZipStart = false;
		}
		else
		{
			StartUpdateRemoteAsset();
		}
	}
	
	public static void StartUpdateRemoteAsset()
    {
		Debug.Log("开始请求服务端热更数据版本");
		GameManager.Phase = GamePhase.CheckSeverDataVersion;
        NetworkManager.Instance.GetDataVersion(HandleGetDataVersionFinish);
    }

    /// <summary>
    /// Any difference triggers a download, even a server version below the local one: server 11
    /// with local 12 downloads, while 12 with 12 finishes. A code other than CODE_OK raises no
    /// event.
    /// </summary>
    static void HandleGetDataVersionFinish(JsonObject data)
    {
        Debug.Log("GetDataVersionFinish --------------- " + data.ToString());
		int code = Convert.ToInt32(data["code"]);
		
		if (NetworkManager.CODE_OK == code) {
			if (data.ContainsKey("hotfix")) {
				HotFixTool.enableHotFix = Convert.ToBoolean(data["hotfix"]);
			}
			SERVER_DATA_VERSION = Convert.ToInt32(data["version"]);
			int localDataVersion = GetLocalDataVersion();
			bool hotChangeData = (SERVER_DATA_VERSION != localDataVersion);
			
			if (hotChangeData)
			{
				Debug.Log("开始下载热更校验文件");
				DownloadManager.Instance.DownloadDataVerifyFile(HandleDownloadDataVerifyFileFinish);
			}
			else {
				if (Event_ProcessHotDataFinish != null) {
					Event_ProcessHotDataFinish();
				}
			}
		}
    }

    static void HandleDownloadDataVerifyFileFinish(JsonObject data)
    {
		
		// Kept in a static field because VerifyDownloadedDataFile runs once for each download
		// attempt.
		verifyInfo = data;
		
		Debug.Log("开始下载热更数据");
        DownloadManager.Instance.DownloadDataFile(VerifyDownloadedDataFile);
    }
	
	/// <summary>
	/// Each unpacked .unity3d is hashed to lowercase hex without dashes and looked up by its
	/// relative path. For example, "/p/unzip/ui\main.unity3d" becomes the key "ui/main.unity3d".
	/// Files are copied one at a time, so a failure partway keeps the earlier copies. Verify
	/// entries without a matching file are not checked.
	/// </summary>
	static void VerifyDownloadedDataFile(string fileName)
	{
		Debug.Log("开始校验热更数据");
		GameManager.Phase = GamePhase.VerifyDownloadedData;
		string fullFilePath = PERSISTENT_DATA_PATH + "/" + fileName;
		string unzipPath = PERSISTENT_DATA_PATH + "/unzip";
		
		// A failed unpacking fails the verification.
		bool verifyPassed = AssetManager.ExtractZipFile(fullFilePath, null, unzipPath);
		
		// If unpacking succeeded but produced no bundles, verifyPassed stays true.
		string[] downloadedFiles = verifyPassed ? Directory.GetFiles(unzipPath, "*.unity3d", SearchOption.AllDirectories) : new string[0];
		MD5 md5Hasher = MD5.Create();
		foreach (string dldFile in downloadedFiles) {
			byte[] fileData = System.IO.File.ReadAllBytes(dldFile);
			string md5Value = System.BitConverter.ToString(md5Hasher.ComputeHash(fileData)).Replace("-",string.Empty).ToLower();
			string dldFilePath = dldFile.Substring(unzipPath.Length + 1);
			dldFilePath = dldFilePath.Replace('\\', '/');
			if (verifyInfo.ContainsKey(dldFilePath)) {
				string verify = verifyInfo[dldFilePath].ToString();
				verifyPassed = md5Value.Equals(verify);
				if (verifyPassed) {
					string destPath = PERSISTENT_DATA_PATH + "/DataClass/" + dldFilePath;
					try {
						string destDir = Path.GetDirectoryName(destPath);
						if (! Directory.Exists(destDir))
						{
							Directory.CreateDirectory(destDir);
						}
						File.Copy(dldFile, destPath, true);
					} catch (Exception aex) {
						Debug.LogError(aex);
						verifyPassed = false;
						break;
					}
				} else {
					break;
				}
			} else {
				UISystem.ShowDialog(TextManager.GetText("verify_server_data_failed"), null, 
					ConfirmStyle.NoButton, XiaoChanStyle.normal);
				verifyPassed = false;
				break;
			}
		}
		
		// The zip and unzip folder are removed whatever the outcome. Each failure starts another
		// download of the data file, and the version file is written only on success.
		File.Delete(fullFilePath);
		if (Directory.Exists(unzipPath)) {
			Directory.Delete(unzipPath, true);
		}
		if (verifyPassed) {
			string dataVersionFilePath = PERSISTENT_DATA_PATH + "/" + DATA_VERSION_FILE_NAME;
			File.WriteAllText(dataVersionFilePath, SERVER_DATA_VERSION.ToString());
			if (Event_ProcessHotDataFinish != null) {
				Event_ProcessHotDataFinish();
			}
		} else {
			DownloadManager.Instance.DownloadDataFile(VerifyDownloadedDataFile);
		}
	}
}
