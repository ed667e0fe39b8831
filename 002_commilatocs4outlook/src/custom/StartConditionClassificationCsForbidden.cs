using NLog;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Keeps the pane closed while the selected classification forbids a secure transfer. The
    /// rule holds as long as it is registered; a change of classification removes it by type.
    /// </summary>
    public class StartConditionClassificationCsForbidden : ICondition
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private readonly string _message;
        private readonly string _classificationLabel;

        public StartConditionClassificationCsForbidden(string message, string classificationLabel)
        {
            _message = message;
            _classificationLabel = classificationLabel;
        }

        public ConditionResultValue Evaluate()
        {
            log.Debug("Classification '{0}' forbids a secure transfer.", _classificationLabel);
            ConditionResultValue result = new ConditionResultValue { Condition = true, ConditionType = ConditionType.CantActivateCondition };
            result.Message.Add(_message);
            return result;
        }
    }
}
