using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace PriraTor.Framework.StrategyRecognition
{
	/// <remarks/>
	[GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[XmlTypeAttribute(AnonymousType = true)]
	[XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class CUP : EntityBase<CUP>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		private List<Moneyness> moneynessField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private BuySell_Enum bsField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private String idField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private Int64 quantityField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private CUP_Enum typeField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private Boolean leapsField;

		public CUP()
		{
			this.moneynessField = new List<Moneyness>();
		}

		/// <remarks/>
		[XmlElementAttribute("Moneyness", Order = 0)]
		public List<Moneyness> Moneyness
		{
			get
			{
				return this.moneynessField;
			}
			set
			{
				this.moneynessField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute()]
		public BuySell_Enum bs
		{
			get
			{
				return this.bsField;
			}
			set
			{
				this.bsField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute(DataType = "NCName")]
		public String id
		{
			get
			{
				return this.idField;
			}
			set
			{
				this.idField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute()]
		public Int64 quantity
		{
			get
			{
				return this.quantityField;
			}
			set
			{
				this.quantityField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute()]
		public CUP_Enum type
		{
			get
			{
				return this.typeField;
			}
			set
			{
				this.typeField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute()]
		public Boolean leaps
		{
			get
			{
				return this.leapsField;
			}
			set
			{
				this.leapsField = value;
			}
		}
	}
}
