/*
 * Checks raw text against the base parser's regex without extracting anything; on a mismatch the
 * whole input becomes Result, and ErrorMessage is never set.
 */
using com.milato.cs4outlook.models.main.dataobjects;


namespace com.milato.cs4outlook.custom.parser
{
    class PlainParser : Parser
    {
        public PlainParser(string regExPattern) : base(regExPattern)
        { }

        public override ParserResponse Parse(string contentToParse)
        {
            var response = new ParserResponse();
            response.Success = CheckContentByRegex(contentToParse);

            if (!response.Success)
            {
                response.Result = contentToParse;
            }

            return response;
        }
    }
}
