/*
 * Opens a SQLite connection to a database file in the persistent data folder. It first copies the
 * bundled database out of the application package when that file is missing or readOnly is set,
 * and exposes the open connection through Conn.
 */
using UnityEngine;
using System.IO;

public class DataService
{
    private SQLite4Unity3d.SQLiteConnection _connection;

    public DataService(string DatabaseName)
    {
        init(DatabaseName, false);
    }
    public DataService(string DatabaseName, bool readOnly)
    {
        init(DatabaseName, readOnly);
    }

    private void init(string DatabaseName, bool readOnly)
    {
        var dbPath = string.Format("{0}/{1}", Application.persistentDataPath, DatabaseName);

        // check if file exists in Application.persistentDataPath
        if (!File.Exists(dbPath) || readOnly )
        {
            Debug.Log("Database not in Persistent path");
            // if it doesn't ->
            // open StreamingAssets directory and load the db ->

            WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DatabaseName);
            while (!loadDB.isDone) { }
            // then save to Application.persistentDataPath
            File.WriteAllBytes(dbPath, loadDB.bytes);
            loadDB.Dispose();
            Debug.Log("Database written");
        }
        _connection = new SQLite4Unity3d.SQLiteConnection(dbPath, SQLite4Unity3d.SQLiteOpenFlags.ReadWrite | SQLite4Unity3d.SQLiteOpenFlags.Create, false); // false storeDateTimeAsTicks
        Debug.Log("Final PATH: " + dbPath);
    }

    public SQLite4Unity3d.SQLiteConnection Conn
    {
        get
        {
            return _connection;
        }
    }

}
