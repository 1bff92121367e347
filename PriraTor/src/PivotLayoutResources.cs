/*
 * Copies a fixed set of embedded XML pivot layouts into memory once, at construction, and hands
 * them out by layout value. GetLayouts lists the values mapped to resource names, and ExportLayout
 * returns the stored stream rewound to its start. A given layout always yields the same stream
 * object, so callers share its position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

internal sealed class PivotLayoutResources : IPivotLayoutExporter
{
    /// <summary>
    /// Each value's file name is appended to the resource prefix in Load, so a new layout needs an
    /// entry here and a matching embedded resource.
    /// </summary>
    private readonly Dictionary<PriraTor.ServicesAndTools.PivotLayout, string> Config = new Dictionary<PriraTor.ServicesAndTools.PivotLayout, string>
    {
        {
            PriraTor.ServicesAndTools.PivotLayout.Default,
            "Default.xml"
        },
        {
            PriraTor.ServicesAndTools.PivotLayout.InstrumentPerformance,
            "InstrumentPerformance.xml"
        },
        {
            PriraTor.ServicesAndTools.PivotLayout.SpreadType,
            "SpreadType.xml"
        }
    };

    private readonly Dictionary<PriraTor.ServicesAndTools.PivotLayout, MemoryStream> ConfigStorage = new Dictionary<PriraTor.ServicesAndTools.PivotLayout, MemoryStream>();

    public PivotLayoutResources()
    {
        this.Load();
    }

    public PriraTor.ServicesAndTools.PivotLayout[] GetLayouts()
    {
        return this.Config.Keys.ToArray<PriraTor.ServicesAndTools.PivotLayout>();
    }

    public MemoryStream ExportLayout(PriraTor.ServicesAndTools.PivotLayout layout)
    {
        // A layout that has no entry in Config throws KeyNotFoundException here.
        MemoryStream memoryStream = this.ConfigStorage[layout];
        // Rewinding undoes the position left by the last reader, or by CopyTo in Load, so the
        // caller reads the whole layout instead of nothing.
        memoryStream.Seek(0L, SeekOrigin.Begin);
        return memoryStream;
    }

    private void Load()
    {
        foreach (KeyValuePair<PriraTor.ServicesAndTools.PivotLayout, string> current in this.Config)
        {
            // This builds names such as "PriraTor.Resources.PivotLayouts.Default.xml". A missing
            // resource returns null, and CopyTo then throws, failing the constructor.
            using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("PriraTor.Resources.PivotLayouts.{0}", current.Value)))
            {
                MemoryStream memoryStream = new MemoryStream();
                manifestResourceStream.CopyTo(memoryStream);
                this.ConfigStorage[current.Key] = memoryStream;
            }
        }
    }
}
