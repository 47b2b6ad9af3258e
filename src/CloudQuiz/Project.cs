/*
 * Parses a project JSON object into its id, name, version, episodes and a per-language text table.
 * It also looks up translated strings, falling back to the key itself.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace CloudQuiz {
	[System.Serializable]
	public class Project {

		public string Id;
		public string Name;

		public Episode[] Episodes;

		public string Version;

		public Dictionary<string, Dictionary<string, string>> Dictionary;


		public static Project FromJSON(JSONNode root) {

			Project p = new Project ();

			p.Id = root ["id"].Value;
			p.Name = root ["name"].Value;
			p.Version = root ["version"].Value;

			p.Episodes = new Episode[root ["episodes"].Count];

			for (int i = 0; i < root["episodes"].Count; i++) {
				p.Episodes [i] = Episode.FromJSON (root ["episodes"] [i]);
			}

			p.Dictionary = new Dictionary<string, Dictionary<string, string>> ();

			// When a language or key appears more than once, only the first value seen is kept.
			string[] langs = root["dictionary"].GetKeys();

			foreach(string lang in langs) {
				
				Dictionary<string, string> dict = new Dictionary<string, string>();

				string[] keys = root["dictionary"][lang].GetKeys();

				foreach (string key in keys) {

					if (!dict.ContainsKey(key)) {
						dict.Add(key, root["dictionary"][lang][key].Value);
					}
				}

				if (!p.Dictionary.ContainsKey(lang)) {
					p.Dictionary.Add(lang, dict);
				}

			}

			return p;
		}


		/// <summary>
		/// Returns the key unchanged when the language or the key is missing. For example,
		/// GetDictKey("de", "start") returns "start" when there is no German entry for it.
		/// </summary>
		public string GetDictKey(string lang, string key) {

			if (!Dictionary.ContainsKey(lang)) {
				return key;
			}

			if (!Dictionary[lang].ContainsKey(key)) {
				return key;
			}

			return Dictionary[lang][key];
		}
	}

}
