/*
 * Lets serialized data bind to types in whatever assembly versions are loaded now. BindToType
 * strips Version= fragments from the type name and from non-system assembly names before calling
 * Type.GetType. The constructor hooks an AssemblyResolve handler that retries failed loads without
 * the version. That handler stays active until Dispose is called through IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization;

namespace PriraTor.Plugin.Utils
{
    public class DBSerializationBinder : SerializationBinder, IDisposable
    {
        /// <summary>
        /// Shared nesting depth of the resolve handler: Assembly.Load inside it can raise
        /// AssemblyResolve again, and past 10 nested calls it returns null; finally keeps the count
        /// balanced.
        /// </summary>
        private static int _Level = 0;
        public DBSerializationBinder()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                _Level++;
                if (_Level > 10)
                {
                    return null;
                }
                string name = RemoveVersionInfo(args.Name);
                // If no Version fragment was removed, loading the same name would fail the same
                // way, so null is returned at once.
                if (string.Equals(name, args.Name, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                try
                {
                    return Assembly.Load(name);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            finally
            {
                _Level--;
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            string destTypeName = RemoveVersionInfo(typeName);
            string destAssemblyName = assemblyName;

            // Assembly names starting with System or mscorlib keep their version; only other
            // assemblies are looked up version-free.
            if (!assemblyName.StartsWith("System") && !assemblyName.StartsWith("mscorlib"))
            {
                destAssemblyName = RemoveVersionInfo(assemblyName);
            }
            // The importer's nested CFD type moved to the MT4 connector; it is looked up there under
            // its new name, also where it is the argument of a generic list.
            return Type.GetType(String.Format("{0}, {1}",
                destTypeName, destAssemblyName).Replace("PriraTor.MetaTrader4.MetaTrader4Importer+CFD, MetaTrader4", "MT4_Connector.CFD, MT4Connector"));
        }

        private static string RemoveVersionInfo(string name)
        {
            return Concat(InjectSeparator(GetFramgentsWithoutVersion(name), ","));
        }

        private static IEnumerable<string> GetFramgentsWithoutVersion(string name)
        {
            foreach (var fragment in name.Split(new[] { ',' }))
            {
                if (!fragment.Trim().StartsWith("Version="))
                {
                    yield return fragment;
                }
            }
        }

        private static IEnumerable<string> InjectSeparator(IEnumerable<string> source, string separator)
        {
            bool first = true;
            foreach (var s in source)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    yield return separator;
                }
                yield return s;
            }
        }

        private static string Concat(IEnumerable<string> items)
        {
            var stringBuilder = new StringBuilder();
            foreach (var item in items)
            {
                stringBuilder.Append(item);
            }
            return stringBuilder.ToString();
        }

        void IDisposable.Dispose()
        {
            // A new delegate for the same static method compares equal, so this removes the
            // handler added in the constructor.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
    }
}
