/*
 * Kinds of action an ActionHistoryEntity can record; explicit values keep each member's number
 * fixed even if members are reordered.
 */
namespace qualelia.MS.Server.Database.Entities
{
    /// <summary>
    /// possible types of action
    /// </summary>
    public enum ActionHistoryActionType
    {
        Default = 0,
        SoftwareUpdate = 1,
        MarxLicenseUpdate = 2,
        WibuLicenseUpdate = 3,
        WibuLicenseAutoUpdate = 4,
        RepositoryAction = 5,
    }
}
