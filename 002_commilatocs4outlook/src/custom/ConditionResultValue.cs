using System.Collections.Generic;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Result of a rule (ICondition.Evaluate): whether the rule applies, which switch it blocks
    /// and the messages shown to the user in the condition dialog.
    /// </summary>
    public class ConditionResultValue
    {
        public bool Condition { get; set; }

        public ConditionType ConditionType { get; set; }

        public List<string> Message { get; } = new List<string>();
    }
}
