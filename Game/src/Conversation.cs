/// <summary>
/// One of a mission's conversations. The files know a conversation only by its name, the key it has
/// in ConversationsManager.
/// </summary>
public class Conversation {
}
