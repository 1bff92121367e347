// Stand-in for DevExpress (DevExpress.Utils.Serializing): the layout-saving interface and attribute, and the property tree a saved layout is read into.
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.Utils.Serializing
{
	/// <summary>Marks a property that a saved layout keeps.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class XtraSerializablePropertyAttribute : Attribute
	{
		public XtraSerializablePropertyAttribute() { }
		public XtraSerializablePropertyAttribute(bool visible) { }
		public XtraSerializablePropertyAttribute(int order) { }
	}

	public interface ISupportXtraSerializer
	{
		void SaveLayoutToStream(Stream stream);
		void RestoreLayoutFromStream(Stream stream);
		void SaveLayoutToXml(string xmlFile);
		void RestoreLayoutFromXml(string xmlFile);
	}

	/// <summary>Writes and reads a layout; the stand-in uses XML.</summary>
	public abstract class XtraSerializer { }

	public class XmlXtraSerializer : XtraSerializer { }

	public class XtraItemEventArgs : EventArgs
	{
		public XtraItemEventArgs(Helpers.XtraPropertyInfo item) { Item = item; }
		public Helpers.XtraPropertyInfo Item { get; }
	}
}

namespace DevExpress.Utils.Serializing.Helpers
{
	public class XtraPropertyInfo
	{
		public XtraPropertyInfo(string name, object value) { Name = name; Value = value; }
		public string Name { get; }
		public object Value { get; set; }
		public XtraPropertyInfoCollection ChildProperties { get; } = new XtraPropertyInfoCollection();
	}

	public class XtraPropertyInfoCollection : List<XtraPropertyInfo>
	{
		public XtraPropertyInfo this[string name] => Find(p => p.Name == name);
	}
}
