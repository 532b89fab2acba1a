// Stand-in for the ACT! SDK (Act.Framework): the stand-in's own version, which PELTERIA reports as the
// ACT! version it reads the data with (SyncConfig.GetActVersion).
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyTitle("ACT! SDK stand-in")]
