/*
 * Imports FXCM account statements through a session, in day-sized windows from the last imported
 * date up to now. DoImport reuses one SessionHandler across calls, asks it for a statement URL for
 * each window, and hands each URL to FXCMImporter through HttpLoader, which downloads it as a
 * single text stream. On a first import, the start date comes from a statement covering everything
 * since the OLE Automation base date. Destruct sets a flag that stops the window loop before its
 * next request, then tears the session down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace FXCM
{
	public class FXCMAuto : IImportPlugin
	{
		/// <summary>
		/// Fixed en-US culture passed to FXCMImporter for every downloaded statement, so parsing
		/// does not depend on machine settings.
		/// </summary>
		static readonly System.Globalization.CultureInfo _Culture = new System.Globalization.CultureInfo("en-US");
		private ImportContext _ImportContext;
		private SessionHandler _SessionHandler;
		private bool _TearDown;

		#region IImportPlugin implementation

		public bool FirstButtonEnabled
		{
			get
			{
				return true;
			}
		}

		public string FirstButtonText
		{
			get
			{
				return "FXCM";
			}
		}

		public bool HasSetup
		{
			get
			{
				return false;
			}
		}

		public string ID
		{
			get
			{
				return "FXCM_AUTO";
			}
		}

		public bool SecondButtonEnabled
		{
			get
			{
				return false;
			}
		}

		public string SecondButtonText
		{
			get
			{
				return "";
			}
		}

		public string ShortDescription
		{
			get
			{
				return "FXCM API Connector";
			}
		}

		public bool ThirdButtonEnabled
		{
			get
			{
				return false;
			}
		}

		public string ThirdButtonText
		{
			get
			{
				return "";
			}
		}

		bool IImportPlugin.Hidden
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Acts only when a session exists; the flag is set before TearDown so a running import
		/// loop stops instead of requesting further windows.
		/// </summary>
		public void Destruct()
		{
			if (_SessionHandler != null)
			{
				_TearDown = true;
				_SessionHandler.TearDown();
			}
		}

		public List<Statement> DoImport(ImportContext services, ImportButton buttonClicked)
		{
			var statements = new List<Statement>();
			var importer = new FXCMImporter();
			_ImportContext = services;
			// The session is created once and reused for later imports. If Initialize fails, the
			// handler is cleared so the next import creates it again.
			if (_SessionHandler == null)
			{
				_SessionHandler = new SessionHandler(services);
				if (!_SessionHandler.Initialize(0))
				{
					_SessionHandler = null;
					return statements;
				}
			}

			//Determine needed range 
			var dateLatest = _ImportContext.DatabaseService.GetLastImportDate();
			// MinValue is taken to mean that no earlier import is recorded.
			if (dateLatest == DateTime.MinValue)
			{
				//On first import start at the end of the day of the first statement.
				var tempUrl = _SessionHandler.LoadStatement(DateTime.FromOADate(0), DateTime.Now);
				var tempStatements = importer.DoImport(services, _Culture, new HttpLoader(tempUrl)).ToList();
				// If the full-range statement yields nothing, the import ends empty. 23:00 puts the first
				// daily window at the end of that day.
				if (tempStatements.Count == 0)
				{
					return statements;
				}
				dateLatest = tempStatements.First().StartDate.Date.AddHours(23);
			}

			//Get all in day long pieces 
			while (true)
			{
				if (_TearDown)
				{
					break;
				}
				// Each window ends at the next weekday and starts five days before the previous
				// end, so windows overlap; e.g. dateLatest Thursday 23:00 gives a request from the
				// previous Saturday 23:00 to Friday 23:00.
				var newDate = GetNextDate(dateLatest);
				var actualUrl = _SessionHandler.LoadStatement(dateLatest.AddDays(-5), newDate);
				statements.AddRange(importer.DoImport(services, _Culture, new HttpLoader(actualUrl)));
				dateLatest = newDate;
				// Stops once the window end reaches the current time, so the last window may end
				// in the future.
				if (dateLatest >= DateTime.Now)
				{
					break;
				}
			}

			return statements;
		}

		public void Initialize(ImportContext services)
		{
			_ImportContext = services;
		}

		public void ShowSetup()
		{
		}

		#endregion IImportPlugin implementation

		/// <summary>
		/// Adds one day and pushes weekend results to Monday: Friday 23:00 becomes Saturday, then
		/// +2 gives Monday 23:00; a Saturday start becomes Sunday, then +1 gives Monday. The time
		/// of day is kept.
		/// </summary>
		private DateTime GetNextDate(DateTime date)
		{
			var ret = date.AddDays(1);
			if (ret.DayOfWeek == DayOfWeek.Saturday)
			{
				ret = ret.AddDays(2);
			}
			else if (ret.DayOfWeek == DayOfWeek.Sunday)
			{
				ret = ret.AddDays(1);
			}
			return ret;
		}

		private class HttpLoader : IStreamLoader
		{
			private string _Url;

			public HttpLoader(string url)
			{
				_Url = url;
			}

			/// <summary>
			/// Yields the downloaded text as its only stream, or nothing if the download throws,
			/// after posting the exception message as an error status. The yield sits outside the
			/// try because C# does not allow yield return inside a try block that has a catch.
			/// </summary>
			public IEnumerable<string> GetStreams(ImportContext services, string filter)
			{
				string content;
				try
				{
					using (var webClient = new System.Net.WebClient())
					{
						services.FeedbackService.AddStatusText("Downloading statement", MessageType.Info);
						content = webClient.DownloadString(_Url);
					}
				}
				catch (Exception ex)
				{
					services.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
					yield break;
				}
				yield return content;
			}
		}
	}
}
