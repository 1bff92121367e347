/*
 * Writes an indented XML file holding a single empty root element, and reports failures in message
 * boxes instead of throwing.
 */
using System;
using System.Globalization;
using System.Xml;
using DevExpress.XtraEditors;

public sealed class XmlExporter
{
	private XmlTextWriter writer;

	private CultureInfo culture = new CultureInfo("en-US");

	public XmlExporter()
	{
	}

	public void SaveDocument(string fileName)
	{
		Exception ex;
		try
		{
			writer = new XmlTextWriter(fileName, null);
			if (writer != null)
			{
				try
				{
					try
					{
						writer.Formatting = Formatting.Indented;
						writer.WriteStartDocument();
						writer.WriteStartElement("MelbeLio");
						writer.WriteEndElement();
						writer.WriteEndDocument();
					}
					catch (Exception ex2)
					{
						ex = ex2;
						XtraMessageBox.Show(StringResources.GetXoExportError() + ": " + ex.ToString(), StringResources.GetXoExportError());
					}
				}
				finally
				{
					// Flush and Close run even after a write error, releasing the file; errors
					// from them or from opening the file reach the outer handler.
					writer.Flush();
					writer.Close();
				}
			}
		}
		catch (Exception ex3)
		{
			ex = ex3;
			XtraMessageBox.Show(StringResources.GetXoUnableOpenFile() + ex.ToString(), StringResources.GetXoExportError());
		}
	}
}
