using NLog;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Keeps the pane open while the selected classification requires a secure transfer. The
    /// rule holds as long as it is registered; a change of classification removes it by type.
    /// </summary>
    public class CloseConditionClassificationCsMandatory : ICondition
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private readonly string _message;
        private readonly string _classificationLabel;

        public CloseConditionClassificationCsMandatory(string message, string classificationLabel)
        {
            _message = message;
            _classificationLabel = classificationLabel;
        }

        public ConditionResultValue Evaluate()
        {
            log.Debug("Classification '{0}' requires a secure transfer.", _classificationLabel);
            ConditionResultValue result = new ConditionResultValue { Condition = true, ConditionType = ConditionType.CantDeactivateCondition };
            result.Message.Add(_message);
            return result;
        }
    }
}
