using com.milato.cs4outlook.models.main.dataobjects;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Base for parsers that test text against one regular expression given at construction.
/// </summary>
abstract class Parser
{
    private Regex _regEx;

    public Parser(String regExPattern)
    {
        if (String.IsNullOrEmpty(regExPattern))
            throw new ArgumentException("Regex pattern is not defined.");

        // The pattern is used as given, so braces in it keep their regular expression meaning.
        _regEx = new Regex(regExPattern);
    }

    public abstract ParserResponse Parse(string contentToParse);

    internal bool CheckContentByRegex(String content)
    {
       	return(_regEx.Match(content).Success);
	}
}
