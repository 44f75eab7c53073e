#pragma warning disable
[assembly: System.Reflection.AssemblyCommitHashAttribute("d2f4b0f655e2aa3b9c8d0ecb8bc25275dee1eb63")]
[assembly: System.Reflection.AssemblyCommitDateAttribute("2018-04-24T15:49:59Z")]

[assembly: System.Reflection.AssemblyVersionAttribute("2.1.0.0")]

#pragma warning restore
