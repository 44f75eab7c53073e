/*
 * Declares the callback delegates and enums for server selection. The delegates cover configuring
 * stores, connecting, version checks, reading features and stores from a discovery response,
 * reporting discovered servers, and server or port changes. The enums name item properties, old
 * list kinds, captions, picker subjects and connect tasks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.Xml.Serialization;
using qualelia.Utilities.Interfaces.Discovery;
using DevExpress.XtraGrid;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace qualelia.Utilities.Forms.ServerSelection;

public delegate void ConfigureStoresHandler(string server, int port, string storeToSelect);
/// <summary>
/// The ConnectTask argument tells the handler whether to connect, disconnect or only test the
/// connection.
/// </summary>
public delegate void ConnectHandler(ConnectTask task, string server, string ipAddress, int port, string userName, string password, string store);
public delegate bool UpdateHandler(int minClientVersion);
public delegate List<Feature> FeatureHandler(IQualeliaDiscoveryResponse response);
public delegate List<string> StoreHandler(IQualeliaDiscoveryResponse response);
public delegate void ServerItemsDiscoveredHandler(List<ServerItemDiscovery> serverItems);
public delegate void ServerOrPortChangedHandler(string server, int port);

/// <summary>
/// Property has no access modifier, so it is internal to the assembly.
/// </summary>
enum Property
{
	Server,
	Port,
	Invalid,
	LastTime,
	Alias,
	Location,
	Description,
	IsFavorite
}

internal enum OldServerListType
{
	History,
	Favorite
}

public enum ConnectCaption
{
	Connect,
	OK
}

public enum PickerSubject
{
	Server,
	ServerWithStore
};

public enum ConnectTask
{
	Connect,
	Disconnect,
	TestConnection
}
