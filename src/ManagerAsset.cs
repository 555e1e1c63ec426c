using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public class ManagerAsset {
	string assetPath;
	AssetBundle bundleSpeech;

	Object downloadedAsset;

	public ManagerAsset(){
		assetPath = Application.streamingAssetsPath + "/AssetBundles/";
	}

	public void LoadRes(){
		var urlPath = Path.Combine(Application.streamingAssetsPath, "speech");
		Debug.Log(urlPath);
		var www = new WWW(urlPath);
		// Blocks the calling thread until the request finishes, then copies the bytes to
		// persistent data so LoadFromFile can read them.
		while (!www.isDone) {}
		File.WriteAllBytes(Application.persistentDataPath + "/speech", www.bytes);
		bundleSpeech = AssetBundle.LoadFromFile(Application.persistentDataPath + "/speech");
	}

	public string GetPathAssets(){
		return assetPath;
	}

	public bool IsBundleExists(string name){
		return File.Exists (assetPath + name);
	}

	public Object GetAsset(string name, string bundleName = ""){
		// An empty bundle name means the bundle shares the asset's name.
		if (bundleName == string.Empty) {
			bundleName = name;
		}

		var urlPath = Path.Combine(Application.streamingAssetsPath, bundleName);
		Debug.Log(urlPath);
		var www = new WWW(urlPath);

		while (!www.isDone) {}
		File.WriteAllBytes(Application.persistentDataPath + "/" + bundleName, www.bytes);
		AssetBundle bundle = AssetBundle.LoadFromFile (Application.persistentDataPath + "/" + bundleName);

		Object objectTmp = bundle.LoadAsset (name);
		// Unload(false) frees the bundle but keeps the loaded object usable.
		bundle.Unload (false);
		
		return objectTmp;
	}

	public Object GetAssetSpeech(string name){
		return bundleSpeech.LoadAsset (name);
	}

	public Object GetBundleLoad(){
		return downloadedAsset;
	}

	public System.Collections.IEnumerator WaitForDownload(string name, string bundleName = ""){
		if (bundleName == string.Empty) {
			bundleName = name;
		}
		var urlPath = Path.Combine(Application.streamingAssetsPath, bundleName.ToLower());
		WWW www = new WWW(urlPath);
		yield return www;
		AssetBundle bundle = www.assetBundle;
		downloadedAsset = bundle.LoadAsset (name);
		bundle.Unload (false);
	}
}
