/*
 * Reads one property out of a JSON response by path and reports success when its text matches the
 * base parser's regex. On a mismatch the picked text becomes Result, and a configured error
 * property, if it yields a non-empty value, becomes ErrorMessage.
 */
using com.milato.cs4outlook.models.main.dataobjects;
using Newtonsoft.Json.Linq;
using System;

namespace com.milato.cs4outlook.custom.parser
{
    class JsonParser : Parser
    {
        private readonly JsonPropertySet _jsonPropertySet;
        public JsonParser(string regExPattern, JsonPropertySet jsonPropertySet) : base(regExPattern)
        {
            _jsonPropertySet = jsonPropertySet ?? throw new ArgumentException("JsonPropertySet is null.") ;
        }

        public override ParserResponse Parse(String contentToParse)
        {
            var response = new ParserResponse();
            var parsedValue = PickValue($"{_jsonPropertySet.ResponsePropertyName}", contentToParse); 
            response.Success = CheckContentByRegex(parsedValue);

            if (!response.Success)
            {
                response.Result = parsedValue;

                if (!string.IsNullOrEmpty(_jsonPropertySet.ErrorPropertyName))
                {
                    var parsedErrorMessage = PickValue($"{_jsonPropertySet.ErrorPropertyName}", contentToParse);
                    if (!string.IsNullOrEmpty(parsedErrorMessage))
                    {
                        response.ErrorMessage = parsedErrorMessage;
                    }
                }
            }

            return response;
        }
        
        internal string PickValue(string jsonPathNotation, string json)
        {
            string value = "";

            try
            {
                JObject obj = JObject.Parse(json);
                // The $. prefix anchors the configured name at the root, so dotted names reach
                // nested properties; passing true makes a missing path throw.
                JToken token = obj.SelectToken($"$.{jsonPathNotation}", true);

                value = token.ToString();

            }
            catch (Exception ex)
            {
                // Invalid JSON or a missing path yields the exception message, which then goes
                // through the regex check like any other value.
                value = ex.Message;
            }

            return value;
        }
    }
}
