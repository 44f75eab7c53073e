namespace qualelia.Utilities.Forms.Properties;

using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class Resources
{
	private static global::System.Resources.ResourceManager resourceMan;

	private static global::System.Globalization.CultureInfo resourceCulture;

	internal Resources()
	{
	}

	/// <summary>
	///   Returns the cached ResourceManager instance used by this class.
	/// </summary>
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
	internal static global::System.Resources.ResourceManager ResourceManager
	{
		get
		{
			if ((object.ReferenceEquals((object)resourceMan, (object)null)))
			{
				global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("qualelia.Utilities.Forms.Properties.Resources", typeof(Resources).Assembly);
				resourceMan = temp;
			}
			return resourceMan;
		}
	}

	/// <summary>
	///   Overrides the current thread's CurrentUICulture property for all
	///   resource lookups using this strongly typed resource class.
	/// </summary>
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
	internal static global::System.Globalization.CultureInfo Culture
	{
		get
		{
			return resourceCulture;
		}
		set
		{
			resourceCulture = value;
		}
	}

	internal static global::System.Drawing.Bitmap about_background
	{
		get
		{
			object obj = ResourceManager.GetObject("about_background", resourceCulture);
			return ((global::System.Drawing.Bitmap)(obj));
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Add server to favorites.
	/// </summary>
	internal static string AddServerToFavorites
	{
		get
		{
			return ResourceManager.GetString("AddServerToFavorites", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to (default).
	/// </summary>
	internal static string Default
	{
		get
		{
			return ResourceManager.GetString("Default", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Description.
	/// </summary>
	internal static string Description
	{
		get
		{
			return ResourceManager.GetString("Description", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Insert an IP address or a server name..
	/// </summary>
	internal static string ErrorNotValidHostName
	{
		get
		{
			return ResourceManager.GetString("ErrorNotValidHostName", resourceCulture);
		}
	}

	internal static string Favorite
	{
		get
		{
			return ResourceManager.GetString("Favorite", resourceCulture);
		}
	}

	internal static global::System.Drawing.Icon qualelia_logo_installer
	{
		get
		{
			object obj = ResourceManager.GetObject("qualelia_logo_installer", resourceCulture);
			return ((global::System.Drawing.Icon)(obj));
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Location.
	/// </summary>
	internal static string Location
	{
		get
		{
			return ResourceManager.GetString("Location", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to OK.
	/// </summary>
	internal static string OK
	{
		get
		{
			return ResourceManager.GetString("OK", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Recently used.
	/// </summary>
	internal static string Recent
	{
		get
		{
			return ResourceManager.GetString("Recent", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Remove all recent servers.
	/// </summary>
	internal static string RemoveAllRecentServers
	{
		get
		{
			return ResourceManager.GetString("RemoveAllRecentServers", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Remove from recently used.
	/// </summary>
	internal static string RemoveRecentServer
	{
		get
		{
			return ResourceManager.GetString("RemoveRecentServer", resourceCulture);
		}
	}

	/// <summary>
	///   Looks up a localized string similar to Remove server from favorites.
	/// </summary>
	internal static string RemoveServerToFavorites
	{
		get
		{
			return ResourceManager.GetString("RemoveServerToFavorites", resourceCulture);
		}
	}
}
