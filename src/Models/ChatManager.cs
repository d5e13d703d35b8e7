/*
 * Keeps the Chat table on the connection it is given: the constructor creates the table if it is
 * missing, and the other methods read and write Chat rows by Id or Topic.
 */
using SQLite;

namespace DradeBex.Models;

public class ChatManager
{
    private SQLiteConnection _dbConnection;

    public SQLiteConnection DbConn
    {
        get { return _dbConnection; }
    }

    public ChatManager(SQLiteConnection dbConnection)
    {
        _dbConnection = dbConnection;

        _ = DbConn.CreateTable<Chat>();
    }

    public List<Chat> GetAll() => DbConn.Table<Chat>().ToList();

    #region Conversation

    public Chat GetChatById(int id)
    {

        return DbConn.Table<Chat>()
            .Where(i => i.Id == id)
            .FirstOrDefault();
    }
    /// <summary>
    /// With no chat of that topic FirstOrDefault gives null and reading Id throws, so callers must
    /// pass a topic that exists.
    /// </summary>
    public int GetIdByTopicName(string name)
    {
        return DbConn.Table<Chat>()
            .Where(i => i.Topic == name)
            .FirstOrDefault()
            .Id;
    }
    public int Insert(Chat chat)
    {
        if (chat != null)
        {

            return DbConn.Insert(chat);
        }
        return 0;
    }
    public bool Update(Chat chat)
    {
        return chat != null && DbConn.Update(chat) > 0;

    }

    public bool Delete(Chat chat)
    {
        return chat != null && DbConn.Delete(chat) > 0;

    }

    public bool Drop()
    {
        DbConn.DropTable<Chat>();
        return true;
    }

    #endregion

    public class Chat
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// A second chat with the same Topic is refused by the unique index, so Insert throws for
        /// it.
        /// </summary>
        [Unique]
        public string Topic { get; set; }
    }
}
