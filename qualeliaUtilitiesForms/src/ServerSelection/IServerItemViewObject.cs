/*
 * Lets view objects expose their underlying ServerItemBase through Item.
 */
using qualelia.Utilities.Interfaces.Discovery;

namespace qualelia.Utilities.Forms.ServerSelection; 

internal interface IServerItemViewObject
{
	ServerItemBase Item { get; }
}
