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
	public class Conditions : EntityBase<Conditions>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		private List<Condition> conditionField;

		public Conditions()
		{
			this.conditionField = new List<Condition>();
		}

		/// <remarks/>
		[XmlElementAttribute("Condition", Order = 0)]
		public List<Condition> Condition
		{
			get
			{
				return this.conditionField;
			}
			set
			{
				this.conditionField = value;
			}
		}
	}
}
