// Stand-in for the SQLite4Unity3d wrapper: its names over sqlite-net-pcl, which does the work. Its
// attributes are sqlite-net's own (the game's project file names them), since sqlite-net matches them exactly.
namespace SQLite4Unity3d
{
    [System.Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1, ReadWrite = 2, Create = 4,
        NoMutex = 0x8000, FullMutex = 0x10000, SharedCache = 0x20000, PrivateCache = 0x40000,
    }

    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false)
            : base(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks) { }
    }
}
