using System.Reflection;

[assembly: AssemblyVersion("18.2.4331.0")]
