/*
 * Records one failed SMS delivery: the recipient's display name and number, the result reported
 * and the error text, all set through the constructor but left writable.
 */
namespace com.milato.cs4outlook.models.sms.dataobjects
{
    public class SmsErrorResultObj
    {
        public SmsErrorResultObj(string displayName, string number, string result, string error)
        {
            DisplayName = displayName;
            Number = number;
            Result = result;
            Error = error;
        }

        public string DisplayName { get; set; }
        public string Number { get; set; }
        public string Result { get; set; }
        public string Error { get; set; }
    }
}
