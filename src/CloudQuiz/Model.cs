/*
 * Turns the catalogue, manifest and episode JSON into plain model objects, and resolves
 * per-language text and media with a fallback to another language when the requested one is
 * missing. ProjectInfo and ProjectManifest describe the catalogue, and EpisodeInfo is a light
 * entry for each episode. Episode holds the full question set, down to Question, Answer, Asset and
 * POffset, and reports how much of its image and audio media is on disk. That report goes through
 * AssetRef, whose static caches map each media URL to an MD5-named file under
 * Application.persistentDataPath. Those caches start on the first lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using SQLite4Unity3d;


namespace CloudQuiz{
  [System.Serializable]
  public class ProjectInfo{
    public string Id;
    public string Name;
    public EpisodeInfo[] Episodes;
    public string Version;
    /// <summary>
    /// Outer key is a text key, inner key is a language code, value is the translated text.
    /// </summary>
    public Dictionary<string,Dictionary<string,string>> Dictionary;

    public static ProjectInfo FromJSON(JSONNode root){
      ProjectInfo ret = new ProjectInfo();

      ret.Id = root["id"].Value;
      ret.Name = root["name"].Value;
      ret.Version = root["version"].Value;
      ret.Episodes = new EpisodeInfo[root["episodes"].Count];
      for (int i = 0; i < root["episodes"].Count; i++) {
        ret.Episodes[i] = EpisodeInfo.FromJSON(root["episodes"][i]);
      }
      ret.Dictionary = new Dictionary<string,Dictionary<string, string>> ();
      // Any duplicate language or text key is skipped rather than added, so the first occurrence
      // wins and a repeated key cannot make Add throw.
      string[] dictkeys = root ["dictionary"].GetKeys ();
      foreach (string dictkey in dictkeys) {
        Dictionary<string,string> v = new Dictionary<string,string>();
        string[] vkeys = root ["dictionary"] [dictkey].GetKeys (); 
        foreach(string vkey in vkeys)
        {
          if (!v.ContainsKey (vkey)) {
            v.Add (vkey, root ["dictionary"] [dictkey] [vkey].Value);
          }
        }
        if (!ret.Dictionary.ContainsKey (dictkey)) {
          ret.Dictionary.Add (dictkey, v);  
        }
      }
      return ret;
    }
    /// <summary>
    /// Returns the key itself when either the key or the language is missing. For example,
    /// GetDictKey("fr", "play") gives "play" unless dictionary["play"]["fr"] exists.
    /// </summary>
    public string GetDictKey(string lang, string key){
      if (!Dictionary.ContainsKey (key)) {
        return key;
      }
      if (!Dictionary [key].ContainsKey (lang)) {
        return key;
      }
      return Dictionary [key] [lang];
    }
  }


  [System.Serializable]
  public class EpisodeInfo{
    public string Id;
    public Dictionary<string,string> Name;
    public Dictionary<string,string> Description;
    public Dictionary<string,string> ShortDescription;
    public string Version;
    /// <summary>
    /// Cover image per language code, read by GetCoverAsset.
    /// </summary>
    public Dictionary<string,Asset> Cover;
    public bool ComingSoon;
    /// <summary>
    /// Filled only for coming-soon entries that have a fixed_release_date; otherwise it keeps the
    /// default DateTime.
    /// </summary>
    public DateTime StaticReleaseDate;
    /// <summary>
    /// Returns null only when there are no covers. A missing language falls back to whichever entry
    /// the dictionary enumerates first, so the choice among several covers is not by preference.
    /// </summary>
    public Asset GetCoverAsset(string lang){
      Asset cover = null;
      if (Cover.Count < 1) {
        return null;
      }
      if (Cover.ContainsKey (lang)) {
        cover = Cover [lang];
      } else {
        foreach (KeyValuePair<string,Asset> pair in Cover) {
          cover = pair.Value;
          break;
        }
      }
      return cover;
    }
    /// <summary>
    /// Name, Description and ShortDescription use Dictionary.Add, which throws on a repeated
    /// language key. Covers are read in both branches, so a coming-soon entry still has a cover but
    /// takes the early return with its release date.
    /// </summary>
    public static EpisodeInfo FromJSON(JSONNode root){
      EpisodeInfo ret = new EpisodeInfo ();

      ret.Id = root ["id"].Value;

      ret.Name = new Dictionary<string, string> ();
      string[] keys = root ["name"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.Name.Add (keys [i], root ["name"] [keys [i]].Value);
      }

      ret.Description = new Dictionary<string, string> ();
      keys = root ["description"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.Description.Add (keys [i], root ["description"] [keys [i]].Value);
      }
      ret.ShortDescription = new Dictionary<string, string> ();
      keys = root ["short_description"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.ShortDescription.Add (keys [i], root ["short_description"] [keys [i]].Value);
      }
      ret.Version = root ["version"].Value;
      ret.ComingSoon = root ["coming_soon"].AsBool;
      if (ret.ComingSoon) {
        ret.Cover = new Dictionary<string, Asset> ();
        keys = root ["cover"].GetKeys ();
        for (int i = 0; i < keys.Length; i++) {
          ret.Cover.Add (keys [i], Asset.FromJSON (root ["cover"] [keys [i]]));
        }
        // The date must be three dash-separated numbers ordered year, month, day. Any part that
        // fails TryParse becomes 0 before it reaches the DateTime constructor.
        JSONNode date = root["fixed_release_date"];
        if(date != null){
          string release = date.Value;
          Debug.Log("RELEASE DATE");
          Debug.Log(release);
          string[] datevalues = release.Split(new char[]{'-'});
          if(datevalues.Length == 3){
            int year = 0; int month = 0; int day = 0;
            int.TryParse(datevalues[0], out year);
            int.TryParse(datevalues[1], out month);
            int.TryParse(datevalues[2], out day);
            ret.StaticReleaseDate = new DateTime(year, month, day);
          }
        }
        return ret;
      }
      ret.Cover = new Dictionary<string, Asset> ();
      keys = root ["cover"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.Cover.Add (keys [i], Asset.FromJSON (root ["cover"] [keys [i]]));
      }

      return ret;
    }
  }
  [System.Serializable]
  public class Episode{

    public string Id;
    public Dictionary<string,string> Name;
    public Dictionary<string,string> Description;
    public Dictionary<string,string> ShortDescription;

    /// <summary>
    /// Empty for coming-soon episodes, so ImagesDownloadedPct and the GameOver/Victory getters have
    /// nothing to scan.
    /// </summary>
    public Question[] Questions;

    /// <summary>
    /// Per language, an ordered list of mixed assets. The getters below pick the first image, the
    /// first text, or the second text by position in this list.
    /// </summary>
    public Dictionary<string,Asset[]> GameOver;
    public Dictionary<string,Asset[]> Victory;
    public Dictionary<string,Asset> Cover;
    public bool ComingSoon;
    public DateTime StaticReleaseDate;
    /// <summary>
    /// Counts every image or audio asset in all languages, not only the current one. This covers
    /// question assets, answer assets, answer reaction assets, game-over and victory lists, and
    /// returns the downloaded share. For example, 4 counted assets with 3 found on disk gives 0.75.
    /// Each check goes through AssetRef.IsDownloadedByURL, so the first read of this property
    /// hashes every URL and touches the file system.
    /// </summary>
    public float ImagesDownloadedPct{
      get{
        float ret = 0;
        float total = 0;

        foreach (Question q in Questions) {
          foreach (KeyValuePair<string,Asset[]> pair in q.Assets) {
            foreach (Asset a in pair.Value) {
              // Text assets are skipped because they carry their content inline and never need a
              // file.
              if (a.Type == "image" || a.Type == "audio") {
                total += 1;
                if (AssetRef.IsDownloadedByURL (a.Value)) {
                  ret += 1;
                }
              }
            }
          }
          foreach (KeyValuePair<string,Answer[]> pair in q.Answers) {
            foreach (Answer a in pair.Value) {
              if (a.Asset.Type == "image" || a.Asset.Type == "audio") {
                total += 1;
                if (AssetRef.IsDownloadedByURL (a.Asset.Value)) {
                  ret += 1;
                }
              }
              // Reaction assets count separately from the answer's own asset, so one answer can
              // add up to 2 to the total.
              if (a.ReactionAsset != null && (a.ReactionAsset.Type == "image" || a.ReactionAsset.Type == "audio")) {
                total += 1;
                if (AssetRef.IsDownloadedByURL (a.ReactionAsset.Value)) {
                  ret += 1;
                }
              }

            }
          }
        }

        foreach (KeyValuePair<string,Asset[]> pair in GameOver) {
          foreach (Asset a in pair.Value) {
            if (a.Type == "image" || a.Type == "audio") {
              total += 1;
              if (AssetRef.IsDownloadedByURL (a.Value)) {
                ret += 1;
              }
            }
          }
        }
        foreach (KeyValuePair<string,Asset[]> pair in Victory) {
          foreach (Asset a in pair.Value) {
            if (a.Type == "image" || a.Type == "audio") {
              total += 1;
              if (AssetRef.IsDownloadedByURL (a.Value)) {
                ret += 1;
              }
            }
          }
        }

        // An episode with no downloadable media counts as complete rather than dividing by zero.
        // That includes every coming-soon episode.
        if (total == 0) {
          return 1f;
        }

        return ret / total;
      }
    }

    /// <summary>
    /// Picks the language list the same way GetCoverAsset does, then returns the first asset of
    /// type "image". It returns null if the list has none.
    /// </summary>
    public Asset GetGameOverTextureAsset(string lang){
      Asset[] assets = null;
      if (GameOver.Count < 1) {
        return null;
      }
      if (GameOver.ContainsKey (lang)) {
        assets = GameOver [lang];
      } else {
        foreach (KeyValuePair<string,Asset[]> pair in GameOver) {
          assets = pair.Value;
          break;
        }
      }
      if (assets == null) {
        return null;
      }
      for (int i = 0; i < assets.Length; i++) {
        if (assets[i].Type == "image") {
          return assets [i];
        }
      }
      return null;
    }
    public Asset GetGameOverTextAsset(string lang){
      Asset[] assets = null;
      if (GameOver.Count < 1) {
        return null;
      }
      if (GameOver.ContainsKey (lang)) {
        assets = GameOver [lang];
      } else {
        foreach (KeyValuePair<string,Asset[]> pair in GameOver) {
          assets = pair.Value;
          break;
        }
      }
      if (assets == null) {
        return null;
      }
      for (int i = 0; i < assets.Length; i++) {
        if (assets[i].Type == "text") {
          return assets[i];
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the second text asset in the game-over list. For example, with [text A, image, text
    /// B], A raises count to 1 and B is returned. With only [text A], the loop ends and the
    /// fallback returns A.
    /// </summary>
    public Asset GetTimeoutTextAsset(string lang){
      int count = 0;
      Asset[] assets = null;
      if (GameOver.Count < 1) {
        return null;
      }
      if (GameOver.ContainsKey (lang)) {
        assets = GameOver [lang];
      } else {
        foreach (KeyValuePair<string,Asset[]> pair in GameOver) {
          assets = pair.Value;
          break;
        }
      }
      if (assets == null) {
        return null;
      }
      for (int i = 0; i < assets.Length; i++) {
        if (assets[i].Type == "text") {
          if (count == 1) {
            return assets [i];
          } else {
            count++;
          }
        }
      }
      // Falls back to the first text asset, which is also null when the list has no text at all.
      return GetGameOverTextAsset(lang);
    }
    public Asset GetVictoryTextureAsset(string lang){
      Asset[] assets = null;
      if (Victory.Count < 1) {
        return null;
      }
      if (Victory.ContainsKey (lang)) {
        assets = Victory [lang];
      } else {
        foreach (KeyValuePair<string,Asset[]> pair in Victory) {
          assets = pair.Value;
          break;
        }
      }
      if (assets == null) {
        return null;
      }
      for (int i = 0; i < assets.Length; i++) {
        if (assets[i].Type == "image") {
          return assets [i];
        }
      }
      return null;
    }
    public Asset GetVictoryTextAsset(string lang){
      Asset[] assets = null;
      if (Victory.Count < 1) {
        return null;
      }
      if (Victory.ContainsKey (lang)) {
        assets = Victory [lang];
      } else {
        foreach (KeyValuePair<string,Asset[]> pair in Victory) {
          assets = pair.Value;
          break;
        }
      }
      if (assets == null) {
        return null;
      }
      for (int i = 0; i < assets.Length; i++) {
        if (assets[i].Type == "text") {
          return assets [i];
        }
      }
      return null;
    }
    /// <summary>
    /// Same lookup as EpisodeInfo.GetCoverAsset: requested language first, then the first
    /// enumerated entry, and null only when Cover is empty.
    /// </summary>
    public Asset GetCoverAsset(string lang){
      Asset cover = null;
      if (Cover.Count < 1) {
        return null;
      }
      if (Cover.ContainsKey (lang)) {
        cover = Cover [lang];
      } else {
        foreach (KeyValuePair<string,Asset> pair in Cover) {
          cover = pair.Value;
          break;
        }
      }
      return cover;
    }
    /// <summary>
    /// Parses the full episode. A coming-soon episode stops early with empty Questions, GameOver
    /// and Victory but still gets its covers and release date, so callers can treat both kinds
    /// uniformly.
    /// </summary>
    public static Episode FromJSON(JSONNode root){
      Episode ret = new Episode ();

      ret.Id = root ["id"].Value;

      ret.Name = new Dictionary<string, string> ();
      string[] keys = root ["name"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.Name.Add (keys [i], root ["name"] [keys [i]].Value);
      }

      ret.Description = new Dictionary<string, string> ();
      keys = root ["description"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.Description.Add (keys [i], root ["description"] [keys [i]].Value);
      }
      ret.ShortDescription = new Dictionary<string, string> ();
      keys = root ["short_description"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.ShortDescription.Add (keys [i], root ["short_description"] [keys [i]].Value);
      }

      ret.ComingSoon = root ["coming_soon"].AsBool;
      if (ret.ComingSoon) {
        ret.Questions = new Question[0];

        ret.GameOver = new Dictionary<string, Asset[]>();

        ret.Victory = new Dictionary<string, Asset[]>();

        ret.Cover = new Dictionary<string,Asset> ();
        keys = root ["cover"].GetKeys ();
        for (int i = 0; i < keys.Length; i++) {
          ret.Cover.Add (keys [i], Asset.FromJSON (root ["cover"] [keys [i]]));
        }

        JSONNode date = root["fixed_release_date"];
        if(date != null){
          string release = date.Value;
          Debug.Log("RELEASE DATE");
          Debug.Log(release);
          string[] datevalues = release.Split(new char[]{'-'});
          if(datevalues.Length == 3){
            int year = 0; int month = 0; int day = 0;
            int.TryParse(datevalues[0], out year);
            int.TryParse(datevalues[1], out month);
            int.TryParse(datevalues[2], out day);
            ret.StaticReleaseDate = new DateTime(year, month, day);
          }
        }
        return ret;
      }
      // Questions keep their JSON array order.
      ret.Questions = new Question[root ["questions"].Count];
      for (int i = 0; i < root ["questions"].Count; i++) {
        ret.Questions [i] = Question.FromJSON (root ["questions"] [i]);
      }

      ret.GameOver = new Dictionary<string, Asset[]>();
      // Each language's assets are added in JSON order. The order must be kept because
      // GetTimeoutTextAsset depends on which text comes second.
      keys = root ["game_over"].GetKeys ();
      for(int i=0; i<keys.Length; i++){
        List<Asset> assets = new List<Asset> ();
        int count = root["game_over"][keys[i]].Count;
        for (int j = 0; j < count; j++) {
          JSONNode n = root ["game_over"] [keys [i]] [j];
          assets.Add (Asset.FromJSON (n));
        }
        ret.GameOver.Add (keys [i], assets.ToArray ());
      }

      ret.Victory = new Dictionary<string, Asset[]>();
      keys = root ["victory"].GetKeys ();
      for(int i=0; i<keys.Length; i++){
        List<Asset> assets = new List<Asset> ();
        int count = root["victory"][keys[i]].Count;
        for (int j = 0; j < count; j++) {
          JSONNode n = root ["victory"] [keys [i]] [j];
          assets.Add (Asset.FromJSON (n));
        }
        ret.Victory.Add (keys [i], assets.ToArray ());
      }

      ret.Cover = new Dictionary<string,Asset> ();
      keys = root ["cover"].GetKeys ();
      for (int i = 0; i < keys.Length; i++) {
        ret.Cover.Add (keys [i], Asset.FromJSON (root ["cover"] [keys [i]]));
      }

      return ret;
    }
  }

  [System.Serializable]
  public class Question{
    public Dictionary<string,Asset[]> Assets;
    public Dictionary<string,Answer[]> Answers;

    /// <summary>
    /// Both assets and answers are keyed by language code, and each holds an array kept in JSON
    /// order.
    /// </summary>
    public static Question FromJSON(JSONNode root){
      Question ret = new Question();

      string[] keys = root["assets"].GetKeys();
      ret.Assets = new Dictionary<string, Asset[]>();
      for(int ki=0; ki<keys.Length; ki++){
        JSONNode assets = root["assets"][keys[ki]];
        int count = assets.Count;
        List<Asset> assetlist = new List<Asset>();
        for (int i = 0; i < count; i++) {
          assetlist.Add(Asset.FromJSON(assets[i]));
        }
        ret.Assets.Add(keys[ki], assetlist.ToArray());
      }

      keys = root["answers"].GetKeys();
      ret.Answers = new Dictionary<string, Answer[]>();
      for(int ki=0; ki<keys.Length; ki++){
        JSONNode answers = root["answers"][keys[ki]];
        int count = answers.Count;
        List<Answer> answerlist = new List<Answer>();
        for (int i = 0; i < count; i++) {
          Answer ans = Answer.FromJSON(answers[i]);
          answerlist.Add(ans);
        }
        ret.Answers.Add(keys[ki], answerlist.ToArray());
      }
      return ret;
    }

  }

  [System.Serializable]
  public class Answer{
    public Asset Asset;
    public int Points;
    public string ReactionText;
    public Asset ReactionAsset;

    /// <summary>
    /// ReactionText is stored alongside ReactionAsset. Points is read with AsInt.
    /// </summary>
    public static Answer FromJSON(JSONNode root){
      return new Answer{
        Asset = Asset.FromJSON(root["asset"]),
        Points = root["points"].AsInt,
        ReactionText = root["reaction_text"].Value,
        ReactionAsset = Asset.FromJSON(root["reaction_asset"])
      };
    }

  }

  [System.Serializable]
  public class Asset{
    public string Type;
    public string Value;

    /// <summary>
    /// Size is not read in FromJSON and keeps its default.
    /// </summary>
    public Vector2 Size;
    public POffset Offset;
    public float TextboxHeightScale;
    public bool IsKey;

    /// <summary>
    /// A null node gives a null Asset, so callers holding an Answer or a list entry may get null.
    /// </summary>
    public static Asset FromJSON(JSONNode root){
      if (root == null) {
        return null;
      }
      return new Asset {
        Type = root["type"].Value,
        Value = root["value"].Value,
        Offset = POffset.FromJSON(root["offset"]),
        TextboxHeightScale = root["textbox_height_scale"].AsFloat,
        IsKey = root["is_key"].AsBool
      };
    }
  }

  [System.Serializable]
  public class ProjectManifest{
    public string ProjectId;
    /// <summary>
    /// LatestVersion and Versions are stored as plain strings and are not compared or validated
    /// here.
    /// </summary>
    public string LatestVersion;
    public string[] Versions;

    public static ProjectManifest FromJSON(JSONNode root){
      ProjectManifest ret = new ProjectManifest ();
      ret.ProjectId = root ["project_id"].Value;
      ret.LatestVersion = root ["latest_version"].Value;
      int count = root ["versions"].Count;
      ret.Versions = new string[count];
      for (int i = 0; i < count; i++) {
        ret.Versions [i] = root ["versions"] [i].Value;
      }
      return ret;
    }
  }

  [System.Serializable]
  public struct POffset {
    public float Left;
    public float Right;
    public float Y;
    public static POffset FromJSON(JSONNode root){
      return new POffset {
        Left = root["left"].AsFloat,
        Right = root["right"].AsFloat,
        Y = root["y"].AsFloat
      };
    }
  }


  /// <summary>
  /// Maps a downloaded file to the URL it came from. The table name and columns come from the
  /// SQLite4Unity3d attributes, and each hash and each URL may appear only once.
  /// </summary>
  [System.Serializable]
  [Table("asset_refs")]
  public class AssetRef {

    /// <summary>
    /// Maps a URL to its MD5 hex name, which is also the file name on disk. It stays null until the
    /// first IsDownloadedByURL call builds all three statics.
    /// </summary>
    private static Dictionary<string,string> md5cache;
    /// <summary>
    /// Stores only confirmed hits as true. A false entry means the file was not found last time and
    /// will be checked again.
    /// </summary>
    private static Dictionary<string,bool> downloadedcache;
    private static string persistentDataPath;

    [PrimaryKey, AutoIncrement]
    [Column("id")]
    public int id { get; set; }

    [Unique]
    [Column("web_path_md5")]
    public string WebPathMD5 { get; set;}

    [Unique]
    [Column("web_path")]
    public string WebPath { get; set;}

    /// <summary>
    /// Calls IsDownloadedByURL first, which also makes sure the caches and data path are set before
    /// md5cache is read. Removing both entries makes the next lookup hash the URL again and check
    /// the disk.
    /// </summary>
    public static void DeleteByUrl(string url){
      if (IsDownloadedByURL (url)) {
        string path = md5cache [url];
        File.Delete (Path.Combine (persistentDataPath, path));
        md5cache.Remove (url);
        downloadedcache.Remove (url);
      }
    }

    /// <summary>
    /// Lookups move from the in-memory true flag to a File.Exists check. A missing file is checked
    /// again on every call, so a file saved later is picked up without clearing anything. A found
    /// file is cached and not checked again until DeleteByUrl removes the entry.
    /// </summary>
    public static bool IsDownloadedByURL(string url){
      if (md5cache == null) {
        md5cache = new Dictionary<string, string>();
        downloadedcache = new Dictionary<string, bool>();
        persistentDataPath = Application.persistentDataPath;
      }
      if (!md5cache.ContainsKey (url)) {
        // The file name is the lowercase hex MD5 of the URL, the same value stored in WebPathMD5.
        string md5 = MD5.Sum (url);
        md5cache.Add (url, md5);
        downloadedcache.Add (url, false);
      }
      if (downloadedcache.ContainsKey (url) && downloadedcache [url]) {
        return true;
      }
      string path = md5cache [url];
      if (File.Exists (Path.Combine (persistentDataPath, path))) {
        if (downloadedcache.ContainsKey (url)) {
          downloadedcache [url] = true;
        } else {
          downloadedcache.Add (url,true);
        }
        return true;
      }
      return false;
    }
    /// <summary>
    /// Checks the disk every time with no cache, using the same hash-named file as the static
    /// lookup.
    /// </summary>
    public bool IsDownloaded{
      get{
        return File.Exists (Path.Combine (Application.persistentDataPath, WebPathMD5));
      }
    }

    public string HDPath{
      get{
        return Path.Combine (Application.persistentDataPath, WebPathMD5);
      }
    }

    /// <summary>
    /// The old file is deleted before the new bytes are written. WriteAllBytes would also overwrite
    /// it on its own.
    /// </summary>
    public void Save(byte[] data){
      File.Delete (HDPath);
      File.WriteAllBytes (HDPath, data);
    }

    /// <summary>
    /// Writes the same keys that FromJSON reads, so a ref survives a round trip.
    /// </summary>
    public JSONNode ToJSON(){
      JSONClass ret = new JSONClass ();
      ret.Add ("web_path_md5", new JSONData (WebPathMD5));
      ret.Add ("web_path", new JSONData (WebPath));
      return ret;
    }
    public static AssetRef FromJSON(JSONNode root){
      return new AssetRef {
        WebPathMD5 = root["web_path_md5"].Value,
        WebPath = root["web_path"].Value
      };
    }
  }

  /// <summary>
  /// Holds AssetRefs keyed by WebPathMD5.
  /// </summary>
  public class AssetRefContainer{
    protected Dictionary<string, AssetRef> refs;

    public AssetRefContainer(){
      refs = new Dictionary<string, AssetRef> ();
    }

    public Dictionary<string, AssetRef> Refs{
      get{
        return refs;
      }
    }

    /// <summary>
    /// Refs with an empty hash are skipped. A repeated hash makes Dictionary.Add throw, which ends
    /// the whole load.
    /// </summary>
    public static AssetRefContainer FromJSON(JSONNode root){
      AssetRefContainer ret = new AssetRefContainer ();
      ret.refs = new Dictionary<string, AssetRef> ();
      for (int i = 0; i < root ["refs"].Count; i++) {
        AssetRef r = AssetRef.FromJSON (root ["refs"] [i]);
        if (!string.IsNullOrEmpty (r.WebPathMD5)) {
          ret.refs.Add (r.WebPathMD5, r);
        }
      }
      return ret;
    }
  }

  /// <summary>
  /// Returns the 128-bit MD5 of the UTF-8 bytes as 32 lowercase hex characters.
  /// </summary>
  public static class MD5
  {
    public static string Sum(string input)
    {
      System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
      byte[] bytes = ue.GetBytes(input);

      MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
      byte[] hashBytes = md5.ComputeHash(bytes);

      string hashString = string.Empty;

      for (int i = 0; i < hashBytes.Length; i++)
      {
        // Convert.ToString with base 16 drops the leading zero, so a byte of 10 becomes "a" and
        // the padding turns it into "0a". Every byte therefore takes exactly two characters.
        hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
      }

      // With 16 bytes of two characters each the string is already 32 long, so this padding
      // changes nothing.
      return hashString.PadLeft(32, '0');
    }
  }


}
