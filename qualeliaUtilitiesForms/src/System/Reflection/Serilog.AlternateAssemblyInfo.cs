using System;
using System.Reflection;

namespace System.Reflection
{
	[AttributeUsage(AttributeTargets.Assembly)]
	internal sealed class AssemblyCommitDateAttribute : Attribute
	{
		public string CommitDate { get; }

		public AssemblyCommitDateAttribute(string commitDate)
		{
			CommitDate = commitDate;
		}
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	internal sealed class AssemblyCommitHashAttribute : Attribute
	{
		public string CommitHash { get; }

		public AssemblyCommitHashAttribute(string commitHash)
		{
			CommitHash = commitHash;
		}
	}
}
