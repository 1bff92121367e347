/*
 * Turns download commands into daily price bars fetched from stooq.com. Initialize stores the
 * import context and channels and subscribes OnNext to the download-command stream, so it must run
 * before any command arrives. For each command, UpdatePriceOfInstrument maps the ticker with
 * GetStooqTicker and fills the URL template. It then downloads the CSV text, loads it into a
 * DataTable and publishes every row as a HistoricalPrice on the channels. OnNext turns the row
 * count or any exception into feedback text and a DataFeedStatusMessage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace Stooq
{
    public class Stooqdownloader : IDataFeedPlugin
    {
        /// <summary>
        /// Null until Initialize runs; the feedback and network services used by OnNext and
        /// UpdatePriceOfInstrument come from here.
        /// </summary>
        private ImportContext _Context;
        private IDataFeedChannels _Channels;
        /// <summary>
        /// Handle for the OnNext subscription; disposing it stops further commands from reaching
        /// this plugin.
        /// </summary>
        private IDisposable _Subscription;


        public Stooqdownloader()
        {

        }

        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            _Context = services;
            _Channels = channels;

            // Disposing an earlier subscription first keeps a repeated Initialize from leaving two
            // subscriptions, which would run OnNext twice per command.
            if (_Subscription != null)
                _Subscription.Dispose();

            _Subscription = _Channels.DownloadElements.Subscribe(OnNext);
        }

        public bool SupportsRealTime => false;

        /// <summary>
        /// No connection state is held, because each download opens its own web client, so this
        /// reports success unconditionally.
        /// </summary>
        public bool Connect()
        {
            return true;
        }

        public void Disconnect()
        {
            if (_Subscription != null)
            {
                _Subscription.Dispose();
            }
        }

        public void CancelOperation()
        {
        }

        public string ShortDescription
        {
            get
            {
                return "Stooq.com";
            }
        }

        public bool Hidden => false;

        public string ID => "Stooq_EOD";

        public IList<BarSize> SupportedMethods
        {
            get
            {
                // Only daily bars are offered, matching the BarSize.OneDay given to every parsed
                // price.
                return new List<BarSize>() { BarSize.OneDay };
            }
        }

        public IList<PriraTor.Common.InstrumentType> SupportedAssetCategories
        {
            get
            {
                return new List<PriraTor.Common.InstrumentType>() {InstrumentType.STOCK, InstrumentType.ETF, InstrumentType.CFD,
                    InstrumentType.INDEX,  };
            }
        }

        public bool HasSetup => false;

        public void ShowSetup() { }

        /// <summary>
        /// Has three outcomes: rows downloaded gives informational text; zero rows gives a NoUpdate
        /// status; an exception gives error text plus a status message carrying that exception.
        /// </summary>
        public void OnNext(DownloadCommand command)
        {
            DataFeedStatusMessage feedbackMessage = null;

            try
            {
                var numOfItems = UpdatePriceOfInstrument(command);

                if (numOfItems > 0)
                {
                    _Context.FeedbackService.AddStatusText(string.Format(SR.ItemsUpdated, command.Instrument.Ticker, numOfItems), MessageType.Informational);
                }
                else
                {
                    // Zero rows also covers an empty response, or one with only a header line,
                    // since no data rows are then added.
                    feedbackMessage = new DataFeedStatusMessage(command.Instrument.ID);
                    feedbackMessage.Status = ErrorStatus.NoUpdate;
                    _Channels.PublishStatus(feedbackMessage);
                }
            }
            catch (WebException exp)
            {
                _Context.FeedbackService.AddStatusText(string.Format(SR.FailedToUpdateTicker, command.Instrument.Ticker), MessageType.Error);
                _Context.FeedbackService.AddStatusText(exp.Message, MessageType.Error);

                feedbackMessage = new DataFeedStatusMessage(command.Instrument.ID, exp.Message, exp);

                // A not-found result is recognised only by "404" appearing in the exception
                // message; other web errors keep whatever status the constructor sets.
                if (exp.Message.Contains("404"))
                {
                    feedbackMessage.Status = ErrorStatus.NotFound;
                }

            }
            catch (Exception exp)
            {
                _Context.FeedbackService.AddStatusText(string.Format(SR.FailedToUpdateTicker, command.Instrument.Ticker), MessageType.Error);
                _Context.FeedbackService.AddStatusText(exp.Message, MessageType.Error);

                feedbackMessage = new DataFeedStatusMessage(command.Instrument.ID, exp.Message, exp);
            }

            if (feedbackMessage != null)
                _Channels.PublishStatus(feedbackMessage);
        }

        public void Dispose()
        {

        }

        private int UpdatePriceOfInstrument(DownloadCommand downloadElement)
        {
            var instrument = downloadElement.Instrument;
            // Both bounds are written as eight digits with no separators, the form the d1 and d2
            // query values take in the template.
            String startDate = downloadElement.StartDate.ToString("yyyyMMdd");
            string endDate = downloadElement.EndDate.ToString("yyyyMMdd");

            string url;

            // The placeholders are replaced one after another on a copy of the static template;
            // each appears once in it.
            url = _Url2Template.ToString();
            url = url.Replace("[ticker]", GetStooqTicker(instrument.Ticker, instrument.Exchange, instrument.Type));
            url = url.Replace("[startdate]", startDate);
            url = url.Replace("[enddate]", endDate);

            DataTable downloadedData = new DataTable();
            // The client comes from the context's network service and is disposed once parsing and
            // publishing are finished.
            using (var httpClient = _Context.NetworkService.CreateWebClient())
            {

                var response = httpClient.DownloadString(url);
                string[] columns = null;
                using (StringReader sr = new StringReader(response))
                {
                    string line = null;

                    while ((line = sr.ReadLine()) != null)
                    {
                        // The first line is the header, and its names become the column names that
                        // the later lookups of Date, Open, Close, High, Low and Volume rely on.
                        if (columns == null)
                        {
                            columns = line.Split(',');
                            foreach (string s in columns)
                            {
                                downloadedData.Columns.Add(s);
                            }
                        }
                        else
                        {
                            object[] row;
                            // A line with more comma-separated fields than the header makes
                            // Rows.Add throw, which fails the whole instrument through OnNext's
                            // catch.
                            row = line.Split(',').ToArray();
                            downloadedData.Rows.Add(row);
                        }
                    }
                }
                int numOfItems = 0;
                foreach (DataRow row in downloadedData.Rows)
                {
                    numOfItems++;
                    // Dates must be in yyyy-MM-dd form or ParseExact throws, which fails the whole
                    // instrument. The site writes dot-decimal numbers, so they are read with the
                    // invariant culture whatever the current one is.
                    HistoricalPrice item = new HistoricalPrice(DateTime.ParseExact(row["Date"].ToString(), "yyyy-MM-dd", null),
                        BarSize.OneDay,
                        Convert.ToDecimal(row["Open"], CultureInfo.InvariantCulture),
                        Convert.ToDecimal(row["Close"], CultureInfo.InvariantCulture),
                        Convert.ToDecimal(row["High"], CultureInfo.InvariantCulture),
                        Convert.ToDecimal(row["Low"], CultureInfo.InvariantCulture),
                        row.Table.Columns.Contains("Volume") ? Convert.ToDecimal(row["Volume"], CultureInfo.InvariantCulture) : 0);
                    item.InstrumentID = downloadElement.Instrument.ID;
                    // Marks only the final row; with three rows, numOfItems reaches 3 on the
                    // third, so only that item is flagged last.
                    item.LastElement = downloadedData.Rows.Count == numOfItems;
                    _Channels.PublishHistorical(item);
                }
                // Equals the number of items published, since each row is published exactly once
                // above.
                return downloadedData.Rows.Count;

            }

        }

        /// <summary>
        /// Filled in by UpdatePriceOfInstrument with the mapped ticker and the two formatted dates.
        /// </summary>
        private static string _Url2Template = @"https://stooq.com/q/d/l/?s=[ticker]&d1=[startdate]&d2=[enddate]&i=d";
        /// <summary>
        /// Checks run in order: the BET BUX ETF special case first, then indexes, which get a
        /// leading caret and no exchange suffix. For example, INDEX "XYZ" becomes "^XYZ", a BET or
        /// HU ticker "ABC" becomes "ABC.HU", and a NASDAQ or US stock "ABC" becomes "ABC.US".
        /// Everything else is returned unchanged.
        /// </summary>
        private string GetStooqTicker(string ticker, string exchange, InstrumentType tradeType)
        {
            //Special Cases
            if (exchange == "BET" && ticker.Contains("BUX") && tradeType == InstrumentType.ETF)
            {
                return "FBUX.F";
            }
            if (tradeType == InstrumentType.INDEX && ticker[0] != '^')
                return '^' + ticker;

            if (exchange == "BET" || exchange == "HU")
            {
                return ticker + ".HU";
            }
            else if (exchange == "NASDAQ" || exchange == "US")
            {
                if (tradeType == InstrumentType.STOCK)
                    return ticker + ".US";


                else return ticker;
            }
            else return ticker;
        }

    }
}
