namespace com.milato.cs4outlook.custom
{
	/// <summary>
	/// Interface for using the C# conditional statements. It is used for the GUI. 
	/// This passes a value to the rule sets, to determine whether a rule is 
	/// activatable or not
	/// </summary>
	public interface ICondition
	{
		/// <summary>
		/// The result goes to the rule sets to decide whether a rule can be switched on.
		/// </summary>
		ConditionResultValue Evaluate();
	}
}
