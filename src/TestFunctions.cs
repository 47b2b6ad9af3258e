using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public static class TestFunctions
{
	public static IEnumerator LoadPepesode(string wwwpath, CloudQuiz.Episode epref)
	{
		WWW www  = new WWW(wwwpath);
		yield return www;
		
		//if we could not get the file.
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.Log("could not load pepesode");
            Debug.Log(www.error);
            Debug.Log(wwwpath);
            www.Dispose();
			yield break;
		}
		
        AssetBundle assets = www.assetBundle;

        GameObject go = assets.LoadAsset<GameObject>("Episode1");
        // Passing false frees the bundle data but keeps objects already loaded from it.
        assets.Unload(false);
        www.Dispose();
    }
}
