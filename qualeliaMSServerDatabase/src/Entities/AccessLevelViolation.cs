/*
 * Empty Exception subclass; it declares no constructors, so only a parameterless one exists.
 */
namespace qualelia.MS.Server.Database.Entities
{
    public class AccessLevelViolation : Exception
    {
    }
}
