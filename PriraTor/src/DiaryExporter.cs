/*
 * Writes a journal XML file holding only an indented declaration and an empty MelbeLio root
 * element, and reports any failure in a DevExpress message box instead of throwing.
 */
using System;
using System.Globalization;
using System.Xml;
using DevExpress.XtraEditors;

public sealed class DiaryExporter
{
	private XmlTextWriter writer;

	private CultureInfo culture = new CultureInfo("en-US");

	public DiaryExporter()
	{
	}

	public void ExportDiary(string fileName)
	{
		try
		{
			// A null encoding makes XmlTextWriter write UTF-8. The inner finally flushes and
			// closes the file even when writing fails.
			this.writer = new XmlTextWriter(fileName, null);
			try
			{
				this.writer.Formatting = Formatting.Indented;
				this.writer.WriteStartDocument();
				this.writer.WriteStartElement("MelbeLio");
				this.writer.WriteEndElement();
				this.writer.WriteEndDocument();
			}
			catch (Exception ex)
			{
				XtraMessageBox.Show(UiStrings.asi() + ": " + ex.ToString(), UiStrings.asi());
			}
			finally
			{
				this.writer.Flush();
				this.writer.Close();
			}
		}
		catch (Exception ex)
		{
			XtraMessageBox.Show(UiStrings.asl() + ex.ToString(), UiStrings.asi());
		}
	}
}
