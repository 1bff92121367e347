/*
 * Round-trips a DevExpress layout through a UTF-8 string, using an in-memory stream in each
 * direction.
 */
using System.IO;
using System.Text;
using DevExpress.Utils.Serializing;

public static class LayoutSerializer
{
	public static string SerializeLayout(ISupportXtraSerializer element)
	{
		string layout;

		using (var stream = new MemoryStream())
		{
			element.SaveLayoutToStream(stream);
			// Rewind after saving, or the reader starts at the end and returns an empty string.
			stream.Seek(0, SeekOrigin.Begin);

			layout = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
		}

		return layout;
	}

	public static void RestoreLayout(ISupportXtraSerializer element, string layout)
	{
		using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(layout)))
			element.RestoreLayoutFromStream(stream);
	}
}
