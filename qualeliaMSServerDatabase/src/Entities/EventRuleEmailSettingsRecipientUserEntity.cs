/*
 * Row in an EventRuleEmailSettingsEntity's RecipientUsers, naming one recipient user by id.
 */
namespace qualelia.MS.Server.Database.Entities;

public class EventRuleEmailSettingsRecipientUserEntity
{
    public int EventRuleEmailSettingsId { get; set; }
    
    public int UserId { get; set; }
}
