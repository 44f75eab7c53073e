/*
 * Three number notation choices with fixed values zero through two.
 */
using System;
using System.Security.Permissions;
using qualelia.Utilities.Interfaces;
using qualelia.Utilities;

namespace qualelia.Utilities.Forms
{
	public enum NotationType
	{
		Decimal = 0,
		Scientific = 1,
		Best = 2,
	}
}
