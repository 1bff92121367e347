/*
 * Lets stored serialized data load after assemblies are rebuilt, by dropping the Version part of
 * assembly and type names before they are resolved. While an instance is alive it hooks the app
 * domain's AssemblyResolve event, and disposing it through IDisposable removes that handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime;
using System.Reflection;



namespace PriraTor.Plugin.Common
{
    public class DBSerializationBinder : SerializationBinder, IDisposable
    {
        public DBSerializationBinder()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Shared by all instances; it limits nested resolve calls to ten, because Assembly.Load
        /// inside the handler can raise the event again.
        /// </summary>
        static int _Level = 0;

        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                _Level++;
                if (_Level > 10)
                    return null;

                string aname = RemoveVersionInfo(args.Name);
                if (string.Equals(aname, args.Name, StringComparison.OrdinalIgnoreCase))
                    return null;

                try
                {
                    return Assembly.Load(aname);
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
            // Type names are stripped as well, since generic type names carry assembly-qualified
            // type arguments.
            string type = RemoveVersionInfo(typeName);
            string assembly = assemblyName;

            // Framework assemblies keep their full identity.
            if (!assemblyName.StartsWith("System") && !assemblyName.StartsWith("mscorlib"))
                assembly = RemoveVersionInfo(assemblyName);

            // Type.GetType returns null when nothing matches.
            return Type.GetType(string.Format("{0}, {1}", type, assembly));
        }

        /// <summary>
        /// Drops comma-separated parts starting with "Version=" and joins the rest with commas,
        /// keeping their leading spaces: "Lib, Version=n, Culture=neutral" becomes "Lib,
        /// Culture=neutral".
        /// </summary>
        static string RemoveVersionInfo(string name)
        {
            string n = Concat(InjectSeparator(GetFramgentsWithoutVersion(name), ","));
            return n;
        }

        static IEnumerable<string> InjectSeparator(IEnumerable<string> source, string separator)
        {
            bool first = true;

            foreach (string s in source)
            {
                if (first)
                    first = false;
                else
                    yield return separator;

                yield return s;
            }
        }

        static string Concat(IEnumerable<string> items)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string s in items)
            {
                sb.Append(s);
            }

            return sb.ToString();
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        #endregion

        static IEnumerable<string> GetFramgentsWithoutVersion(string name)
        {
            string[] split = name.Split(',');

            foreach (string s in split)
            {
                if (s.Trim().StartsWith("Version="))
                    continue;

                yield return s;
            }


        }
    }
}
