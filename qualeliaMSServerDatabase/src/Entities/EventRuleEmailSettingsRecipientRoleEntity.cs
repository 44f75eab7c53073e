/*
 * Row in an EventRuleEmailSettingsEntity's RecipientRoles, naming one recipient role by id.
 */
namespace qualelia.MS.Server.Database.Entities;

public class EventRuleEmailSettingsRecipientRoleEntity
{
    public int EventRuleEmailSettingsId { get; set; }
    
    public int RoleId { get; set; }
}
