/*
 * Turns serialized type and assembly names into loadable types by removing "Version=" parts and by
 * moving a few nested types to the namespaces and assemblies where they now live. BindToType
 * converts both names, applies the redirects, then asks Type.GetType for the assembly-qualified
 * result. This returns null if the type cannot be found. The AssemblyResolve handler loads
 * assemblies by their version-stripped name, and a per-thread depth counter stops it from nesting
 * without end. Dispose removes that handler from the current AppDomain.
 */
namespace PriraTor.Framework.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Text;

	public class DBSerializationBinder : SerializationBinder, IDisposable
	{
		/// <summary>
		/// Depth of nested resolve calls on the current thread; ThreadStatic gives each thread its
		/// own count.
		/// </summary>
		[ThreadStatic]
		private static int _counter;

		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				// Past 10 nested resolves the handler gives up and returns null; the finally block
				// still decrements, so the count stays balanced.
				if (++_counter > 10)
				{
					return null; // Error loading, abandon
				}

				return Assembly.Load(GetRelativeAssemblyName(args.Name));
			}
			finally
			{
				_counter--;
			}
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			// Type names get the same stripping, so Version parts inside assembly-qualified
			// generic arguments are removed too.
			string translatedTypeName = GetRelativeAssemblyName(typeName);

			string translatedAssemblyName = assemblyName;

			// Assembly names starting with "System" or "mscorlib" keep their Version part.
			if (!assemblyName.StartsWith(nameof(System)))
			{
				if (!assemblyName.StartsWith("mscorlib"))
				{
					translatedAssemblyName = GetRelativeAssemblyName(assemblyName);
				}
			}

			if (translatedTypeName.Contains("PriraTor.ObjectModel.Instrument+InstrumentType"))
			{
				translatedTypeName = translatedTypeName.Replace("PriraTor.ObjectModel.Instrument+InstrumentType", "PriraTor.Common.InstrumentType");
				translatedTypeName = translatedTypeName.Replace("PriraTor.Framework", "PriraTor.Common");
				translatedAssemblyName = translatedAssemblyName.Replace("PriraTor.Framework", "PriraTor.Common");
			}

			if (translatedTypeName.Contains("PriraTor.ObjectModel.Position+PositionDirection"))
			{
				translatedTypeName = translatedTypeName.Replace("PriraTor.ObjectModel.Position+PositionDirection", "PriraTor.Common.PositionDirection");
				translatedTypeName = translatedTypeName.Replace("PriraTor.Framework", "PriraTor.Common");
				translatedAssemblyName = translatedAssemblyName.Replace("PriraTor.Framework", "PriraTor.Common");
			}

			if (translatedTypeName.Contains("PriraTor.ObjectModel.Position+ProfitOrLoss"))
			{
				translatedTypeName = translatedTypeName.Replace("PriraTor.ObjectModel.Position+ProfitOrLoss", "PriraTor.Database.Extensibility.Enums.ProfitOrLoss");
				translatedTypeName = translatedTypeName.Replace("PriraTor.Framework", "PriraTor.Database.Extensibility");
				translatedAssemblyName = translatedAssemblyName.Replace("PriraTor.Framework", "PriraTor.Database.Extensibility");
			}

			if (translatedTypeName.Contains("PriraTor.Configuration.AppSettings.ISettingsEntry"))
			{
				translatedTypeName = translatedTypeName.Replace("PriraTor.Configuration.AppSettings.ISettingsEntry", "PriraTor.Common.Settings.ISettingsEntry");
				translatedTypeName = translatedTypeName.Replace("PriraTor.Framework", "PriraTor.Common");
				translatedAssemblyName = translatedAssemblyName.Replace("PriraTor.Framework", "PriraTor.Common");
			}

			return Type.GetType(
				$"{translatedTypeName}, {translatedAssemblyName}");
		}

		private static string GetRelativeAssemblyName(string fullAssemblyName)
		{
			// Names starting with "MelbeLio II.resources" are returned untouched.
			if (fullAssemblyName.StartsWith("MelbeLio II.resources"))
			{
				return fullAssemblyName;
			}

			return Concat(InjectSeparator(EnumerateParts(fullAssemblyName), ","));
		}

		private static IEnumerable<string> EnumerateParts(string value)
		{
			foreach (string s in value.Split(','))
			{
				string part = s.Trim();

				// The trimmed text is only used for this test.
				if (part.StartsWith("Version="))
				{
					continue;
				}

				yield return s;
			}
		}

		public static IEnumerable<string> InjectSeparator(IEnumerable<string> source, string separator)
		{
			// A separator goes between items but never before the first; an empty source yields
			// nothing.
			bool first = true;

			foreach (var item in source)
			{
				if (first)
				{
					first = false;
				}
				else
				{
					yield return separator;
				}

				yield return item;
			}
		}

		void IDisposable.Dispose()
		{
			AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
		}

		public static string Concat(IEnumerable<string> items)
		{
			string separator = null;
			var result = new StringBuilder();

			foreach (string item in items)
			{
				separator = item;
				result.Append(separator);
			}

			return result.ToString();
		}
	}
}
