/*
 * Carries one account's email address for a settings list, with an uppercase form computed on each
 * read and flags for store access and delegate mailboxes.
 */
namespace com.milato.cs4outlook.models.settingsdialog.dataobjects
{
    public class AccountListObj
    {
        public AccountListObj(string email)
        {
            AccountEmail = email;
        }

        public string AccountEmail { get; set; }
        public string AccountEmailUpperCase => AccountEmail.ToUpper();
        public bool HasNoStoreAccess { get; set; }
        public bool IsDelegateMailbox { get; set; }
    }
}
