/*
 * Connects a Unity app to a remote quiz project, keeps project info and episode data cached in
 * PlayerPrefs, and downloads each episode's image and audio files. Connect creates a single hidden
 * Client GameObject. Its connect coroutine fetches manifest.json and project_info.json, falling
 * back to cached copies when offline, loads stored AssetRef rows from SQLite into a shared cache,
 * builds one EpisodeDownloader per episode, then raises OnConnect and OnReady. An
 * EpisodeDownloader fetches its episode JSON, collects every referenced image and audio URL, sizes
 * each file with a HEAD request, downloads them with at most six in flight, and flushes new
 * AssetRef rows to SQL. Most static members read _instance without a null check, so Connect must
 * run before them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using SQLite4Unity3d;
using UnityEngine.Networking;

namespace CloudQuiz {

	/// <summary>
	/// Singleton host. _instance is assigned only in Connect, and the static accessors all route
	/// through it.
	/// </summary>
	public class Client : MonoBehaviour {
		
		private static Client _instance;

		/// <summary>
		/// Project id, used in every URL path and in the PlayerPrefs keys for the manifest and
		/// project info.
		/// </summary>
		public string Id;
		public string Base;
		/// <summary>
		/// When true, URLs use the "cquiz-dev" folder instead of "cquiz".
		/// </summary>
		public bool Dev;
		/// <summary>
		/// If this is empty when connect reads the manifest, it is replaced by the manifest's
		/// LatestVersion before any versioned URL is built.
		/// </summary>
		public string Version;

		/// <summary>
		/// AssetRefs created this session that are not yet in the SQLite table. EnqueueAssetToSQL
		/// fills the list and SavePendingAssetsToSQL empties it.
		/// </summary>
		protected List<AssetRef> assetsToSaveToSQL;

		/// <summary>
		/// Keyed by EpisodeInfo.Id. It is created in connect, so GetDownloader and tryUpdate need
		/// connect to have reached that point.
		/// </summary>
		protected Dictionary<string, EpisodeDownloader> episodeDownloaders;

		protected bool isDownloading;

		/// <summary>
		/// Shared by every EpisodeDownloader; maps the MD5 of an asset's web path to its AssetRef
		/// and is seeded from the SQL rows in connect.
		/// </summary>
		protected AssetRefContainer assetRefs;

		private ProjectInfo projectInfo;

		/// <summary>
		/// Set at the end of a successful connect; tryUpdate exits immediately until then.
		/// </summary>
		protected bool didGetReady;

		public static event CQuizEvtHandler OnConnect;
		public static event CQuizEvtHandler OnReady;
		public static event CQuizEvtHandler OnUpdated;

		/// <summary>
		/// Plain Action, not an event. Client invokes it when project info cannot be loaded and no
		/// cache exists; downloaders invoke it on each failed request.
		/// </summary>
		public static Action OnLieFi;

		protected DataService dataService;
		public static DataService DS {
			get { return _instance.dataService; }
		}

		public static string URLBase {
			get { return _instance.Base; }
		}

		/// <summary>
		/// Coroutine host for EpisodeDownloader, which is not a MonoBehaviour and cannot run
		/// coroutines itself.
		/// </summary>
		public static MonoBehaviour DownloaderParent {
			get {
				return _instance;
			}
		}

		public static void EnqueueAssetToSQL(AssetRef ast) {
			
			if (_instance.assetsToSaveToSQL == null) {
				_instance.assetsToSaveToSQL = new List<AssetRef>();
			}
				
			_instance.assetsToSaveToSQL.Add(ast);
		}

		/// <summary>
		/// Writes every pending AssetRef in one InsertAll call, then clears the list. If nothing
		/// was ever enqueued, the list is still null and this returns early.
		/// </summary>
		public static void SavePendingAssetsToSQL() {
			
			if (_instance.assetsToSaveToSQL == null) return;

			Debug.Log(string.Format("saving {0} assets to SQL", _instance.assetsToSaveToSQL.Count));

			DS.Conn.InsertAll (_instance.assetsToSaveToSQL);

			_instance.assetsToSaveToSQL.Clear();

		}

		/// <summary>
		/// Connect's AddComponent runs Awake while _instance is still null, so that copy survives.
		/// A Client added after that is destroyed along with its GameObject.
		/// </summary>
		public void Awake() {
			if (_instance != null && _instance != this) {
				Destroy (this.gameObject);
				return;
			}
			
			// we hope only one instance.

		}

		/// <summary>
		/// The host GameObject is created only on the first call. Later calls keep the first
		/// projectId, baseUrl and version, but swap in the new DataService and run connect again.
		/// </summary>
		public static void Connect(string projectId, string baseUrl, string version, DataService ds) {

			if (_instance == null) {
				GameObject go = new GameObject("_cloud_quiz_client_");
				DontDestroyOnLoad (go);
				_instance = go.AddComponent<Client>();
				_instance.Id = projectId;
				_instance.Base = baseUrl;
				_instance.Version = version;
			}

			_instance.dataService = ds;

			_instance.StartCoroutine(_instance.connect ());
		}

		public static void TryUpdate() {
			_instance.StartCoroutine (_instance.tryUpdate ());
		}

		/// <summary>
		/// Sends a HEAD for project_info.json and compares its ETag with the one stored under
		/// project_info.json.md5. Only when they differ does it download the file, add downloaders
		/// for episode ids not seen before (existing ones keep their old EpisodeInfo), cache the
		/// JSON and raise OnUpdated.
		/// </summary>
		protected IEnumerator tryUpdate() {
			if (!didGetReady)
				yield break;

			string project_info_md5 = PlayerPrefs.GetString ("project_info.json.md5");

			UnityWebRequest hr = UnityWebRequest.Head (getVersionedURL ("project_info.json"));

			yield return hr.Send ();

			if (hr.isError) {
				Debug.Log ("tryUpdate Error: " + hr.error);
				hr.Dispose ();
				yield break;
			}

			if (hr.GetResponseHeader ("ETag") == project_info_md5) {
				hr.Dispose ();
				yield break; // no change..
			}

			Debug.Log ("new update available!");

			hr.Dispose ();

			WWW www = new WWW (getVersionedURL ("project_info.json"));
			yield return www;

			if (!string.IsNullOrEmpty (www.error)) {
				Debug.Log ("tryUpdate Error (2): " + www.error);
				www.Dispose ();
				yield break;
			}

			string pstr = www.text;
			projectInfo = ProjectInfo.FromJSON (JSON.Parse (pstr));
			foreach (EpisodeInfo ei in projectInfo.Episodes) {
				if (!episodeDownloaders.ContainsKey (ei.Id))
					episodeDownloaders.Add (ei.Id, new EpisodeDownloader (assetRefs, ei));
			}
			PlayerPrefs.SetString ("_" + Id + "_project_info", pstr);
			// This stored ETag is what the next HEAD comparison, in either connect or tryUpdate,
			// is checked against.
			PlayerPrefs.SetString ("project_info.json.md5", www.responseHeaders ["ETag"]);

			Debug.Log ("project info updated!");

			if (OnUpdated != null) {
				CQuizEventArgs evt = new CQuizEventArgs ();
				evt.Success = true;
				OnUpdated (this, evt);
			}

		}

		public static EpisodeInfo[] LightEpisodes {
			get {
				return _instance.projectInfo.Episodes;
			}
		}

		public static ProjectInfo CurrentProjectInfo {
			get {
				return _instance.projectInfo;
			}
		}
		/// <summary>
		/// Returns defaultv when there is no client or no project info, or when the lookup returns
		/// the key itself, which is treated as a miss. For example, if GetText("title", "fr",
		/// "Quiz") finds no French entry and gets "title" back, it returns "Quiz". A translation
		/// whose text equals its key is replaced by the default in the same way.
		/// </summary>
		public static string GetText(string key, string lang, string defaultv)
		{
			if (_instance == null)
				return defaultv;
			if (CurrentProjectInfo == null)
				return defaultv;
			string v = CurrentProjectInfo.GetDictKey(lang, key);
			if (v == key)
				return defaultv;
			return v;
		}

		/// <summary>
		/// Queries the SQLite table directly by exact WebPath and returns null when no row matches.
		/// </summary>
		public static AssetRef GetAssetRefByURL(string asseturl) {
			return DS.Conn.Table<AssetRef>().Where (x => x.WebPath == asseturl).FirstOrDefault();
		}

		/// <summary>
		/// Runs in three stages. First the manifest: network, else cached copy, else fail. Second
		/// project_info.json: a HEAD compares the ETag, a GET runs only when it changed, and the
		/// cached copy is the fallback. Third it builds the asset cache and downloaders. A stage
		/// with neither network nor cache raises OnConnect with Success false and stops; the
		/// project info stages also raise OnLieFi.
		/// </summary>
		protected IEnumerator connect() {
			
			WWW www = new WWW (getURL ("manifest.json"));
			yield return www;

			string manifest = string.Empty;

			if (!string.IsNullOrEmpty (www.error)) {

				if (!PlayerPrefs.HasKey ("_" + Id + "_manifest")) {
					CQuizEventArgs evt = new CQuizEventArgs ();
					evt.Success = false;

					if (OnConnect != null) {
						OnConnect (this, evt);
					}

					yield break;
				}

				manifest = PlayerPrefs.GetString ("_" + Id + "_manifest");

			} else {
				manifest = www.text;
				PlayerPrefs.SetString ("_" + Id + "_manifest", manifest);
			}

			JSONNode manifestJ = JSON.Parse (manifest);
			ProjectManifest projectManifest = ProjectManifest.FromJSON (manifestJ);

			// Every getVersionedURL call after this point uses the resolved Version.
			if (Version.Length < 1)
				Version = projectManifest.LatestVersion;
			
			www.Dispose ();


			string projectInfoStr = string.Empty;
			// Empty when nothing is stored, so on a first run any non-empty ETag counts as
			// changed.
			string project_info_md5 = PlayerPrefs.GetString ("project_info.json.md5");


			UnityWebRequest hr = UnityWebRequest.Head(getVersionedURL("project_info.json"));			

			yield return hr.Send ();

			if (hr.isError) {
				hr.Dispose ();

				if (!PlayerPrefs.HasKey ("_" + Id + "_project_info")) {
					CQuizEventArgs evt = new CQuizEventArgs ();
					evt.Success = false;

					if (OnConnect != null) {
						OnConnect (this, evt);
					}

					if (OnLieFi != null) {
						OnLieFi ();
					}

					yield break;
				}

				projectInfoStr = PlayerPrefs.GetString ("_" + Id + "_project_info");
			} else {

				string etag = hr.GetResponseHeader ("ETag");
				hr.Dispose ();

				// A matching ETag means the cached JSON is current, so the GET is skipped.
				if (project_info_md5 == etag) {
					Debug.Log ("project_info md5 is the same. skipping download...");
					projectInfoStr = PlayerPrefs.GetString ("_" + Id + "_project_info");

				} else {
					
					www = new WWW (getVersionedURL ("project_info.json"));
					yield return www;

					if (!string.IsNullOrEmpty (www.error)) {

						if (!PlayerPrefs.HasKey ("_" + Id + "_project_info")) {
							CQuizEventArgs evt = new CQuizEventArgs ();
							evt.Success = false;

							if (OnConnect != null) {
								OnConnect (this, evt);
							}

							if (OnLieFi != null) {
								OnLieFi ();
							}

							yield break;
						}

						projectInfoStr = PlayerPrefs.GetString ("_" + Id + "_project_info");

					} else {

						projectInfoStr = www.text;
						PlayerPrefs.SetString ("project_info.json.md5", www.responseHeaders ["ETag"]);
						Debug.Log ("LOADED " + getVersionedURL ("project_info.json"));
					}


				}

			}



			projectInfo = ProjectInfo.FromJSON (JSON.Parse (projectInfoStr));

			// Written back even when the string came from the cache, so the key stays in place for
			// the next offline start.
			PlayerPrefs.SetString ("_" + Id + "_project_info", projectInfoStr);

			episodeDownloaders = new Dictionary<string, EpisodeDownloader> ();
			assetRefs = new AssetRefContainer ();

			// Ensures the table exists before it is read on the next lines.
			dataService.Conn.CreateTable<AssetRef> ();


			var arlist = dataService.Conn.Table<AssetRef> ();

			int n = arlist.Count ();

			// Copies each stored row into the shared cache keyed by WebPathMD5, which is the same
			// key downloaders use for lookups.
			for (int i = 0; i < n; i++) {
				AssetRef ar = arlist.ElementAt (i);
				assetRefs.Refs.Add (ar.WebPathMD5, ar);
			}

			Debug.Log (n);

			// Constructing a downloader resolves the episode's cover asset and may queue a new
			// AssetRef for SQL.
			foreach (EpisodeInfo ei in projectInfo.Episodes) {
				EpisodeDownloader ed = new EpisodeDownloader (assetRefs, ei);

				episodeDownloaders.Add (ei.Id, ed);

			}


			CQuizEventArgs sres = new CQuizEventArgs ();
			sres.Success = true;

			if (OnConnect != null) {
				OnConnect (this, sres);
			}

			if (OnReady != null) {
				CQuizEventArgs evt = new CQuizEventArgs ();
				evt.Success = true;

				OnReady (this, evt);
			}

			// Set after the events fire, so a TryUpdate started from an OnReady handler still sees
			// false and exits.
			didGetReady = true;
		}



		/// <summary>
		/// Unversioned layout. For example, with Base "B", Dev true and Id "p1",
		/// getURL("manifest.json") gives B/cquiz-dev/out/p1/manifest.json.
		/// </summary>
		protected string getURL(string tail) {
			
			string devfolder = "cquiz";
			if (Dev)
				devfolder += "-dev";
			
			return Base + "/" + devfolder + "/out/" + Id + "/" + tail;
		}

		/// <summary>
		/// Same layout with Version inserted before the tail. With Dev false and Version "3", it
		/// gives B/cquiz/out/p1/3/project_info.json.
		/// </summary>
		protected string getVersionedURL(string tail) {
			
			string devfolder = "cquiz";
			if (Dev)
				devfolder += "-dev";
			
			return Base + "/" + devfolder + "/out/" + Id + "/" + Version + "/" + tail;
		}

		public static string GetVURL(string tail) {

			return _instance.getVersionedURL(tail);

		}

		/// <summary>
		/// Indexes the dictionary directly, so an unknown episode id throws KeyNotFoundException.
		/// </summary>
		public static EpisodeDownloader GetDownloader(string episodeId) {

			return _instance.episodeDownloaders [episodeId];
		}
	}



	/// <summary>
	/// Tracks one episode's download state: its JSON (cached under EpisodePPKey), its cover image,
	/// and the image and audio files it references. Init fetches the cover, Start runs the full
	/// download, and DeleteEpisodeFiles undoes it. Coroutines run on the MonoBehaviour passed in,
	/// or on Client.DownloaderParent.
	/// </summary>
	public class EpisodeDownloader : UnityEngine.Object {


		protected AssetRefContainer assets;

		protected Episode ep;

		protected EpisodeInfo episodeInfo;

		/// <summary>
		/// downloadList holds URLs still to be sized. DownloadHead moves each sized URL into
		/// postDownloadList, which Download then drains.
		/// </summary>
		protected LinkedList<string> downloadList;
		protected LinkedList<string> postDownloadList;

		/// <summary>
		/// _bytesTotal sums the Content-Length of the HEAD responses; _trueBytesDownloaded sums the
		/// bytes actually received.
		/// </summary>
		private int _bytesTotal;
		private int _trueBytesDownloaded;

		private bool _done;
		private bool _downloading;

		private AssetRef _coverAssetRef;

		protected bool _initiated;
		protected bool _isdeleting;
		/// <summary>
		/// Once IsDownloaded has found every file present, it returns true without rescanning until
		/// Delete clears this flag.
		/// </summary>
		protected bool _isDownloadedCached;

		/// <summary>
		/// Restores the episode from PlayerPrefs if it is cached. It then looks up the cover's
		/// AssetRef in SQL by exact path, then in the shared cache by MD5. If neither has it, a new
		/// one is created, registered in the cache and queued for SQL.
		/// </summary>
		public EpisodeDownloader(AssetRefContainer assetRefs, EpisodeInfo episodeInfo) {

			downloadList = new LinkedList<string> ();
			postDownloadList = new LinkedList<string> ();

			assets = assetRefs;
			this.episodeInfo = episodeInfo;

			if (PlayerPrefs.HasKey (EpisodePPKey))
				ep = Episode.FromJSON (JSON.Parse (PlayerPrefs.GetString (EpisodePPKey)));

			string coverurl = episodeInfo.GetCoverAsset (GUtil.GetLang ()).Value;

			AssetRef cover = Client.GetAssetRefByURL (coverurl);

			if (cover == null && !assetRefs.Refs.TryGetValue (MD5.Sum (coverurl), out cover)) {
				
				cover = new AssetRef ();
				cover.WebPath = coverurl;
				cover.WebPathMD5 = MD5.Sum (coverurl);
				assetRefs.Refs.Add (cover.WebPathMD5, cover);
				Client.EnqueueAssetToSQL (cover);

			} 

			_coverAssetRef = cover;

		}

		public int BytesTotal {
			get { return _bytesTotal; }
		}

		public int BytesDownloaded {
			get { return _trueBytesDownloaded; }
		}

		/// <summary>
		/// Fraction of bytes received, or 0 while no size is known. For example, 300 of 1200 bytes
		/// gives 0.25.
		/// </summary>
		public float Downloaded {
			get {
				if (BytesTotal <= 0)
					return 0f;

				return (float)BytesDownloaded / BytesTotal;
			}
		}


		public Episode LoadedEpisode {
			get {
				return ep;
			}
		}

		/// <summary>
		/// Only the first call starts the cover fetch. That coroutine runs on parent independently,
		/// so waiting on Init does not wait for the cover.
		/// </summary>
		public IEnumerator Init(MonoBehaviour parent) {

			if (_initiated)
				yield break;


			_initiated = true;
			parent.StartCoroutine (CoGetCover (parent));
			yield return null;
		}

		/// <summary>
		/// Skips when the cover is already marked downloaded. On failure it raises OnLieFi and
		/// starts a fresh attempt after one second, so it keeps retrying until a fetch succeeds.
		/// </summary>
		protected IEnumerator CoGetCover(MonoBehaviour parent) {

			if (_coverAssetRef.IsDownloaded)
				yield break;

			string curl = Client.URLBase + "/" + GUtil.GetRightImageResURL (_coverAssetRef.WebPath);
			Debug.Log(curl);
			WWW www = new WWW (curl);
			yield return www;

			if (!string.IsNullOrEmpty (www.error)) {
				Debug.Log ("COVER ERROR: " + www.error);

				if (Client.OnLieFi != null) {
					Client.OnLieFi ();
				}

				yield return new WaitForSeconds (1f);

				parent.StartCoroutine (CoGetCover (parent));
				yield break;
			}

			_coverAssetRef.Save (www.bytes);
		}


		public bool IsDeleting {
			get { return _isdeleting; }
		}

		/// <summary>
		/// The _isdeleting guard makes overlapping calls start only one Delete.
		/// </summary>
		public void DeleteEpisodeFiles() {

			if (_isdeleting)
				return;
			
			_isdeleting = true;
			Client.DownloaderParent.StartCoroutine (Delete (Client.DownloaderParent));
		}

		/// <summary>
		/// Collects the same image and audio URL set that Start and IsDownloaded use, and deletes
		/// each file, one per frame. It then drops the cached JSON and resets every flag and
		/// counter, so Init and Start can run again. With no loaded episode it only clears the
		/// deleting flag.
		/// </summary>
		private IEnumerator Delete (MonoBehaviour parent) {

			if (ep == null) {
				_isdeleting = false;
				yield break;
			}

			// Maps each URL to its reference count. Only the keys are used later, so a file shared
			// by several assets is handled once.
			Dictionary<string, int> preList = new Dictionary<string, int>();

			foreach(KeyValuePair<string, Asset[]> kv in ep.GameOver) {
				foreach(Asset a in kv.Value) {
					if (a.Type == "image" || a.Type == "audio") {

						if (preList.ContainsKey(a.Value)) {
							preList[a.Value] = preList[a.Value] + 1;
						} else {
							preList.Add(a.Value, 1);
						}

					}

				}
			}

			foreach(KeyValuePair<string, Asset[]> kv in ep.Victory) {
				foreach(Asset a in kv.Value) {
					if (a.Type == "image" || a.Type == "audio") {

						if (preList.ContainsKey(a.Value)) {
							preList[a.Value] = preList[a.Value] + 1;
						} else {
							preList.Add(a.Value, 1);
						}

					}

				}
			}

			// Per question, the question's own assets count, plus each answer's Asset and
			// ReactionAsset when they are not null.
			foreach (Question q in ep.Questions) {
				foreach (KeyValuePair<string, Asset[]> kv in q.Assets) {
					foreach (Asset a in kv.Value) {

						if (a.Type == "image" || a.Type == "audio") {

							if (preList.ContainsKey(a.Value)) {
								preList[a.Value] = preList[a.Value] + 1;
							} else {
								preList.Add(a.Value, 1);
							}

						}
					}
				}

				foreach (KeyValuePair<string, Answer[]> kv in q.Answers) {
					foreach (Answer ar in kv.Value) {

						if (ar.Asset != null) {
							Asset a = ar.Asset;

							if (a.Type == "image" || a.Type == "audio") {

								if (preList.ContainsKey(a.Value)) {
									preList[a.Value] = preList[a.Value] + 1;
								} else {
									preList.Add(a.Value, 1);
								}

							}
						}

						if (ar.ReactionAsset != null) {
							Asset a = ar.ReactionAsset;

							if (a.Type == "image" || a.Type == "audio") {

								if (preList.ContainsKey(a.Value)) {
									preList[a.Value] = preList[a.Value] + 1;
								} else {
									preList.Add(a.Value, 1);
								}

							}
						}
					}
				}
			}

			// Yielding after each delete spreads the work across frames.
			foreach (KeyValuePair<string, int> kvp in preList) {

				AssetRef.DeleteByUrl (kvp.Key);
				yield return null;
			}
			// Removing the JSON key makes IsDownloaded false and makes Start fetch the JSON again.
			PlayerPrefs.DeleteKey (EpisodePPKey);

			ep = null;
			_done = false;
			_initiated = false;
			_started = false;
			_isDownloadedCached = false;
			_downloading = false;
			_isdeleting = false;
			_bytesTotal = 0;
			_trueBytesDownloaded = 0;
		}

		/// <summary>
		/// Fetches ep_&lt;id&gt;.json for the current version and falls back to the cached copy on
		/// failure. With no cache it raises OnLieFi and leaves the key unset, so the loop in Start
		/// tries again. Otherwise it stores the JSON and records episodeInfo.Version under
		/// EpisodeVersionKey.
		/// </summary>
		protected IEnumerator DownloadEpisodeJSON() {
			Debug.Log ("START DownloadEpisodeJSON");
			string ur0 = Client.GetVURL ("ep_" + episodeInfo.Id + ".json");
			Debug.Log (ur0);
			WWW www = new WWW (ur0);
			yield return www;

			string episodeStr = string.Empty;

			if (!string.IsNullOrEmpty (www.error)) {

				if (!PlayerPrefs.HasKey (EpisodePPKey)) {
					
					if (Client.OnLieFi != null) {
						Client.OnLieFi();
					}
					Debug.Log ("END DownloadEpisodeJSON (ERROR: LieFi)");

					yield break;
				}

				episodeStr = PlayerPrefs.GetString (EpisodePPKey);
			} else {
				episodeStr = www.text;
				Debug.Log("Episode JSON downloaded " + episodeInfo.Name.Values.FirstOrDefault ());
			}
				
			ep = Episode.FromJSON (JSON.Parse (episodeStr));
			PlayerPrefs.SetString (EpisodePPKey, episodeStr);
			PlayerPrefs.SetString (EpisodeVersionKey, episodeInfo.Version);
		}

		protected string EpisodePPKey {
			get {
				return "episode_" + episodeInfo.Id;
			}
		}

		protected string EpisodeVersionKey {
			get {
				return "episode_" + episodeInfo.Id + "_version";
			}
		}

		/// <summary>
		/// Compares the project's version for this episode with the one saved at the last JSON
		/// load, and an empty project version counts as valid. For example, info "4" against stored
		/// "3" gives false.
		/// </summary>
		public bool IsVersionValid {
			get {
				if (string.IsNullOrEmpty (episodeInfo.Version))
					return true;
				if (episodeInfo.Version != PlayerPrefs.GetString(EpisodeVersionKey)) {
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// True only when no delete is running, the JSON is cached, the episode is loaded, and
		/// every referenced image and audio URL reports downloaded. The first missing file returns
		/// false. A true result is cached; a false one is recomputed on every read.
		/// </summary>
		public bool IsDownloaded {

			get {

				// Save performance...
				if (_isdeleting)
					return false;
				
				if (!PlayerPrefs.HasKey (EpisodePPKey)) {
					return false;
				}

				if (ep == null)
					return false;

				if (_isDownloadedCached)
					return true;
				
				
				Dictionary<string, int> preList = new Dictionary<string, int>();

				foreach(KeyValuePair<string, Asset[]> kv in ep.GameOver) {
					foreach(Asset a in kv.Value) {
						if (a.Type == "image" || a.Type == "audio") {

							if (preList.ContainsKey(a.Value)) {
								preList[a.Value] = preList[a.Value] + 1;
							} else {
								preList.Add(a.Value, 1);
							}

						}

					}
				}

				foreach(KeyValuePair<string, Asset[]> kv in ep.Victory) {
					foreach(Asset a in kv.Value) {
						if (a.Type == "image" || a.Type == "audio") {

							if (preList.ContainsKey(a.Value)) {
								preList[a.Value] = preList[a.Value] + 1;
							} else {
								preList.Add(a.Value, 1);
							}

						}

					}
				}

				foreach (Question q in ep.Questions) {
					foreach (KeyValuePair<string, Asset[]> kv in q.Assets) {
						foreach (Asset a in kv.Value) {

							if (a.Type == "image" || a.Type == "audio") {

								if (preList.ContainsKey(a.Value)) {
									preList[a.Value] = preList[a.Value] + 1;
								} else {
									preList.Add(a.Value, 1);
								}

							}
						}
					}

					foreach (KeyValuePair<string, Answer[]> kv in q.Answers) {
						foreach (Answer ar in kv.Value) {

							if (ar.Asset != null) {
								Asset a = ar.Asset;

								if (a.Type == "image" || a.Type == "audio") {

									if (preList.ContainsKey(a.Value)) {
										preList[a.Value] = preList[a.Value] + 1;
									} else {
										preList.Add(a.Value, 1);
									}

								}
							}

							if (ar.ReactionAsset != null) {
								Asset a = ar.ReactionAsset;

								if (a.Type == "image" || a.Type == "audio") {

									if (preList.ContainsKey(a.Value)) {
										preList[a.Value] = preList[a.Value] + 1;
									} else {
										preList.Add(a.Value, 1);
									}

								}
							}
						}
					}
				}

				foreach (KeyValuePair<string, int> kvp in preList) {

					if (AssetRef.IsDownloadedByURL (kvp.Key))
						continue;

					return false;
				}
				_isDownloadedCached = true;
				return true;
			}
		}

		/// <summary>
		/// Count of DownloadHead coroutines still running; Start waits for it to reach zero before
		/// calling Download.
		/// </summary>
		private int headDownloaderWait = 0;
		/// <summary>
		/// Loops until a HEAD succeeds, raising OnLieFi and retrying immediately on each failure.
		/// It then adds Content-Length to _bytesTotal and queues the URL for Download.
		/// </summary>
		public IEnumerator DownloadHead(string url0) {

			headDownloaderWait += 1;

			while (true) {
				string downloadURL = GUtil.GetRightImageResURL (url0);
				Debug.Log (downloadURL);
				UnityWebRequest head = UnityWebRequest.Head(Client.URLBase + "/" + downloadURL);

				yield return head.Send();

				if (!string.IsNullOrEmpty (head.error)) {
					Debug.LogError (head.error);
					if (Client.OnLieFi != null) {
						Client.OnLieFi ();
					}
					head.Dispose ();

					continue;
				}

				_bytesTotal += int.Parse (head.GetResponseHeader ("Content-Length"));
				Debug.Log (head.GetResponseHeader ("Content-Length"));
				head.Dispose ();
				postDownloadList.AddLast (url0);
				break;
			}

			headDownloaderWait -= 1;
		}

		protected bool _started;

		/// <summary>
		/// Runs once until Delete resets _started. It repeats DownloadEpisodeJSON with 0.1 s pauses
		/// until the JSON key exists, then gathers the image and audio URLs and queues those not
		/// yet downloaded. It sizes them all, then runs Download. With nothing to fetch it marks
		/// itself done and stops.
		/// </summary>
		public IEnumerator Start(MonoBehaviour parent) {

			if (_started)
				yield break;
			_started = true;

			while (!PlayerPrefs.HasKey (EpisodePPKey)) {
				yield return parent.StartCoroutine (DownloadEpisodeJSON ());
				yield return new WaitForSeconds (0.1f);
			}
			Debug.Log ("DL J OK");
			// Reloads the episode from the cached JSON if the loop left ep unset.
			if (ep == null) {
				Debug.Log ("ep should not be null");
				ep = Episode.FromJSON (JSON.Parse (PlayerPrefs.GetString (EpisodePPKey)));
			}

			Dictionary<string, int> preList = new Dictionary<string, int>();

			foreach(KeyValuePair<string, Asset[]> kv in ep.GameOver) {
				foreach(Asset a in kv.Value) {
					if (a.Type == "image" || a.Type == "audio") {

						if (preList.ContainsKey(a.Value)) {
							preList[a.Value] = preList[a.Value] + 1;
						} else {
							preList.Add(a.Value, 1);
						}

					}

				}
			}

			foreach(KeyValuePair<string, Asset[]> kv in ep.Victory) {
				foreach(Asset a in kv.Value) {
					if (a.Type == "image" || a.Type == "audio") {

						if (preList.ContainsKey(a.Value)) {
							preList[a.Value] = preList[a.Value] + 1;
						} else {
							preList.Add(a.Value, 1);
						}

					}

				}
			}

			foreach (Question q in ep.Questions) {
				foreach (KeyValuePair<string, Asset[]> kv in q.Assets) {
					foreach (Asset a in kv.Value) {

						if (a.Type == "image" || a.Type == "audio") {

							if (preList.ContainsKey(a.Value)) {
								preList[a.Value] = preList[a.Value] + 1;
							} else {
								preList.Add(a.Value, 1);
							}

						}
					}
				}

				foreach (KeyValuePair<string, Answer[]> kv in q.Answers) {
					foreach (Answer ar in kv.Value) {

						if (ar.Asset != null) {
							Asset a = ar.Asset;

							if (a.Type == "image" || a.Type == "audio") {

								if (preList.ContainsKey(a.Value)) {
									preList[a.Value] = preList[a.Value] + 1;
								} else {
									preList.Add(a.Value, 1);
								}

							}
						}

						if (ar.ReactionAsset != null) {
							Asset a = ar.ReactionAsset;

							if (a.Type == "image" || a.Type == "audio") {

								if (preList.ContainsKey(a.Value)) {
									preList[a.Value] = preList[a.Value] + 1;
								} else {
									preList.Add(a.Value, 1);
								}

							}
						}
					}
				}
			}

			Debug.Log ("will run prelist");
			foreach (KeyValuePair<string, int> kvp in preList) {

				if (AssetRef.IsDownloadedByURL (kvp.Key))
					continue;

				downloadList.AddLast (kvp.Key);
			}

			if (downloadList.Count == 0) {
				Debug.Log ("downloader ending prematurely (nothign to download)");
				_done = true;
				yield break;
			}

			// Every HEAD starts at once with no cap, unlike Download; the list is empty when this
			// loop ends.
			while (downloadList.Count > 0) {
				parent.StartCoroutine (DownloadHead (downloadList.First.Value));
				downloadList.RemoveFirst ();
			}

			yield return new WaitForSeconds (0.5f);

			// Each DownloadHead incremented the counter before its first yield, so by now the
			// count already covers all of them.
			while (headDownloaderWait > 0) {
				yield return new WaitForSeconds (0.05f);
			}

			yield return parent.StartCoroutine (Download (parent));
		}



		/// <summary>
		/// Number of DownloadPart coroutines in flight; Download uses it to cap new starts and to
		/// wait for completion.
		/// </summary>
		private int activeDownloaders = 0;

		/// <summary>
		/// Retries the GET until it succeeds, raising OnLieFi on each failure. It then registers an
		/// AssetRef for the URL if the shared cache lacks one (queued for SQL), saves the bytes
		/// through it, and adds the received count to progress.
		/// </summary>
		public IEnumerator DownloadPart(string url0) {

			activeDownloaders++;

			while (true) {
				UnityWebRequest request = UnityWebRequest.Get(Client.URLBase + "/" + GUtil.GetRightImageResURL (url0));
				yield return request.Send();

				if (!string.IsNullOrEmpty (request.error)) {
					if (Client.OnLieFi != null) {
						Client.OnLieFi ();
					}
					request.Dispose ();

					continue;
				}

				// The key is the MD5 of the unresolved url0, the same form the constructor and
				// connect use as keys.
				string md5 = MD5.Sum (url0);

				if (!assets.Refs.ContainsKey (md5)) {
					AssetRef r = new AssetRef ();
					r.WebPath = url0;
					r.WebPathMD5 = md5;
					Client.EnqueueAssetToSQL (r);
					assets.Refs.Add (md5, r);

					yield return new WaitForSeconds (0.1f);
				}

				assets.Refs [md5].Save (request.downloadHandler.data);

				_trueBytesDownloaded += (int)request.downloadedBytes;
				request.Dispose ();
				break;
			}

			activeDownloaders--;
		}

		/// <summary>
		/// If nothing was sized, it sets downloaded equal to total and finishes. Otherwise it
		/// starts a DownloadPart per URL, waits for all of them, then writes the new AssetRefs to
		/// SQL in one batch.
		/// </summary>
		public IEnumerator Download(MonoBehaviour parent) {

			_downloading = true;

			if (postDownloadList.Count == 0) {

				_trueBytesDownloaded = _bytesTotal;
				_done = true;
				_downloading = false;
				yield break;
			}


			while (postDownloadList.Count > 0) {

				// A start is allowed only at five or fewer active. With six active this waits a
				// frame; at five, one more starts, reaching six.
				while (activeDownloaders > 5) {
					yield return null;
				}

				string url0 = postDownloadList.First.Value;

				postDownloadList.RemoveFirst ();

				parent.StartCoroutine (DownloadPart (url0));

			}

			while (activeDownloaders > 0) {
				yield return new WaitForSeconds (0.1f);
			}

			// Flushes every AssetRef queued by any downloader, since the pending list lives on
			// Client.
			Client.SavePendingAssetsToSQL ();

			_downloading = false;
			_done = true;
			yield break;
		}



	}

	/// <summary>
	/// Payload for OnConnect, OnReady and OnUpdated. Success is false only when connect fails with
	/// neither network nor cache.
	/// </summary>
	public class CQuizEventArgs : EventArgs
	{
		public static readonly new CQuizEventArgs Empty;
		public bool Success = false;
	}

}
