using System;
using System.Xml.Serialization;

namespace PriraTor.Framework.StrategyRecognition
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class CUPS : EntityBase<CUPS>
	{
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		private System.Collections.Generic.List<CUP> cUPField;

		public CUPS()
		{
			this.cUPField = new System.Collections.Generic.List<CUP>();
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("CUP", Order = 0)]
		public System.Collections.Generic.List<CUP> CUP
		{
			get
			{
				return this.cUPField;
			}
			set
			{
				this.cUPField = value;
			}
		}
	}
}
