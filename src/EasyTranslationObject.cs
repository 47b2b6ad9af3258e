/*
 * Shows the objects whose Key equals GUtil.GetLang() and hides the rest, checking once when
 * enabled and again on each EasyTranslationReplace.OnLangUpdate event until it is disabled.
 */
using UnityEngine;

public class EasyTranslationObject : MonoBehaviour {
	public KV[] Items;

	[System.Serializable]
	public struct KV {
		public string Key;
		public GameObject Val;
	}

	void OnEnable () {
		OnLangUpdateEvt(null, System.EventArgs.Empty);
		EasyTranslationReplace.OnLangUpdate += OnLangUpdateEvt;
	}

	void OnDisable() {
		EasyTranslationReplace.OnLangUpdate -= OnLangUpdateEvt;
	}

	public void OnLangUpdateEvt(object sender, System.EventArgs e) {
		var lang = GUtil.GetLang();
		Items.Map(item => {
			if(item.Key == lang) {
				item.Val.SetActive(true);
			} else {
				item.Val.SetActive(false);
			}
		});
	}

	void Update () {
	
	}
}
