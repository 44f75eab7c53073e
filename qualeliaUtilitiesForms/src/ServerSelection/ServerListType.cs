namespace qualelia.Utilities.Forms.ServerSelection;

/// <summary>
/// Server list type.
/// </summary>
public enum ServerListType
{
    /// <summary>
    /// Server history list.
    /// </summary>
    History,
    /// <summary>
    /// Server favorites list.
    /// </summary>
    Favorite
}
