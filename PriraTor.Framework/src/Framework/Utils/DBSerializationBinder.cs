/*
 * Lets binary-deserialized data written by older builds load against the current assemblies. A
 * binder instance rewrites each requested type in BindToType. From its constructor until Dispose
 * it also hooks the AppDomain assembly resolver, so it must be disposed or the handler stays
 * attached for the whole process. Both paths pass names through StripVersion. StripVersion splits
 * a name on commas, drops the Version= parts and rejoins the rest through TokenizeString,
 * InjectSeparator and Concat, so data saved under any assembly version binds to whatever version
 * is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;
using System.Collections;

namespace PriraTor.Framework.Utils
{
    public class DBSerializationBinder : SerializationBinder, IDisposable
    {
        public DBSerializationBinder()
        {
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Counts nested resolve calls per thread, because Assembly.Load inside the handler can
        /// raise AssemblyResolve again on the same thread; past ten levels the handler returns null
        /// instead of recursing further.
        /// </summary>
        [ThreadStatic]
        private static int RecursionLocker;

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                RecursionLocker++;

                if (RecursionLocker > 10)
                    return null;

                return Assembly.Load(StripVersion(args.Name));
            }
            finally
            {
                RecursionLocker--;
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            string rawTypeName = StripVersion(typeName);
            string resultAssemblyName = assemblyName;

            // Framework assemblies keep their full name with version, so only application
            // assemblies are loosened.
            if (!assemblyName.StartsWith("System") && !assemblyName.StartsWith("mscorlib"))
                resultAssemblyName = StripVersion(assemblyName);

            // Maps the nested enum type to a standalone type in another assembly. Each block
            // renames the type, any PriraTor.Framework reference still inside the type name, and
            // the assembly name. Every block is tested in turn on the already rewritten name.
            if (rawTypeName.Contains("PriraTor.ObjectModel.Instrument+InstrumentType"))
            {
                rawTypeName = rawTypeName.Replace("PriraTor.ObjectModel.Instrument+InstrumentType", "PriraTor.Common.InstrumentType");
                rawTypeName = rawTypeName.Replace("PriraTor.Framework", "PriraTor.Common");
                resultAssemblyName = resultAssemblyName.Replace("PriraTor.Framework", "PriraTor.Common");
            }

            if(rawTypeName.Contains("PriraTor.ObjectModel.Position+PositionDirection"))
            {
                rawTypeName = rawTypeName.Replace("PriraTor.ObjectModel.Position+PositionDirection", "PriraTor.Common.PositionDirection");
                rawTypeName = rawTypeName.Replace("PriraTor.Framework", "PriraTor.Common");
                resultAssemblyName = resultAssemblyName.Replace("PriraTor.Framework", "PriraTor.Common");
            }

            if (rawTypeName.Contains("PriraTor.ObjectModel.Position+ProfitOrLoss"))
            {
                rawTypeName = rawTypeName.Replace("PriraTor.ObjectModel.Position+ProfitOrLoss", "PriraTor.Database.Extensibility.Enums.ProfitOrLoss");
                rawTypeName = rawTypeName.Replace("PriraTor.Framework", "PriraTor.Database.Extensibility");
                resultAssemblyName = resultAssemblyName.Replace("PriraTor.Framework", "PriraTor.Database.Extensibility"); 
            }

            //AppSettings from old versions
            if(rawTypeName.Contains("PriraTor.Configuration.AppSettings.ISettingsEntry"))
            {
                rawTypeName = rawTypeName.Replace("PriraTor.Configuration.AppSettings.ISettingsEntry", "PriraTor.Common.Settings.ISettingsEntry");
                rawTypeName = rawTypeName.Replace("PriraTor.Framework", "PriraTor.Common");
                resultAssemblyName = resultAssemblyName.Replace("PriraTor.Framework", "PriraTor.Common");
            }

            // Type.GetType returns null rather than throwing when the combined name cannot be
            // resolved.
            return Type.GetType(String.Format("{0}, {1}", rawTypeName, resultAssemblyName));
        }

        private static string StripVersion(string input)
        {
            if (input.StartsWith("MelbeLio II.resources"))
                return input;

            // Example: "A.B, PriraTor.Framework, Version=x, Culture=neutral" splits into four
            // pieces and the Version piece is dropped, giving "A.B, PriraTor.Framework,
            // Culture=neutral"; pieces are not trimmed, so the leading spaces after each comma
            // survive.
            return Concat(InjectSeparator(TokenizeString(input), ","));
        }

        static IEnumerable<string> TokenizeString(string e)
        {
            var splitArray = e.Split(new char[] { ',' });

            foreach (string s in splitArray)
            {
                if (!s.Trim().StartsWith("Version="))
                    yield return s;
            }
        }

        /// <summary>
        /// Lazily yields the separator between items, never before the first or after the last; an
        /// empty source yields nothing.
        /// </summary>
        public static IEnumerable<string> InjectSeparator(IEnumerable<string> source, string separator)
        {
            bool first = true;
            foreach (string item in source)
            {
                if (first)
                    first = false;
                else
                    yield return separator;

                yield return item;
            }
        }

        void IDisposable.Dispose()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        public static string Concat(IEnumerable<string> items)
        {
            StringBuilder sum = new StringBuilder();

            foreach (string item in items)
            {
                sum.Append(item);
            }

            return sum.ToString();
        }
    }
}
