/*
 * Caches all instruments in a dictionary keyed by ID, loaded once at construction; unlike the
 * account cache, an unknown ID is not reloaded and simply yields null.
 */
namespace PriraTor.ServiceModel
{
    using System.Collections.Generic;
    using System.Linq;

    using ObjectModel;

    public class InstrumentWorkingContext
    {
        private Dictionary<long, Instrument> instruments;

        public InstrumentWorkingContext()
        {
            this.LoadInstruments();
        }

        private void LoadInstruments()
        {
            // ToDictionary throws if two instruments share an ID.
            this.instruments = Instrument.GetAll().ToDictionary(e => e.ID);
        }

        public Instrument[] GetAll()
        {
            return this.instruments.Values.ToArray();
        }

        public Instrument GetByID(long id)
        {
            return this.instruments.ContainsKey(id) ? this.instruments[id] : null;
        }
    }
}
