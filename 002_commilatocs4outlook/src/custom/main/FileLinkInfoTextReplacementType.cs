/*
 * Picks which mail's text gets replaced: sent or recipient mail.
 */
namespace com.milato.cs4outlook.custom.main
{
	internal enum FileLinkInfoTextReplacementType
	{
		SentMail,
		RecipientMail
	};
}
