/*
 * Delegation kinds, each serialized to XML by its own name.
 */
using System.Xml.Serialization;

namespace com.milato.cs4outlook.custom.helpers
{
	public enum DelegationType
	{
		[XmlEnum("None")] None = 0,
		[XmlEnum("SendAs")] SendAs,
		[XmlEnum("SendOnBehalfOf")] SendOnBehalfOf
	}
}
