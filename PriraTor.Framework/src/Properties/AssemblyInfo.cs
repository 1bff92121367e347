// The framework's assembly identity. DatabaseService upgrades a journal stored at an older version up to this one,
// so it is the version of the last upgrade step the code holds.
using System.Reflection;

[assembly: AssemblyTitle("PriraTor.Framework")]
[assembly: AssemblyVersion("18.2.4318.0")]
[assembly: AssemblyFileVersion("18.2.4318.0")]
