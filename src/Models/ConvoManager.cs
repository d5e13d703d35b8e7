/*
 * Keeps the Convo table on a shared connection: each Convo row is one message, tied to a chat only
 * through its ChatId value, and the methods read messages by chat or Id and insert, update or
 * delete them one row at a time.
 */
using SQLite;

namespace DradeBex.Models;

public class ConvoManager
{
    private SQLiteConnection _dbConnection;

    public SQLiteConnection DbConn
    {
        get { return _dbConnection; }
    }

    public ConvoManager(SQLiteConnection dbConnection)
    {
        _dbConnection = dbConnection;

        _ = DbConn.CreateTable<Convo>();
    }

    /// <summary>
    /// Speaker values are stored as their numbers 1 to 3, so these must not be renumbered once rows
    /// exist.
    /// </summary>
    public enum SpeakerEnum
    {
        Person = 1,
        Machine = 2,
        Start = 3,
    }

    #region Conversation

    public List<Convo> GetAllConversation() => DbConn.Table<Convo>().ToList();
    /// <summary>
    /// Returns an empty list when the chat has no messages.
    /// </summary>
    public List<Convo> GetConversationbyChatId(int chatId)
    {

        return DbConn.Table<Convo>()
            .Where(i => i.ChatId == chatId)
            .ToList();
    }

    public Convo GetConversationById(int id)
    {

        return DbConn.Table<Convo>()
            .Where(i => i.Id == id)
            .FirstOrDefault();
    }
    /// <summary>
    /// Returns the count of inserted rows, or 0 for null.
    /// </summary>
    public int InsertConversation(Convo convo)
    {
        if (convo != null)
        {

            return DbConn.Insert(convo);
        }
        return 0;
    }
    public bool UpdateConversation(Convo convo)
    {
        return convo != null && DbConn.Update(convo) > 0;
    }

    public bool DeleteConversation(Convo convo)
    {
        return convo != null && DbConn.Delete(convo) > 0;
    }

    public bool Drop()
    {
        DbConn.DropTable<Convo>();
        return true;
    }

    #endregion

    public class Convo
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int ChatId { get; set; }
        public string Text { get; set; }
        public SpeakerEnum Speaker { get; set; }
        public bool IsFirstPrompt { get; set; }
    }
}
