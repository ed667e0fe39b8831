/*
 * Marks a condition as blocking either activation or deactivation.
 */
namespace com.milato.cs4outlook.custom
{
	public enum ConditionType
	{
		CantActivateCondition,
		CantDeactivateCondition
	}
}
