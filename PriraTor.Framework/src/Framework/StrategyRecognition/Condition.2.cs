using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;

namespace PriraTor.Framework.StrategyRecognition
{
	/// <remarks/>
	[GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[XmlTypeAttribute(AnonymousType = true)]
	[XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class Condition : EntityBase<Condition>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		private Operation_Enum operationField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private Relation_Enum relationField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private String xField;

		[EditorBrowsable(EditorBrowsableState.Never)]
		private String yField;

		/// <remarks/>
		[XmlAttributeAttribute()]
		public Operation_Enum operation
		{
			get
			{
				return this.operationField;
			}
			set
			{
				this.operationField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute()]
		public Relation_Enum relation
		{
			get
			{
				return this.relationField;
			}
			set
			{
				this.relationField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute(DataType = "NCName")]
		public String x
		{
			get
			{
				return this.xField;
			}
			set
			{
				this.xField = value;
			}
		}

		/// <remarks/>
		[XmlAttributeAttribute(DataType = "NCName")]
		public String y
		{
			get
			{
				return this.yField;
			}
			set
			{
				this.yField = value;
			}
		}
	}
}
