/*
 * Builds single rules, evaluates each one and checks the result's flag, its condition type and its
 * first message.
 */
using com.milato.cs4outlook.custom;
using Xunit;

namespace tests
{
    /// <summary>The rules that keep the pane open (must use) or closed (must not use).</summary>
    public class Part002RuleTests
    {
        /// <summary>
        /// Worked cases: 10.5 MB against a 10 MB threshold applies, and exactly 10 does not because
        /// the comparison is strict. A threshold of -1 does not apply even to 500 MB.
        /// </summary>
        [Theory]
        [InlineData(10.5, 10, true)]
        [InlineData(10, 10, false)]
        [InlineData(500, -1, false)]
        public void SizeRuleKeepsThePaneOpenOnlyAboveTheThreshold(double sizeInMB, double threshold, bool applies)
        {
            ConditionResultValue result = new CloseConditionAttachmentSizeAboveThreshold(() => sizeInMB, threshold, "too large").Evaluate();

            Assert.Equal(applies, result.Condition);
            Assert.Equal(ConditionType.CantDeactivateCondition, result.ConditionType);
            Assert.Equal("too large", result.Message[0]);
        }

        [Fact]
        public void ClassificationRulesBlockTheirOwnDirection()
        {
            // A mandatory classification rule blocks closing (CantDeactivate) and a forbidden one
            // blocks opening (CantActivate). Both evaluate true for the label they are given.
            ConditionResultValue mandatory = new CloseConditionClassificationCsMandatory("required", "Secret").Evaluate();
            ConditionResultValue forbidden = new StartConditionClassificationCsForbidden("forbidden", "Public").Evaluate();

            Assert.True(mandatory.Condition);
            Assert.Equal(ConditionType.CantDeactivateCondition, mandatory.ConditionType);
            Assert.True(forbidden.Condition);
            Assert.Equal(ConditionType.CantActivateCondition, forbidden.ConditionType);
            Assert.Equal("forbidden", forbidden.Message[0]);
        }
    }
}
