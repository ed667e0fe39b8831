using com.milato.cs4outlook.models.main.dataobjects;
using System;

namespace com.milato.cs4outlook.custom.parser
{
  /// <summary>
  /// Every subclass tests its input against one regex fixed at construction.
  /// </summary>
  abstract class Parser
    {
        System.Text.RegularExpressions.Regex _regEx;

        public Parser(string regExPattern)
        {
            // An empty pattern would match any content, so it is rejected here.
            if (string.IsNullOrEmpty(regExPattern))
            {
                throw new ArgumentException("Regex pattern is not defined.");
            }

            _regEx = new System.Text.RegularExpressions.Regex(regExPattern);
        }

        /// <summary>
        /// Re-usabel method for the child-classes
        /// </summary>
        /// <returns>True if content contains a match of the regex pattern</returns>
        internal bool CheckContentByRegex(String content)
        {
            // The match may sit anywhere in the content unless the pattern is anchored. Null
            // content throws instead of returning false.
            return _regEx.Match(content).Success;
        }

        public abstract ParserResponse Parse(string contentToParse);
    }
}
