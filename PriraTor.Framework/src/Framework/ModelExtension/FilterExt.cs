/*
 * Holds a saved filter record in memory: an ID fixed when the object is built, plus a name, an
 * integer type and a raw byte value that callers read and replace freely.
 */
using System;
using PriraTor.Database.Extensibility.Model;

namespace PriraTor.Framework.ModelExtension
{
    public class FilterExt : IFilter
    {
        public FilterExt(long id)
        {
            this.ID = id;
        }

        public long ID
        {
            get;
            // The private setter means only the constructor assigns the ID, so it identifies the
            // record for the object's whole life.
            private set;
        }

        private string _Name;
        private int _Type;
        private byte[] _Value;
        
        public void Delete()
        {
            throw new NotImplementedException();
        }

        public void Update()
        {
            throw new NotImplementedException();
        }

        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }

        public int Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                this._Type = value;
            }
        }

        public byte[] Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                this._Value = value;
            }
        }
    }
}
