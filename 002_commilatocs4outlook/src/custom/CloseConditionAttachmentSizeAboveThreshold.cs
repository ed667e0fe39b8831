/*
 * Evaluates a close rule each time it is asked. It calls the size delegate anew on every
 * evaluation, so the result follows the mail's current attachments.
 */
using System;
using NLog;

namespace com.milato.cs4outlook.custom
{
    /// <summary>
    /// Keeps the pane open while the attachments together are larger than the server's
    /// forceCryptshareAttachmentSizeMin (megabytes). A negative threshold turns the rule off.
    /// </summary>
    public class CloseConditionAttachmentSizeAboveThreshold : ICondition
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        private readonly Func<double> _attachmentSizeInMB;
        private readonly double _threshold;
        private readonly string _message;

        public CloseConditionAttachmentSizeAboveThreshold(Func<double> attachmentSizeInMB, double threshold, string message)
        {
            _attachmentSizeInMB = attachmentSizeInMB;
            _threshold = threshold;
            _message = message;
        }

        public ConditionResultValue Evaluate()
        {
            ConditionResultValue result = new ConditionResultValue { ConditionType = ConditionType.CantDeactivateCondition };
            double size = _attachmentSizeInMB();
            // For example, threshold 10 and size 12.5 give true, size exactly 10 gives false, and
            // threshold -1 gives false whatever the size.
            result.Condition = _threshold >= 0 && size > _threshold;
            log.Debug("Attachment size {0} MB, threshold {1} MB: {2}", size, _threshold, result.Condition);
            // The message is added even when the rule does not apply.
            result.Message.Add(_message);
            return result;
        }
    }
}
