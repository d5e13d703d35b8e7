/*
 * Opens the app's SQLite file in the app data folder and hands one connection to both managers,
 * whose constructors create their tables, so they must be built after the connection.
 */
using SQLite;

namespace DradeBex.Models;

internal class Database
{
    public const string DB_NAME = "AIChatBuddy.db";

    /// <summary>
    /// Create makes the file on first run; FullMutex serializes access across threads.
    /// </summary>
    public const SQLite.SQLiteOpenFlags Flags =
        SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex | SQLite.SQLiteOpenFlags.SharedCache;

    public SQLiteConnection DbConnection { get; set; }

    public ConvoManager ConvoManager { get; set; }
    public ChatManager ChatManager { get; set; }

    public string DBPath => Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, DB_NAME);

    public Database()
    {
        InitDb();
    }

    void InitDb()
    {
        DbConnection = new SQLiteConnection(DBPath, Flags, storeDateTimeAsTicks: true);

        this.ConvoManager = new ConvoManager(DbConnection);
        this.ChatManager = new ChatManager(DbConnection);
    }
}
