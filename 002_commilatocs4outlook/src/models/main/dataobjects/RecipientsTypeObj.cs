/*
 * Keeps To, Cc and Bcc recipient strings in three lists and offers a merged view without
 * duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.milato.cs4outlook.models.main.dataobjects
{
    public class RecipientsTypeObj
    {
        public RecipientsTypeObj()
        {
            RecipientsTO  = new List<String>();
            RecipientsCC  = new List<String>();
            RecipientsBCC = new List<String>();
        }

        public List<String> RecipientsTO { get; set; }
        public List<String> RecipientsCC { get; set; }
        public List<String> RecipientsBCC { get; set; }

        public List<String> AllRecipients
        {
            get
            {
                List<String> l = new List<string>();
                foreach (String recip in RecipientsTO)
                    l.Add(recip);
                foreach (String recip in RecipientsCC)
                    l.Add(recip);
                foreach (String recip in RecipientsBCC)
                    l.Add(recip);

                // The merged order is To, then Cc, then Bcc, and a case-insensitive duplicate
                // keeps its first spelling. For example, To ["a@x"] and Cc ["A@X","b@x"] give
                // ["a@x","b@x"]. A new list is built on every read, and a null list makes this
                // throw.
                return l.Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();

            }
        }
    }
    
}
