/*
 * Imports FXCM statements loaded through FileLoader, parsing them with the same FXCMImporter as
 * the API connector but with a culture the user picks in the setup dialog. The chosen culture's
 * name is kept in the host's SecureContainer under CULTURE_KEY, so it persists between sessions.
 * Initialize must run before setup or import, since both read the container through the stored
 * context.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace FXCM
{
	public class FXCMImporterFile : IImportPlugin
	{
		private const string CULTURE_KEY = "FXCM_Format";
		private ImportContext _Services;

		void IImportPlugin.Initialize(ImportContext services)
		{
			_Services = services;
		}

		void IImportPlugin.Destruct()
		{
		}

		string IImportPlugin.ShortDescription
		{
			get
			{
				return "FXCM Trade Station html file importer";
			}
		}

		string IImportPlugin.ID
		{
			get
			{
				return "FXCM Trade Station html file importer";
			}
		}

		string IImportPlugin.FirstButtonText
		{
			get
			{
				return "FXCM";
			}
		}

		string IImportPlugin.SecondButtonText
		{
			get
			{
				return "";
			}
		}

		string IImportPlugin.ThirdButtonText
		{
			get
			{
				return "";
			}
		}

		bool IImportPlugin.FirstButtonEnabled
		{
			get
			{
				return true;
			}
		}

		bool IImportPlugin.SecondButtonEnabled
		{
			get
			{
				return false;
			}
		}

		bool IImportPlugin.ThirdButtonEnabled
		{
			get
			{
				return false;
			}
		}

		bool IImportPlugin.HasSetup
		{
			get
			{
				return true;
			}
		}

		bool IImportPlugin.Hidden
		{
			get
			{
				return false;
			}
		}

		void IImportPlugin.ShowSetup()
		{
			// The dialog opens with the stored culture, which may be null; a choice is saved only
			// on OK with a non-null culture, otherwise the stored value stays.
			using (SetupForm form = new SetupForm())
			{
				form.Culture = Culture;
				if ((form.ShowDialog() == DialogResult.OK) && (form.Culture != null))
				{
					Culture = form.Culture;
				}
			}
		}

		List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
		{
			var importer = new FXCMImporter();
			return importer.DoImport(services, Culture, new FileLoader());
		}

		/// <summary>
		/// Reads the culture name from the container on every access; a missing or blank entry
		/// gives null. The setter ignores null, so a saved culture can be replaced here but not
		/// cleared.
		/// </summary>
		private CultureInfo Culture
		{
			get
			{
				string configuration = _Services.SecureContainer.GetData(CULTURE_KEY);
				CultureInfo info = null;
				if (!string.IsNullOrWhiteSpace(configuration))
				{
					info = new CultureInfo(configuration);
				}
				return info;
			}
			set
			{
				if (value != null)
				{
					_Services.SecureContainer.AddData(CULTURE_KEY, value.Name);
				}
			}
		}
	}
}
