namespace qualelia.Utilities.Forms.ServerSelection;

/// <summary>
/// A server item. The value of Port being <b>-1</b> indicates an invalid port.
/// The value of LastUTCTime being <b>-1</b> indicates an invalid time.
/// </summary>
public class ServerItem
{
    public string ServerName;

    public int Port;

    public long LastUTCTime;

    public ServerItem(string serverName, string port, string lastTime)
    {
        ServerName = serverName;
        // TryParse sets Port to 0 on failure, so the explicit -1 is needed to tell invalid input
        // apart from a real port 0.
        if (!int.TryParse(port, out Port))
        {
            Port = -1;
        }
        if (!long.TryParse(lastTime, out LastUTCTime))
        {
            LastUTCTime = -1;
        }
    }

    /// <summary>
    /// Validity checks only the name; entries with port -1 or time -1 still count as valid.
    /// </summary>
    public bool IsValid() => !string.IsNullOrEmpty(ServerName);
}
