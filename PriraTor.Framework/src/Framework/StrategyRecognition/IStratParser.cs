namespace PriraTor.Framework.StrategyRecognition
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[System.Serializable()]
    public enum BuySell_Enum
    {
        Buy,

        Sell,
    }

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[System.Serializable()]
	public enum Moneyness_Enum
	{

		FITM,

		ITM,

		ATM,

		OTM,

		FOTM,

		NA,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[System.Serializable()]
	public enum Operation_Enum
	{

        Greater,
        
        GreaterOrEqual,
        
		Equal,
        
        Smaller,
        
		SmallerOrEqual,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[System.Serializable()]
	public enum CUP_Enum
	{

		Underlying,

		Call,

		Put,

		Stock = Underlying,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[System.Serializable()]
	public enum OptionStyle_Enum
	{

		American,

		European,

		All,
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
	[System.Serializable()]
	public enum Relation_Enum
	{

		Strike,

		ExpirationDate,
	}
}
